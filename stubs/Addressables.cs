// Stand-in for Unity's Addressables package, which needs the Unity engine these machines lack: what
// an address holds comes from Engine.AddPrefab and Engine.AddScene; an unknown address fails its handle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
	public struct AsyncOperationHandle<TObject> : IEnumerator
	{
		internal class Operation
		{
			internal readonly TaskCompletionSource<TObject> source = new TaskCompletionSource<TObject>();
			internal float percent;
		}

		internal Operation operation;

		internal static AsyncOperationHandle<TObject> New() => new AsyncOperationHandle<TObject> { operation = new Operation() };

		public bool IsDone => Task.IsCompleted;
		public float PercentComplete => IsDone ? 1f : operation.percent;
		public TObject Result => Task.IsCompletedSuccessfully ? Task.Result : default;
		public Task<TObject> Task => operation.source.Task;

		object IEnumerator.Current => null;
		bool IEnumerator.MoveNext() => !IsDone;
		void IEnumerator.Reset() { }
	}
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
	public struct SceneInstance
	{
		public Scene Scene { get; internal set; }
	}
}

namespace UnityEngine.AddressableAssets
{
	public static class Addressables
	{
		/// <summary>
		/// Builds the prefab of the address in the active scene, the next frame.
		/// </summary>
		public static AsyncOperationHandle<GameObject> InstantiateAsync(object key)
		{
			var handle = AsyncOperationHandle<GameObject>.New();
			Engine.Post(() =>
			{
				var instance = Engine.BuildPrefab(key as string);
				if (instance == null) handle.operation.source.SetException(Unknown(key));
				else handle.operation.source.SetResult(instance);
			});
			return handle;
		}

		/// <summary>
		/// The stand-in keeps no asset loaded for an instance, so there is nothing to free.
		/// </summary>
		public static void Release<TObject>(TObject obj) { }

		/// <summary>
		/// Loads over several frames, PercentComplete rising to 1, then builds the scene's content.
		/// </summary>
		public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single)
		{
			var handle = AsyncOperationHandle<SceneInstance>.New();
			Coroutine.Start(LoadScene(key as string, loadMode, handle.operation), null);
			return handle;
		}

		static IEnumerator LoadScene(string address, LoadSceneMode mode, AsyncOperationHandle<SceneInstance>.Operation operation)
		{
			yield return null;
			if (address == null || !Engine.HasScene(address))
			{
				operation.source.SetException(Unknown(address));
				yield break;
			}
			while (operation.percent < 1f)
			{
				operation.percent += 0.25f;
				yield return null;
			}
			var scene = SceneManager.New(address);
			SceneManager.Add(scene, mode);
			Engine.BuildScene(address, scene);
			operation.source.SetResult(new SceneInstance { Scene = scene });
		}

		public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(SceneInstance scene)
		{
			var handle = AsyncOperationHandle<SceneInstance>.New();
			SceneManager.Unload(scene.Scene).completed += _ => handle.operation.source.SetResult(scene);
			return handle;
		}

		static Exception Unknown(object key) => new KeyNotFoundException($"No content at address '{key}'");
	}

	[Serializable]
	public class AssetReferenceGameObject
	{
		readonly string key = string.Empty;

		public AssetReferenceGameObject() { }
		public AssetReferenceGameObject(string guid) => key = guid;

		public bool RuntimeKeyIsValid() => !string.IsNullOrEmpty(key);

		public AsyncOperationHandle<GameObject> InstantiateAsync() => Addressables.InstantiateAsync(key);
	}
}
