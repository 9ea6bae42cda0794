using System;
using System.Collections.Generic;
using Object = System.Object;
using System.Diagnostics.CodeAnalysis;

namespace eltero.core
{
	[AttributeUsage(AttributeTargets.Property)]
	public class InjectAttribute : Attribute
	{
		/// <summary>
		/// Name.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// A null name becomes empty, the same key the registry extensions use for unnamed entries.
		/// </summary>
		public InjectAttribute(string name = null) => Name = name ?? string.Empty;
	}

	/// <summary>
	/// Entries by (type, name): an instance, or a type or factory whose object is made on the first
	/// resolve of its key and then kept.
	/// </summary>
	public class Container : Container.IScope
	{
		public interface IScope
		{
			/// <summary>
			/// Null where nothing is registered under the key.
			/// </summary>
			object GetInstance((Type Type, string Name) key);
		}

		public interface IRegisteredType
		{
		}

		class RegisteredType : IRegisteredType
		{
			public Func<object> Factory;
			public object Instance;
		}

		private Dictionary<(Type Type, string Name), RegisteredType> registry = new Dictionary<(Type Type, string Name), RegisteredType>();

		/// <summary>
		/// Raised by every registration, instance, type or factory.
		/// </summary>
		public event Action<(Type Type, string Name)> OnRegiserType;

		public IRegisteredType Register(Type type, string name, Type implementation)
			=> Register(type, name, () => Activator.CreateInstance(implementation));

		public IRegisteredType Register(Type type, string name, Func<object> factory)
		{
			var registered = new RegisteredType { Factory = factory };
			registry[(type, name)] = registered;
			OnRegiserType?.Invoke((type, name));
			return registered;
		}

		/// <summary>
		/// False, keeping the old entry, when the key is taken.
		/// </summary>
		public bool RegisterInstance((Type Type, string Name) key, object instance)
		{
			if (!registry.TryAdd(key, new RegisteredType { Instance = instance }))
				return false;
			OnRegiserType?.Invoke(key);
			return true;
		}

		public bool Unregister((Type Type, string Name) key) => registry.Remove(key);

		public object GetInstance((Type Type, string Name) key)
		{
			if (!registry.TryGetValue(key, out var registered))
				return null;
			if (registered.Instance == null && registered.Factory != null)
				registered.Instance = registered.Factory();
			return registered.Instance;
		}
	}
}
