/*
 * Tests the context boot and the stage service. A scene context instantiated from a prefab finds
 * or makes the root context and signals OnInited; contexts that wake while no root is ready add at
 * most one root. Stages load, switch and unload with their acts, publishing stage and act events
 * in a fixed order that EventLog records, and registering stages and acts in the shared container
 * while they live. Unknown stage ids are ignored, an act can be loaded directly by id, and
 * disposing the service unloads every loaded stage in load order.
 */
using System.Linq;
using System.Threading.Tasks;
using eltero.core;
using Example;
using UniRx;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	public class StageTests
	{
		/// <summary>
		/// A root whose setup lasts until the test finishes it; Forget leaves the world with no root.
		/// </summary>
		class SlowRoot : GContext
		{
			/// <summary>
			/// Replaced by Forget for each round, so each round's root waits on its own task until
			/// Finish.
			/// </summary>
			static TaskCompletionSource<bool> setup;

			/// <summary>
			/// root and Ready are cleared so the next scene context sees no root and must wait for
			/// or add one.
			/// </summary>
			public static void Forget()
			{
				root = null;
				Ready = false;
				setup = new TaskCompletionSource<bool>();
			}

			public static void Finish() => setup.SetResult(true);

			protected override Task SetupAsync() => setup.Task;
		}

		[Fact]
		public void ContextsBoot()
		{
			// Boot runs once per process; later tests reuse the same root.
			World.Boot();
			Assert.True(GContext.Ready);
			SceneContext context = null;
			var inited = false;
			Engine.AddPrefab("Scene", () =>
			{
				context = new GameObject("Scene").AddComponent<SceneContext>();
				context.rootRef = new AssetReferenceGameObject("Root");
				// inited copies IsInited at the moment the event fires, so the loop below ends
				// only once the context calls itself inited.
				context.OnInited += () => inited = context.IsInited;
				return context.gameObject;
			});
			Engine.Run(async () =>
			{
				await Addressables.InstantiateAsync("Scene").Task;
				while (!inited) await Awaiters.NextFrame;
			});
			Assert.True(context.IsInited);
			Object.Destroy(context.gameObject);
			// Destroy takes effect on the next step, so this step removes the context before the
			// next part starts.
			Engine.Step();

			// Contexts that wake while the root sets up, or in one frame while there is none, add one root at most.
			var roots = 0;
			// roots counts SlowRoot instantiations, whoever asks for them.
			Engine.AddPrefab("SlowRoot", () => { roots++; return new GameObject("SlowRoot").AddComponent<SlowRoot>().gameObject; });
			Engine.AddPrefab("SlowScene", () =>
			{
				var scene = new GameObject("SlowScene").AddComponent<SceneContext>();
				scene.rootRef = new AssetReferenceGameObject("SlowRoot");
				return scene.gameObject;
			});
			Engine.Run(async () =>
			{
				// Round one instantiates a root first and lets scenes wake while it sets up; round
				// two has both scenes wake in one frame with no root.
				foreach (var rootFirst in new[] { true, false })
				{
					SlowRoot.Forget();
					if (rootFirst) await Addressables.InstantiateAsync("SlowRoot").Task;
					var scenes = await Task.WhenAll(Addressables.InstantiateAsync("SlowScene").Task, Addressables.InstantiateAsync("SlowScene").Task);
					// Two frames pass while the root's setup is still pending, leaving room for a
					// second root to be added.
					await Awaiters.NextFrame;
					await Awaiters.NextFrame;
					SlowRoot.Finish();
					while (!scenes.All(scene => scene.GetComponent<SceneContext>().IsInited)) await Awaiters.NextFrame;
					foreach (var scene in scenes) Object.Destroy(scene);
				}
			});
			// Two means one per round: in round one the test's own root is reused, and in round
			// two the two scenes add exactly one.
			Assert.Equal(2, roots);
		}

		[Fact]
		public void StagesAndActsFollowEachOther()
		{
			World.Boot();
			var stages = World.Stages;
			var container = GContext.container;
			// using var keeps the subscriptions until the test method returns, so every event
			// inside Run is logged.
			using var log = new EventLog();
			Engine.Run(async () =>
			{
				var forest = await stages.LoadStageAsync("Forest");
				Assert.Same(forest, stages.GetStage("Forest"));
				Assert.Same(forest, container.ResolveStage("Forest"));
				var intro = forest.CurrentAct;
				Assert.Equal("Forest.Intro", intro.Id);
				Assert.Same(intro, container.ResolveAct("Forest.Intro"));
				Assert.True(stages.AllActStarted);

				// Subscribed before UnloadAct so the following ActLoadedEvent cannot be missed.
				var nextAct = GContext.OnEvent<ActLoadedEvent>().First().ToTask();
				// Unloading the current act moves the stage on to its next act, Forest.Fight.
				stages.UnloadAct("Forest");
				await nextAct;
				Assert.Equal("Forest.Fight", forest.CurrentAct.Id);
				Assert.Null(container.ResolveAct("Forest.Intro"));
				// The cast makes == use the Object comparison, where a destroyed act equals null;
				// comparing the interface reference would not.
				Assert.True((Act)intro == null);

				var castle = await stages.SwitchStageAsync("Castle");
				Assert.Equal("Castle.Hall", castle.CurrentAct.Id);
				Assert.Null(stages.GetStage("Forest"));
				Assert.Null(container.ResolveStage("Forest"));
				Assert.Null(container.ResolveAct("Forest.Fight"));
				Assert.False(SceneManager.GetSceneByName("Forest").IsValid());

				await stages.UnloadStageAsync("Castle");
				Assert.Null(container.ResolveStage("Castle"));
				Assert.Null(container.ResolveAct("Castle.Hall"));
				Assert.False(SceneManager.GetSceneByName("Castle").IsValid());
			});
			// Each stage load logs four StageLoading entries with an empty id. In the switch,
			// Forest.Fight is unloaded after "StageLoad Castle", and "StageLoaded Castle" comes
			// after Castle.Hall is loaded, while for Forest it comes before its first act.
			Assert.Equal(new[]
			{
				"StageLoad Forest", "StageLoading ", "StageLoading ", "StageLoading ", "StageLoading ", "StageLoaded Forest",
				"ActLoad Forest.Intro", "ActStarted Forest.Intro", "ActLoaded Forest.Intro",
				"ActUnload Forest.Intro", "ActStoped Forest.Intro", "ActUnloaded Forest.Intro",
				"ActLoad Forest.Fight", "ActStarted Forest.Fight", "ActLoaded Forest.Fight",
				"StageLoad Castle", "ActUnload Forest.Fight", "ActStoped Forest.Fight", "ActUnloaded Forest.Fight",
				"StageLoading ", "StageLoading ", "StageLoading ", "StageLoading ",
				"ActLoad Castle.Hall", "ActStarted Castle.Hall", "ActLoaded Castle.Hall", "StageLoaded Castle",
				"ActUnload Castle.Hall", "ActStoped Castle.Hall", "ActUnloaded Castle.Hall",
			}, log.Events);
		}

		[Fact]
		public void UnknownStageIdsAreIgnored()
		{
			World.Boot();
			// A fresh service with nothing loaded, apart from the booted one.
			var service = new StageService();
			using var log = new EventLog();
			Engine.Run(async () =>
			{
				service.LoadAct("Nowhere", "Forest.Intro");
				service.UnloadAct("Nowhere");
				await service.UnloadStageAsync("Nowhere");
				await Awaiters.NextFrame;
			});
			// No event at all is published for the unknown id, and the service reports no act
			// started.
			Assert.Empty(log.Events);
			Assert.False(service.AllActStarted);
		}

		[Fact]
		public void StartActAndDirectLoads()
		{
			World.Boot();
			// Quiet plays no act, Trio plays three in order.
			Engine.AddScene("Quiet", () => new GameObject("Quiet").AddComponent<ListStage>().Plays());
			Engine.AddScene("Trio", () => new GameObject("Trio").AddComponent<ListStage>().Plays("Forest.Intro", "Forest.Fight", "Castle.Hall"));
			var service = new StageService();
			using var log = new EventLog();
			Engine.Run(async () =>
			{
				var quiet = await service.LoadStageAsync("Quiet");
				Assert.Null(quiet.CurrentAct);
				var trio = await service.LoadStageAsync("Trio");
				Assert.Equal("Forest.Intro", trio.CurrentAct.Id);
				// With Quiet holding no act and Trio on its first, AllActStarted reads false.
				Assert.False(service.AllActStarted);

				var loaded = GContext.OnEvent<ActLoadedEvent>().First().ToTask();
				// Jumps straight to Castle.Hall; Forest.Fight is never loaded, as the check after
				// Run shows.
				service.LoadAct("Trio", "Castle.Hall");
				await loaded;
				Assert.Equal("Castle.Hall", trio.CurrentAct.Id);

				// Subscribed before Dispose so the test waits until Trio, the last stage loaded,
				// has finished unloading.
				var disposed = GContext.OnEvent<StageLoadEvent>().Where(e => e.state == EStageLoadState.Unloaded && e.stageId == "Trio").First().ToTask();
				service.Dispose();
				await disposed;
				Assert.False(SceneManager.GetSceneByName("Quiet").IsValid());
				Assert.False(SceneManager.GetSceneByName("Trio").IsValid());
				Assert.Null(trio.CurrentAct);
				Assert.Null(GContext.container.ResolveAct("Castle.Hall"));
				Assert.Null(GContext.container.ResolveStage("Trio"));
				Assert.Null(GContext.container.ResolveStage("Quiet"));
			});
			Assert.DoesNotContain("ActLoad Forest.Fight", log.Events);
			Assert.Contains("ActUnloaded Castle.Hall", log.Events);
			Assert.Contains("ActUnloaded Forest.Intro", log.Events);
			// Dispose unloads the stages in load order, each one finishing before the next begins.
			Assert.Equal(new[] { "StageUnload Quiet", "StageUnloaded Quiet", "StageUnload Trio", "StageUnloaded Trio" }, log.Events.FindAll(e => e.StartsWith("StageUnload")));
		}
	}
}
