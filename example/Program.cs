using System;
using System.Threading.Tasks;
using eltero.core;
using UniRx;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;

namespace Example
{
	/// <summary>
	/// The root context: it registers the stage service.
	/// </summary>
	public class RootContext : GContext
	{
		protected override Task SetupAsync()
		{
			container.RegisterInstance<IStageService>(new StageService());
			return Task.CompletedTask;
		}
	}

	/// <summary>
	/// A scene's own context; its rootRef names the root prefab.
	/// </summary>
	public class SceneContext : GContext
	{
		protected override Task SetupAsync() => Task.CompletedTask;
	}

	/// <summary>
	/// A stage that plays its acts in the order given.
	/// </summary>
	public class ListStage : AStage
	{
		/// <summary>
		/// Act ids in play order; RequestNextAct finds its position by searching this array.
		/// </summary>
		string[] acts;

		public ListStage Plays(params string[] actIds)
		{
			acts = actIds;
			// The first id given is the act the stage starts on; calling Plays with no ids leaves
			// startActId null.
			startActId = actIds.Length > 0 ? actIds[0] : null;
			return this;
		}

		protected override async Task RequestNextAct(string actId)
		{
			// IndexOf gives -1 for an unknown id, which makes next 0 and loads nothing. For the
			// acts Forest.Intro and Forest.Fight, the id Forest.Intro gives next 1 and loads
			// Forest.Fight, while Forest.Fight gives next 2, which equals Length, so nothing is
			// loaded after the last act.
			var next = Array.IndexOf(acts, actId) + 1;
			if (next > 0 && next < acts.Length)
				await LoadActAsync(acts[next]);
		}

		protected override void OnDestroy() { }
	}

	public class Act : AGameAct { }

	public static class Game
	{
		/// <summary>
		/// The content of the addresses: the root prefab, two stage scenes and their acts.
		/// </summary>
		public static void AddContent()
		{
			Engine.AddPrefab("Root", () => new GameObject("Root").AddComponent<RootContext>().gameObject);
			Engine.AddScene("Forest", () =>
			{
				var forest = new GameObject("Forest");
				forest.AddComponent<SceneContext>().rootRef = new AssetReferenceGameObject("Root");
				forest.AddComponent<ListStage>().Plays("Forest.Intro", "Forest.Fight");
			});
			Engine.AddScene("Castle", () => new GameObject("Castle").AddComponent<ListStage>().Plays("Castle.Hall"));
			// Each iteration of a C# foreach captures its own act variable, so every prefab
			// builder names the GameObject after its own address.
			foreach (var act in new[] { "Forest.Intro", "Forest.Fight", "Castle.Hall" })
				Engine.AddPrefab(act, () => new GameObject(act).AddComponent<Act>().gameObject);
		}
	}

	static class Program
	{
		static void Main()
		{
			Game.AddContent();
			GContext.OnEvent<StageLoadEvent>().Subscribe(e => Console.WriteLine($"StageLoadEvent {e.state} {e.stageId} {e.progress:0.##}"));
			GContext.OnEvent<ActLoadEvent>().Subscribe(e => Console.WriteLine($"ActLoadEvent {e.actID}"));
			GContext.OnEvent<ActStartedEvent>().Subscribe(e => Console.WriteLine($"ActStartedEvent {e.act.Id}"));
			GContext.OnEvent<ActLoadedEvent>().Subscribe(e => Console.WriteLine($"ActLoadedEvent {e.act.Id}"));
			GContext.OnEvent<ActUnloadEvent>().Subscribe(e => Console.WriteLine($"ActUnloadEvent {e.act.Id}"));
			GContext.OnEvent<ActStopedEvent>().Subscribe(e => Console.WriteLine($"ActStopedEvent {e.act.Id}"));
			GContext.OnEvent<ActUnloadedEvent>().Subscribe(e => Console.WriteLine($"ActUnloadedEvent {e.actID}"));

			Engine.Run(async () =>
			{
				// The engine opens the game's first scene; its context instantiates the root.
				await Addressables.LoadSceneAsync("Forest", LoadSceneMode.Single).Task;
				// Polls once per engine frame until the context has finished setting up; resolving
				// from the container before this point would be too early.
				while (!GContext.Ready)
					await Awaiters.NextFrame;
				var device = NativePluginMgr.Instance;
				Console.WriteLine($"Device: {device.GetPlatform()}, id {device.GetDeviceId()}, level {device.GetDeviceLevel()}, meta-data {device.GetApplicationMetaDataValue("channel")}");
				Console.WriteLine($"Network: {device.GetNetworkType()}, IP '{device.GetIpAdress()}', MAC {device.GetMacAdress()}");

				var stages = GContext.container.Resolve<IStageService>();
				var forest = await stages.LoadStageAsync("Forest");
				PrintCurrentAct(forest);

				// The subscription is made before UnloadAct so that an ActLoadedEvent published
				// during or right after the unload is not missed; First completes the task on the
				// first such event.
				var nextAct = GContext.OnEvent<ActLoadedEvent>().First().ToTask();
				stages.UnloadAct("Forest");
				await nextAct;
				PrintCurrentAct(forest);

				var castle = await stages.SwitchStageAsync("Castle");
				PrintCurrentAct(castle);
				Console.WriteLine($"Forest after the switch: {stages.GetStage("Forest")?.Id ?? "gone"}");

				await stages.UnloadStageAsync("Castle");
				Console.WriteLine($"Castle after its unload: {GContext.container.ResolveStage("Castle")?.Id ?? "gone"}");
			});
		}

		static void PrintCurrentAct(IStage stage)
		{
			// The as cast gives null when the resolved act is not an Act, which is why the next
			// line uses ?. on every read.
			var act = GContext.container.ResolveAct(stage.CurrentAct.Id) as Act;
			Console.WriteLine($"Container act_{stage.CurrentAct.Id}: {act?.name} (started {act?.IsStarted}) on stage {act?.Stage.Id}");
		}
	}
}
