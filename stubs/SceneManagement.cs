// Stand-in for the Unity engine, which these machines lack: scenes. A default scene is active from
// the start; new root objects land in the active scene.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive,
	}

	public struct Scene
	{
		internal class Data
		{
			internal string name;
			internal bool loaded = true;
		}

		internal Data data;

		public string name => data?.name;

		public bool IsValid() => data != null && data.loaded;

		public GameObject[] GetRootGameObjects()
		{
			var scene = data;
			return Engine.objects.Where(o => o.transform.parent == null && o.scene.data == scene).ToArray();
		}
	}

	public static class SceneManager
	{
		internal static readonly Scene dontDestroyOnLoad = New("DontDestroyOnLoad");
		static readonly List<Scene> scenes = new List<Scene> { New("Main") };
		static Scene active = scenes[0];
		internal static Scene building;

		internal static Scene Landing => building.data != null ? building : active;

		internal static Scene New(string name) => new Scene { data = new Scene.Data { name = name } };

		public static Scene GetSceneByName(string name) => scenes.FirstOrDefault(scene => scene.name == name);

		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.IsValid()) return false;
			active = scene;
			return true;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			var scene = GetSceneByName(sceneName);
			if (!scene.IsValid()) throw new ArgumentException("Scene to unload is invalid: " + sceneName);
			return Unload(scene);
		}

		/// <summary>
		/// Adds a loaded scene; Single unloads every other one but the DontDestroyOnLoad scene and
		/// makes the new one active.
		/// </summary>
		internal static void Add(Scene scene, LoadSceneMode mode)
		{
			scenes.Add(scene);
			if (mode != LoadSceneMode.Single) return;
			active = scene;
			foreach (var other in scenes.ToArray())
			{
				if (other.data != scene.data) Unload(other);
			}
		}

		/// <summary>
		/// The scene's objects are destroyed at once; the operation is done the next frame.
		/// </summary>
		internal static AsyncOperation Unload(Scene scene)
		{
			scenes.RemoveAll(s => s.data == scene.data);
			scene.data.loaded = false;
			if (active.data == scene.data && scenes.Count > 0) active = scenes[0];
			foreach (var root in scene.GetRootGameObjects()) root.DestroyNow();
			var operation = new AsyncOperation();
			Engine.Post(operation.Done);
			return operation;
		}
	}
}
