// Stand-in for the Unity engine, which these machines lack: its player loop, played in one process
// and on one thread. Engine is the driver that Unity itself has no need of: the example and the tests
// step frames through it and name the content of Addressables' addresses with it.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>
		/// What is posted during a frame runs in the next frame, on the engine's thread.
		/// </summary>
		class FrameContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state) => Engine.Post(() => d(state));
			public override void Send(SendOrPostCallback d, object state) => d(state);
		}

		/// <summary>
		/// Every frame lasts this long in engine time, as with Time.captureDeltaTime.
		/// </summary>
		internal const float FrameLength = 1f / 60f;

		static readonly SynchronizationContext context = new FrameContext();
		static List<Action> posted = new List<Action>();
		static readonly List<(double at, Object obj)> destroying = new List<(double, Object)>();
		static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static int building;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static int frame;
		internal static double time, unscaledTime;

		/// <summary>
		/// A prefab address: build makes its GameObject.
		/// </summary>
		public static void AddPrefab(string address, Func<GameObject> build) => prefabs[address] = build;

		/// <summary>
		/// A scene address: build makes the scene's root objects, which land in that scene.
		/// </summary>
		public static void AddScene(string address, Action build) => scenes[address] = build;

		/// <summary>
		/// Plays one frame: Start and Update, coroutines, what was posted before the frame, then the
		/// objects whose destruction is due.
		/// </summary>
		public static void Step()
		{
			var due = posted;
			posted = new List<Action>();
			frame++;
			time += Time.deltaTime;
			unscaledTime += Time.unscaledDeltaTime;
			foreach (var behaviour in behaviours.ToArray())
			{
				if (behaviour.destroyed || !behaviour.awakened || !behaviour.gameObject.activeInHierarchy) continue;
				if (!behaviour.started)
				{
					behaviour.started = true;
					Send(behaviour, "Start");
				}
				Send(behaviour, "Update");
			}
			foreach (var coroutine in coroutines.ToArray()) coroutine.Resume();
			foreach (var action in due) AsEngine(action);
			foreach (var entry in destroying.ToArray())
			{
				if (entry.at > time) continue;
				destroying.Remove(entry);
				entry.obj.DestroyNow();
			}
		}

		/// <summary>
		/// Runs call as the engine's thread and steps frames until its task ends; its exception is
		/// rethrown.
		/// </summary>
		public static void Run(Func<Task> call, int frameLimit = 10000)
		{
			Task task = null;
			AsEngine(() => task = call());
			for (int i = 0; !task.IsCompleted; i++)
			{
				if (i == frameLimit) throw new TimeoutException($"not done after {frameLimit} frames");
				Step();
			}
			task.GetAwaiter().GetResult();
		}

		internal static void Post(Action action) => posted.Add(action);

		internal static void Destroy(Object obj, float delay) => destroying.Add((time + delay, obj));

		/// <summary>
		/// Runs a script call with the engine's SynchronizationContext current; an exception is
		/// logged and the frame goes on.
		/// </summary>
		internal static void AsEngine(Action action)
		{
			var previous = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(context);
			try
			{
				action();
			}
			catch (Exception e)
			{
				Debug.LogError(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
			}
			finally
			{
				SynchronizationContext.SetSynchronizationContext(previous);
			}
		}

		/// <summary>
		/// Calls a script message, found on the behaviour's own type or its bases, public or not.
		/// </summary>
		internal static void Send(MonoBehaviour behaviour, string message)
		{
			for (var type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
			{
				var method = type.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (method != null)
				{
					AsEngine(() => method.Invoke(behaviour, null));
					return;
				}
			}
		}

		/// <summary>
		/// Wakes every behaviour of the object and its children that is active and not yet awake,
		/// unless content is still being built.
		/// </summary>
		internal static void Awaken(GameObject gameObject)
		{
			if (building > 0 || !gameObject.activeInHierarchy) return;
			foreach (var component in gameObject.components.ToArray())
			{
				if (component is MonoBehaviour behaviour && !behaviour.awakened)
				{
					behaviour.awakened = true;
					Send(behaviour, "Awake");
				}
			}
			foreach (var child in gameObject.transform.children.ToArray()) Awaken(child.gameObject);
		}

		internal static GameObject BuildPrefab(string address)
		{
			if (!prefabs.TryGetValue(address, out var build)) return null;
			building++;
			GameObject gameObject;
			try { gameObject = build(); }
			finally { building--; }
			Awaken(gameObject);
			return gameObject;
		}

		internal static bool HasScene(string address) => scenes.ContainsKey(address);

		internal static void BuildScene(string address, SceneManagement.Scene scene)
		{
			building++;
			SceneManagement.SceneManager.building = scene;
			try { scenes[address](); }
			finally
			{
				building--;
				SceneManagement.SceneManager.building = default;
			}
			foreach (var root in scene.GetRootGameObjects()) Awaken(root);
		}
	}
}
