/*
 * Typed wrappers over Container that turn a null name into an empty one, so the keys built at
 * registration and at resolution match. Resolve also injects an IInjectable result once, using the
 * same scope. InjectionScope records every key registered while it is open and injects those
 * objects when it is disposed.
 */
using System;
using System.Collections.Generic;

namespace eltero.core
{
    
	public static class ContainerExtensions
	{
		public static Container.IRegisteredType Register<T>(this Container container, Type type, string name = null) 
			=> container.Register(typeof(T), name ?? string.Empty, type);

		public static Container.IRegisteredType Register<TInterface, TImplementation>(this Container container, string name = null) 
			where TImplementation : TInterface
			=> container.Register(typeof(TInterface), name ?? string.Empty, typeof(TImplementation));

		public static Container.IRegisteredType Register<T> (this Container container, Func<T> factory, string name = null) 
			=> container.Register(typeof(T), name ?? string.Empty, () => factory());
        
		/// <summary>
		/// Registers T as its own implementation, so T needs a constructor that
		/// Activator.CreateInstance can call without arguments.
		/// </summary>
		public static Container.IRegisteredType Register<T>(this Container container, string name = null) 
			=> container.Register(typeof(T), name ?? string.Empty, typeof(T));

		public static bool RegisterInstance<T, TImplementation>(this Container container, TImplementation instance, string name = null) 
			where TImplementation : T
			=> container.RegisterInstance((typeof(T), name ?? string.Empty), instance);

		public static bool RegisterInstance<T>(this Container container, T instance, string name = null) 
			=> container.RegisterInstance((typeof(T), name ?? string.Empty), instance);

		public static bool Unregister<T>(this Container container, string name = null) => container.Unregister((typeof(T), name ?? string.Empty));
       
		public static T Resolve<T> (this Container.IScope scope, string name = null)
		{
			var instance = scope.Resolve((typeof(T), name ?? string.Empty));
			// The cast throws InvalidCastException if the stored object is not a T.
			return instance == null ? default : (T) instance;
		}
        
		public static object Resolve (this Container.IScope scope, (Type Type, string Name) instanceType)
		{
			var instance = scope.GetInstance(instanceType);
			if (instance is IInjectable inInjectable)
			{
				// IsInjected is set only after Inject returns, and it keeps later resolves of the
				// same instance from injecting again.
				if (!inInjectable.IsInjected)
				{
					Injector.Inject(instance, scope);
					inInjectable.IsInjected = true;
				}
			}
			return instance;
		}

        public static IInjectScope InjectionScope(this Container container)
        {
            return new InjectionScope(container);
        }
    }

    internal class InjectionScope: IInjectScope
    {
        /// <summary>
        /// Static, so every InjectionScope shares one list, and each new scope clears what an
        /// earlier one recorded.
        /// </summary>
        static List<(Type Type, string Name)> typeList = new List<(Type Type, string Name)>();
        Container container;
        internal InjectionScope(Container container)
        {
            typeList.Clear();
            this.container = container;
            container.OnRegiserType += OnRegiserType;
        }

        void OnRegiserType((Type Type, string Name) type)
        {
            typeList.Add(type);
        }

        public void Dispose()
        {
            container.OnRegiserType -= OnRegiserType;
            // Resolving only after all registrations means keys registered later in the same scope
            // are already present when each object is injected; a key registered twice is resolved
            // and injected twice.
            foreach (var type in typeList)
            {
                var instance = container.Resolve(type);
                Injector.Inject(instance, container);
            }
            typeList.Clear();
        }
    }
}
