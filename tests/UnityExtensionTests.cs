/*
 * Tests the Unity extension helpers: callbacks deferred by frames, by scaled or unscaled time or
 * until a condition holds; logging of callbacks that throw; lookup of children by name; changes to
 * activity, layers, components, transforms and destruction; and conversions between 2D and 3D
 * vectors with LookAt2D. Frames are advanced with Engine.Step, and Destroy takes effect only on
 * the next step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class UnityExtensionTests
	{
		/// <summary>
		/// An empty component used as the host the callback extensions run on.
		/// </summary>
		class Host : MonoBehaviour { }

		static GameObject Child(GameObject parent, string name)
		{
			var child = new GameObject(name);
			child.transform.SetParent(parent.transform, false);
			return child;
		}

		[Fact]
		public void CallbacksComeOnTheirFrames()
		{
			var host = new GameObject("host").AddComponent<Host>();
			var calls = new List<string>();
			var frame = 0;
			var ready = false;
			var updates = new List<float>();
			// Each call is stamped with the frame counter at the moment it runs, and the loop
			// below sets that counter before each step.
			void Note(string name) => calls.Add(name + " " + frame);

			// With 0 frames the action runs at once, before any step, hence "now 0".
			host.NextFrame(() => Note("now"), 0);
			host.NextFrame(() => Note("next"));
			host.DelayCall(0f, () => Note("no delay"));
			host.DelayCall(0.04f, () => Note("delay"));
			// start runs at once, update gets the elapsed time each frame (0, then one and two
			// frame lengths), and complete fires on frame 3 together with the plain 0.04 delay.
			host.DelayCall(0.04f, false, () => Note("start"), updates.Add, () => Note("complete"));
			host.WaitUntilCall(() => ready, () => Note("until"));
			for (frame = 1; frame <= 4; frame++)
			{
				// ready is true only during frame 2, which is when "until" fires.
				ready = frame == 2;
				Engine.Step();
			}
			Assert.Equal(new[] { "now 0", "no delay 0", "start 0", "next 1", "until 2", "delay 3", "complete 3" }, calls);
			Assert.Equal(new[] { 0f, Time.deltaTime, Time.deltaTime * 2 }, updates);

			calls.Clear();
			// deltaTime is frame length times timeScale, so at 0 the scaled delay never elapses,
			// while the unscaled flag and DelayCallRealTime still fire on frame 3.
			Time.timeScale = 0f;
			try
			{
				host.DelayCall(0.04f, () => Note("scaled"));
				host.DelayCall(0.04f, true, null, null, () => Note("unscaled"));
				host.DelayCallRealTime(0.04f, () => Note("real time"));
				for (frame = 1; frame <= 4; frame++) Engine.Step();
			}
			finally
			{
				// timeScale is static and shared by every test, so it is restored even when a step
				// throws.
				Time.timeScale = 1f;
			}
			Assert.Equal(new[] { "unscaled 3", "real time 3" }, calls);
			UnityEngine.Object.Destroy(host.gameObject);
			Engine.Step();
		}

		[Fact]
		public void ThrowingCallbacksAreLogged()
		{
			var host = new GameObject("host").AddComponent<Host>();
			var console = World.Console(() =>
			{
				// Every callback below throws or is null; the test expects each message, and
				// "WaitUntilCall" for the null action, in the captured console instead of an
				// exception escaping Step.
				host.NextFrame(() => throw new InvalidOperationException("next frame"), 0);
				host.DelayCall(0f, () => throw new InvalidOperationException("delay"));
				host.DelayCall(0f, false, () => throw new InvalidOperationException("start"), _ => throw new InvalidOperationException("update"),
					() => throw new InvalidOperationException("complete"));
				host.DelayCallRealTime(0f, () => throw new InvalidOperationException("real time"));
				host.WaitUntilCall(() => true, null);
				Engine.Step();
				UnityEngine.Object.Destroy(host.gameObject);
				Engine.Step();
			});
			foreach (var message in new[] { "next frame", "delay", "start", "update", "complete", "real time", "WaitUntilCall" })
				Assert.Contains(message, console);
		}

		[Fact]
		public void FindsChildrenByName()
		{
			var root = new GameObject("root");
			var a = Child(root, "a");
			var b = Child(root, "b");
			var secondA = Child(root, "a");
			var deepX = Child(a, "x");
			Child(root, "x");

			// One result per requested name in order: null for a miss, and the repeated "a" maps
			// to the second child named "a".
			Assert.Equal(new[] { b, a, null, secondA }, root.FindGameObjects(new[] { "b", "a", "zz", "a" }));
			Assert.Equal(new[] { b.transform, null }, root.transform.FindTransforms(new[] { "b", "zz" }));
			// Only direct children are matched: the result is the root's own x at index 3, not the
			// x under a.
			Assert.Equal(new GameObject[] { root.transform.GetChild(3).gameObject }, root.FindGameObjects(new[] { "x" }));
			// FindChildGameObject searches deeper and returns the x under a, found before the
			// root's own x.
			Assert.Same(deepX, root.FindChildGameObject("x"));
			Assert.Null(root.FindChildGameObject("zz"));
			UnityEngine.Object.Destroy(root);
		}

		[Fact]
		public void ChangesTheObjectTree()
		{
			var root = new GameObject("root");
			var child = Child(root, "child");
			var grandchild = Child(child, "grandchild");

			child.SetActiveAsNeed(false);
			Assert.False(child.activeSelf);
			root.Hide();
			Assert.False(root.activeSelf);
			((GameObject)null).Hide();
			root.SetActiveAsNeed(true);

			root.SetLayerRecursively(5);
			Assert.Equal(new[] { 5, 5, 5 }, new[] { root.layer, child.layer, grandchild.layer });

			var host = root.GetOrAddComponent<Host>();
			Assert.Same(host, root.GetOrAddComponent<Host>());
			Assert.Same(host, root.GetComponentOrAdd<Host>());
			// On a null GameObject GetComponentOrAdd returns null rather than adding anything.
			Assert.Null(((GameObject)null).GetComponentOrAdd<Host>());

			root.transform.localPosition = new Vector3(1, 2, 3);
			grandchild.transform.localPosition = new Vector3(4, 5, 6);
			grandchild.transform.localScale = new Vector3(2, 2, 2);
			// Reparents under root and resets local values, so the world position becomes root's
			// (1,2,3) and the scale becomes one.
			grandchild.transform.ResetTransform(root.transform);
			Assert.Same(root.transform, grandchild.transform.parent);
			Assert.Equal(new Vector3(1, 2, 3), grandchild.transform.position);
			Assert.Equal(Vector3.one, grandchild.transform.localScale);
			child.transform.localRotation = new Quaternion(0, 1, 0, 0);
			// Without an argument the parent stays and the local rotation returns to identity.
			child.ResetTransform();
			Assert.Same(root.transform, child.transform.parent);
			Assert.Equal(Quaternion.identity, child.transform.localRotation);
			var other = new GameObject("other");
			other.ResetTransform(child);
			Assert.Same(child.transform, other.transform.parent);

			// Root holds child and the reparented grandchild; both stay until the next step, and
			// other goes with child as its descendant.
			root.transform.DestroyChildren();
			Assert.Equal(2, root.transform.childCount);
			Engine.Step();
			Assert.Equal(0, root.transform.childCount);
			Assert.True(other == null);
			root.Destroy();
			Engine.Step();
			Assert.True(root == null);
		}

		[Fact]
		public void VectorsAndLookAt2D()
		{
			// ToVector2 keeps x and z and drops y; ToVector3 puts the vector back on x and z with
			// y 0 or the given height.
			Assert.Equal(new Vector2(1, 2), new Vector3(1, 5, 2).ToVector2());
			Assert.Equal(new Vector3(1, 0, 2), new Vector2(1, 2).ToVector3());
			Assert.Equal(new Vector3(1, 7, 2), new Vector2(1, 2).ToVector3(7));

			var t = new GameObject("looker").transform;
			t.localPosition = new Vector3(0, 5, 0);
			// The looker's height is ignored: from (0,5,0) to the point (3,0) the forward axis
			// turns to +x.
			t.LookAt2D(new Vector2(3, 0));
			var forward = t.rotation * new Vector3(0, 0, 1);
			Assert.Equal(1f, forward.x, 4);
			Assert.Equal(0f, forward.y, 4);
			Assert.Equal(0f, forward.z, 4);

			var turned = t.rotation;
			t.localPosition = new Vector3(3, 9, 0);
			// The target lies straight below on the ground plane, so there is no direction to turn
			// to and the rotation stays as it was.
			t.LookAt2D(new Vector2(3, 0));
			Assert.Equal(turned, t.rotation);
			UnityEngine.Object.Destroy(t.gameObject);
		}
	}
}
