// Stand-in for the Unity engine, which these machines lack: objects, components, transforms and
// behaviours, with the members the scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; }

		/// <summary>
		/// The object goes at the end of this frame, or once the delay has passed.
		/// </summary>
		public static void Destroy(Object obj, float t = 0f)
		{
			if (obj != null) Engine.Destroy(obj, t);
		}

		/// <summary>
		/// Moves the object's root to the scene that no load unloads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			var transform = (target as GameObject)?.transform ?? ((Component)target).transform;
			while (transform.parent != null) transform = transform.parent;
			transform.gameObject.scene = SceneManager.dontDestroyOnLoad;
		}

		internal virtual void DestroyNow() => destroyed = true;

		/// <summary>
		/// A destroyed object compares equal to null.
		/// </summary>
		public static bool operator ==(Object a, Object b)
			=> ReferenceEquals(a, b) || (a is null || a.destroyed) && (b is null || b.destroyed);

		public static bool operator !=(Object a, Object b) => !(a == b);

		public override bool Equals(object other) => other is Object obj ? this == obj : other is null && destroyed;

		public override int GetHashCode() => base.GetHashCode();
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Scene scene;

		public Transform transform { get; }
		public int layer { get; set; }
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>
		/// A new root object lands in the active scene, or in the scene whose content is being built.
		/// </summary>
		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			scene = SceneManager.Landing;
			Engine.objects.Add(this);
		}

		public void SetActive(bool value)
		{
			activeSelf = value;
			if (value) Engine.Awaken(this);
		}

		public T GetComponent<T>()
		{
			foreach (var component in components)
			{
				if (component is T found) return found;
			}
			return default;
		}

		/// <summary>
		/// A public or [SerializeField] field of a [Serializable] class is filled, as the serializer
		/// does; Awake runs at once when the object is active.
		/// </summary>
		public T AddComponent<T>() where T : Component
		{
			var component = (T)Activator.CreateInstance(typeof(T), true);
			component.gameObject = this;
			for (var type = typeof(T); type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
			{
				foreach (var field in type.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					var fieldType = field.FieldType;
					if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && fieldType.IsClass
						&& fieldType.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(fieldType)
						&& fieldType.GetConstructor(Type.EmptyTypes) != null && field.GetValue(component) == null)
					{
						field.SetValue(component, Activator.CreateInstance(fieldType));
					}
				}
			}
			components.Add(component);
			if (component is MonoBehaviour behaviour)
			{
				Engine.behaviours.Add(behaviour);
				Engine.Awaken(this);
			}
			return component;
		}

		/// <summary>
		/// Children go first; then each behaviour that woke gets OnDestroy.
		/// </summary>
		internal override void DestroyNow()
		{
			if (destroyed) return;
			foreach (var child in transform.children.ToArray()) child.gameObject.DestroyNow();
			foreach (var component in components.ToArray()) component.DestroyNow();
			transform.parent?.children.Remove(transform);
			Engine.objects.Remove(this);
			destroyed = true;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public override string name
		{
			get => gameObject.name;
			set => gameObject.name = value;
		}

		public T GetComponent<T>() => gameObject.GetComponent<T>();

		internal override void DestroyNow()
		{
			if (destroyed) return;
			if (this is MonoBehaviour behaviour)
			{
				if (behaviour.awakened) Engine.Send(behaviour, "OnDestroy");
				Engine.behaviours.Remove(behaviour);
			}
			gameObject.components.Remove(this);
			destroyed = true;
		}
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent { get; private set; }
		public int childCount => children.Count;
		public Vector3 localPosition { get; set; } = Vector3.zero;
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		internal Transform() { }

		public Transform GetChild(int index) => children[index];

		Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

		public Vector3 position
		{
			get => parent == null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition);
			set
			{
				if (parent == null)
				{
					localPosition = value;
					return;
				}
				var local = Quaternion.Inverse(parent.rotation) * (value - parent.position);
				var scale = parent.lossyScale;
				localPosition = new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
			}
		}

		public Quaternion rotation
		{
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
		}

		/// <summary>
		/// With worldPositionStays the world position and rotation are kept; else the local values.
		/// </summary>
		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			var worldPosition = position;
			var worldRotation = rotation;
			if (parent != null)
			{
				var root = parent;
				while (root.parent != null) root = root.parent;
				gameObject.scene = root.gameObject.scene;
				parent.children.Remove(this);
			}
			parent = newParent;
			newParent?.children.Add(this);
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
			}
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool awakened, started;

		/// <summary>
		/// The first step runs at once; the coroutine ends when its behaviour is destroyed.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(routine, this);
	}
}
