/*
 * Runs a stage's sequence of acts, where each act is an IAct component on a prefab instantiated
 * through Addressables. Loading waits until GContext is ready, tears down any current act, then
 * creates the new one. Every step is bracketed by overridable hooks that wait a frame and publish
 * load, loaded, unload and unloaded events through GContext. currentAct is the shared state:
 * LoadActAsync replaces it, and UnloadActAsync clears it and may let the subclass advance through
 * RequestNextAct.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Assertions;

namespace eltero.core
{
	public abstract class AStage : MonoBehaviour, IStage
	{
		public string Id { get; set; }

		[SerializeField]
		protected string startActId;
		public string StartActId => startActId;

		protected IAct currentAct;
		public IAct CurrentAct => currentAct;

		protected abstract Task RequestNextAct(string actId);

		protected abstract void OnDestroy();

		public virtual async Task StartAsync()
		{
			// With no startActId, StartAsync loads nothing and acts come only from direct
			// LoadActAsync calls.
			if (!string.IsNullOrEmpty(startActId))
			{
				await LoadActAsync(startActId);
			}
		}

		public virtual async Task Stop()
		{
			await Awaiters.NextFrame;
		}

		public async Task<IAct> LoadActAsync(string actId)
		{
			//1.等待容器就绪
			while (!GContext.Ready)
			{
				//等待下一帧
				await Awaiters.NextFrame;
			}

			//2.销毁之前的逻辑表演层
			if (currentAct != null)
			{
				// Passing false means replacing an act never triggers RequestNextAct.
				await OnActUnload(currentAct, false);
				//2.1.销毁当前场景
				await DestroyActAsync(currentAct);
				await OnActUnloaded(currentAct.Id, false);
				//2.2.释放引用
				currentAct = null;
			}

			//3.打开简报
			await OnActLoad(actId);

			//4.等待资源加载
			IAct act = await CreateActAsync(actId);
			// currentAct is set only after the new act's StartAsync has completed inside
			// CreateActAsync.
			currentAct = act;


			//5.简报关闭
			await OnActLoaded(act);

			return act;
		}

		public async Task UnloadActAsync(bool requestNextAct = true)
		{
			if (currentAct == null)
				return;
			await OnActUnload(currentAct, requestNextAct);
			// The id is kept before currentAct is cleared because the unloaded hook and
			// RequestNextAct still need it.
			string actId = currentAct.Id;
			//2.1.销毁当前场景
			await DestroyActAsync(currentAct);
			//2.2.释放引用
			currentAct = null;
			await OnActUnloaded(actId, requestNextAct);

			//5.前进到下一幕
			if (requestNextAct)
				await RequestNextAct(actId);
		}

		protected virtual async Task OnActLoad(string actId)
		{
			await Awaiters.NextFrame;
			GContext.Publish(new ActLoadEvent
			{
				actID = actId
			});
		}

		protected virtual async Task OnActLoaded(IAct act)
		{
			await Awaiters.NextFrame;
			GContext.Publish(new ActLoadedEvent
			{
				act = act
			});
		}

		protected virtual async Task OnActUnload(IAct act, bool requestNextAct)
		{
			await Awaiters.NextFrame;
			GContext.Publish(new ActUnloadEvent
			{
				act = act
			});
		}

		protected virtual async Task OnActUnloaded(string actId, bool requestNextAct)
		{
			await Awaiters.NextFrame;
			GContext.Publish(new ActUnloadedEvent
			{
				actID = actId
			});
		}

		protected virtual async Task<IAct> CreateActAsync(string actId)
		{
			//3.打开当前剧幕
			var op = Addressables.InstantiateAsync(actId);
			await op.Task;
			//权利：Prefab的归属权
			var go = op.Result;
			var act = go.GetComponent<IAct>();
			Assert.IsNotNull(act);
			// Id must be set before Register, which builds the container key from it.
			act.Id = actId;
			act.Stage = this;

			//新的对象自动注入
			GContext.Inject(act, null);
			//向容器注册：注册
			GContext.container.Register(act);

			//渲染一帧：结合加载表演
			await Awaiters.NextFrame;

			//移交权利：前提是资源加载过来的
			//包含权利：释放GO AND 释放资源
			await act.StartAsync();

			return act;
		}

		protected virtual async Task DestroyActAsync(IAct act)
		{
			//反注册
			GContext.container.Unregister(act);
			// The act is unregistered before stopping, so it can no longer be resolved by id while
			// it shuts down.
			await act.StopAsync();
			var go = (act as AGameAct).gameObject;
			Addressables.Release(go);
			Destroy(go);
		}
	}
}
