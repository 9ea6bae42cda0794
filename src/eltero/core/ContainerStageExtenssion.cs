/*
 * Stores acts and stages in the container under their Id with an "act_" or "stage_" prefix, so an
 * act and a stage with the same id do not collide. Lookup and removal rebuild the same key, so an
 * Id must not change between Register and Unregister.
 */
namespace eltero.core
{
	public static class ContainerStageExtenssion
	{
		public static void Register(this Container container, IAct act)
		{
			// For example, an act with Id "intro" is stored under "act_intro".
			var key = "act_" + act.Id;
			container.RegisterInstance(act, key);
		}

		public static IAct ResolveAct(this Container container, string actID)
		{
			var key = "act_" + actID;
			return ContainerExtensions.Resolve<IAct>(container, key);
		}

		public static bool Unregister(this Container container, IAct act)
		{
			var key = "act_" + act.Id;
			return container.Unregister<IAct>(key);
		}

		public static void Register(this Container container, IStage stage)
		{
			var key = "stage_" + stage.Id;
			container.RegisterInstance(stage, key);
		}

		public static IStage ResolveStage(this Container container, string stageID)
		{
			var key = "stage_" + stageID;
			return ContainerExtensions.Resolve<IStage>(container, key);
		}

		public static bool Unregister(this Container container, IStage stage)
		{
			var key = "stage_" + stage.Id;
			return container.Unregister<IStage>(key);
		}
	}
}
