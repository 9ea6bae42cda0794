/*
 * Tests the event aggregator and the state-machine driver. Published events reach subscribers only
 * while they are subscribed, channels are kept apart by an id string, and an [EventId] attribute
 * makes publishing by type and by that id reach the same channel. FSMHandler turns a machine's
 * state changes and each frame's Update into calls to methods named after the state, such as
 * Green_Enter, Green_Update and Red_Exit.
 */
using System;
using System.Collections.Generic;
using eltero.core;
using UniRx;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class EventTests
	{
		struct Scored { public int points; }
		struct Chat { public string text; }
		[EventId("alerts")] struct Alert { public string text; }

		[Fact]
		public void SubscribersGetWhatIsPublished()
		{
			var got = new List<int>();
			// Published before anyone subscribes, so it is not delivered later; 7 comes after
			// disposal, so only 3 and 5 arrive.
			GContext.Publish(new Scored { points = 1 });
			using (GContext.OnEvent<Scored>().Subscribe(e => got.Add(e.points)))
			{
				GContext.Publish(new Scored { points = 3 });
				GContext.Publish(new Scored { points = 5 });
			}
			GContext.Publish(new Scored { points = 7 });
			Assert.Equal(new[] { 3, 5 }, got);
		}

		[Fact]
		public void ChannelsByIdAndByAttribute()
		{
			var aggregator = new EventAggregator();
			var lobby = new List<string>();
			var everyone = new List<string>();
			// The "lobby" channel and the default channel of the same type do not see each other's
			// events.
			aggregator.GetEvent<Chat>("lobby").Subscribe(e => lobby.Add(e.text));
			aggregator.GetEvent<Chat>().Subscribe(e => everyone.Add(e.text));
			aggregator.Publish(new Chat { text = "hi" }, "lobby");
			aggregator.Publish(new Chat { text = "all" });
			Assert.Equal(new[] { "hi" }, lobby);
			Assert.Equal(new[] { "all" }, everyone);

			var alerts = new List<string>();
			// Alert carries [EventId("alerts")], so both publishes below reach this one
			// subscriber.
			aggregator.GetEvent<Alert>().Subscribe(e => alerts.Add(e.text));
			aggregator.Publish(new Alert { text = "by id" }, "alerts");
			aggregator.Publish(new Alert { text = "by type" });
			Assert.Equal(new[] { "by id", "by type" }, alerts);
		}

		enum Light { Red, Green, Yellow }

		/// <summary>
		/// A minimal machine that raises StateChangedEvent with the old and new state on every
		/// SetState.
		/// </summary>
		class Machine : IFSM<Light>
		{
			public Light State { get; private set; }
			public Light LastState { get; private set; }
			public event Action<Light, Light> StateChangedEvent;

			public void SetState(Light state)
			{
				LastState = State;
				State = state;
				StateChangedEvent?.Invoke(LastState, state);
			}
		}

		class TrafficLight : MonoBehaviour
		{
			public readonly List<string> Calls = new List<string>();
			public FSMHandler<Machine, Light> Handler;

			/// <summary>
			/// Update is forwarded only while Handler is set; the handler then calls the current
			/// state's _Update method.
			/// </summary>
			void Update() => Handler?.Update();
			void Red_Exit() => Calls.Add("Red exit");
			void Green_Enter() => Calls.Add("Green enter");
			void Green_Update(float deltaTime) => Calls.Add("Green update " + deltaTime);
			void Green_Exit() => Calls.Add("Green exit");
			void Yellow_Enter() => Calls.Add("Yellow enter");
		}

		[Fact]
		public void DriverFollowsTheMachine()
		{
			var machine = new Machine();
			var light = new GameObject("light").AddComponent<TrafficLight>();
			light.Handler = new FSMHandler<Machine, Light>(light, machine);
			// State starts as Red, the enum's first value, so this change records "Red exit" and
			// then "Green enter"; the next Step adds "Green update" with Time.deltaTime.
			machine.SetState(Light.Green);
			Engine.Step();
			machine.SetState(Light.Yellow);
			// After Release and with Handler cleared, the change to Red and the next step record
			// nothing.
			light.Handler.Release();
			light.Handler = null;
			machine.SetState(Light.Red);
			Engine.Step();
			Assert.Equal(new[] { "Red exit", "Green enter", "Green update " + Time.deltaTime, "Green exit", "Yellow enter" }, light.Calls);
			UnityEngine.Object.Destroy(light.gameObject);
		}
	}
}
