// Stand-in for the Unity engine, which these machines lack: coroutines and what they can wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public sealed class WaitForSecondsRealtime : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSecondsRealtime(float time) => seconds = time;
	}

	/// <summary>
	/// Holds a coroutine while keepWaiting is true, checked once a frame from the next frame on.
	/// </summary>
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) => this.predicate = predicate;
		public override bool keepWaiting => predicate();
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
		public override bool keepWaiting => !predicate();
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; private set; }
		public float progress { get; private set; }
		public event Action<AsyncOperation> completed;

		internal void Done()
		{
			progress = 1f;
			isDone = true;
			completed?.Invoke(this);
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
		MonoBehaviour owner;
		Action<Exception> onEnd;
		object waitingFor;
		double waitStart;
		int startFrame;
		internal bool done;

		/// <summary>
		/// onEnd hears how the coroutine ended; without it an exception is logged.
		/// </summary>
		internal static Coroutine Start(IEnumerator routine, MonoBehaviour owner, Action<Exception> onEnd = null)
		{
			var coroutine = new Coroutine { owner = owner, onEnd = onEnd, startFrame = Engine.frame };
			coroutine.routines.Push(routine);
			Engine.coroutines.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}

		internal void Resume()
		{
			if (done || startFrame == Engine.frame) return;
			// Only destruction of the owner ends the coroutine in this stub; in Unity,
			// deactivating the owner's GameObject also stops its coroutines.
			if (owner is object && owner.destroyed)
			{
				End(null);
				return;
			}
			bool ready;
			switch (waitingFor)
			{
				case WaitForSeconds wait: ready = (float)(Engine.time - waitStart) >= wait.seconds; break;
				case WaitForSecondsRealtime wait: ready = (float)(Engine.unscaledTime - waitStart) >= wait.seconds; break;
				case CustomYieldInstruction wait: ready = !wait.keepWaiting; break;
				case Coroutine wait: ready = wait.done; break;
				case AsyncOperation wait: ready = wait.isDone; break;
				default: ready = true; break;
			}
			if (ready) Step();
		}

		/// <summary>
		/// Runs until the routine yields something to wait on; a yielded IEnumerator runs nested.
		/// </summary>
		void Step()
		{
			Exception error = null;
			bool finished = false;
			Engine.AsEngine(() =>
			{
				try
				{
					while (true)
					{
						var routine = routines.Peek();
						if (!routine.MoveNext())
						{
							routines.Pop();
							if (routines.Count > 0) continue;
							finished = true;
							return;
						}
						waitingFor = routine.Current;
						waitStart = waitingFor is WaitForSecondsRealtime ? Engine.unscaledTime : Engine.time;
						if (waitingFor is IEnumerator nested && !(waitingFor is CustomYieldInstruction))
						{
							routines.Push(nested);
							continue;
						}
						return;
					}
				}
				catch (Exception e)
				{
					error = e;
					finished = true;
				}
			});
			if (finished) End(error);
		}

		void End(Exception error)
		{
			done = true;
			Engine.coroutines.Remove(this);
			if (onEnd != null) Engine.AsEngine(() => onEnd(error));
			else if (error != null) Debug.LogError(error);
		}
	}
}
