using System;
using System.Collections.Generic;
using System.IO;
using eltero.core;
using Example;
using UniRx;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;

// The engine stand-in is one world for the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Boots the example's root context alone, once for the process.
	/// </summary>
	static class World
	{
		static bool booted;

		public static IStageService Stages => GContext.container.Resolve<IStageService>();

		public static void Boot()
		{
			if (booted) return;
			booted = true;
			Game.AddContent();
			Engine.Run(async () =>
			{
				await Addressables.InstantiateAsync("Root").Task;
				Assert.True(GContext.Ready);
			});
		}

		/// <summary>
		/// What the action writes to the engine's console.
		/// </summary>
		public static string Console(Action action)
		{
			var previous = System.Console.Out;
			var writer = new StringWriter();
			System.Console.SetOut(writer);
			try { action(); }
			finally { System.Console.SetOut(previous); }
			return writer.ToString();
		}

		public static void Steps(int frames)
		{
			for (int i = 0; i < frames; i++) Engine.Step();
		}
	}

	/// <summary>
	/// Every stage and act event, in the order published.
	/// </summary>
	sealed class EventLog : IDisposable
	{
		public readonly List<string> Events = new List<string>();
		readonly IDisposable subscriptions;

		public EventLog()
		{
			subscriptions = new CompositeDisposable(
				GContext.OnEvent<StageLoadEvent>().Subscribe(e => Events.Add($"Stage{e.state} {e.stageId}")),
				GContext.OnEvent<ActLoadEvent>().Subscribe(e => Events.Add("ActLoad " + e.actID)),
				GContext.OnEvent<ActStartedEvent>().Subscribe(e => Events.Add("ActStarted " + e.act.Id)),
				GContext.OnEvent<ActLoadedEvent>().Subscribe(e => Events.Add("ActLoaded " + e.act.Id)),
				GContext.OnEvent<ActUnloadEvent>().Subscribe(e => Events.Add("ActUnload " + e.act.Id)),
				GContext.OnEvent<ActStopedEvent>().Subscribe(e => Events.Add("ActStoped " + e.act.Id)),
				GContext.OnEvent<ActUnloadedEvent>().Subscribe(e => Events.Add("ActUnloaded " + e.actID)));
		}

		public void Dispose() => subscriptions.Dispose();
	}
}
