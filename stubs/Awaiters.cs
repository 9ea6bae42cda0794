// Stand-in for the async-await helpers that Unity projects add to the global namespace by hand
// (Awaiters.NextFrame, and GetAwaiter for coroutines and AsyncOperation), on the engine stand-in.
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using UnityEngine;

public static class Awaiters
{
	/// <summary>
	/// An await that resumes in the next frame.
	/// </summary>
	public static EngineAwaiter NextFrame
	{
		get
		{
			var awaiter = new EngineAwaiter();
			Engine.Post(() => awaiter.Complete(null));
			return awaiter;
		}
	}
}

public static class EngineAwaitExtensions
{
	/// <summary>
	/// Runs the routine as a coroutine and resumes when it ends.
	/// </summary>
	public static EngineAwaiter GetAwaiter(this IEnumerator routine)
	{
		var awaiter = new EngineAwaiter();
		Coroutine.Start(routine, null, awaiter.Complete);
		return awaiter;
	}

	public static EngineAwaiter GetAwaiter(this AsyncOperation operation)
	{
		var awaiter = new EngineAwaiter();
		if (operation.isDone) awaiter.Complete(null);
		else operation.completed += _ => awaiter.Complete(null);
		return awaiter;
	}
}

public sealed class EngineAwaiter : INotifyCompletion
{
	Action continuation;
	Exception error;

	public bool IsCompleted { get; private set; }

	public EngineAwaiter GetAwaiter() => this;

	public void OnCompleted(Action continuation) => this.continuation = continuation;

	public void GetResult()
	{
		if (error != null) ExceptionDispatchInfo.Throw(error);
	}

	internal void Complete(Exception error)
	{
		this.error = error;
		IsCompleted = true;
		continuation?.Invoke();
	}
}
