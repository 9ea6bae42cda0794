/*
 * Binds methods of a driver object to the states of a state machine by their names, and calls them
 * as the machine moves. The constructor scans the driver, builds one StateHandler per named state
 * and subscribes to StateChangedEvent. From then on each change runs the old state's Exit and then
 * the new state's Enter, and Update runs the current state's Update with Unity's frame time.
 * Release removes the subscription and drops all references.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;

namespace eltero.core
{
    /// <summary>
    /// A Generic FSM handler which accepts any object.
    /// The FSMHandler will bind all methods to its correspondent state:
    /// i.e. 
    ///     method MyStateName_Enter will be bind automatically to MyStateName state
    /// </summary>
    public class FSMHandler<TFSM, T> where TFSM : IFSM<T> where T : struct, IConvertible, IComparable
    {
        private object driver;
        private TFSM fsm;
        private Dictionary<T, StateHandler> stateHandlerDict;

        public FSMHandler(object driver, TFSM fsm)
        {
            this.fsm = fsm;
            this.driver = driver;
            this.stateHandlerDict = new Dictionary<T, StateHandler>();

            // Only methods declared on the driver's own class are seen, not inherited ones.
            var methods = driver.GetType().GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var split = "_".ToCharArray();
            for (int i = 0; i < methods.Length; ++i)
            {
                // For example "Idle_Enter" splits into "Idle" and "Enter"; names without an
                // underscore are skipped, and any parts past the second are ignored.
                var splitted = methods[i].Name.Split(split);
                if (splitted.Length <= 1)
                    continue;

                T state;
                try
                {
                    // Enum.Parse is case-sensitive here and throws ArgumentException for a prefix
                    // that names no member, which skips the method.
                    state = (T)Enum.Parse(typeof(T), splitted[0]);
                }
                catch (ArgumentException)
                {
                    continue;
                }

                if (!stateHandlerDict.TryGetValue(state, out var handler))
                {
                    handler = new StateHandler {State = state};
                    stateHandlerDict.Add(state, handler);
                }

                switch (splitted[1])
                {
                    // Enter and Exit methods must take no arguments and Update one float, all
                    // returning void; otherwise CreateDelegate throws and construction fails. A
                    // second method for the same state and suffix replaces the first.
                    case "Enter": handler.EnterAction = CreateDelegate<Action>(methods[i], driver); break;
                    case "Exit": handler.ExitAction = CreateDelegate<Action>(methods[i], driver); break;
                    case "Update": handler.UpdateAction = CreateDelegate<Action<float>>(methods[i], driver); break;
                    default: break;
                }
            }

            fsm.StateChangedEvent += OnStateChanged;
        }

        public void Release()
        {
            if (fsm != null)
            {
                fsm.StateChangedEvent -= OnStateChanged;
            }
            stateHandlerDict.Clear();
            stateHandlerDict = null;
            driver = null;
            fsm = default;
        }

        private void OnStateChanged(T lastState, T state)
        {
            if (stateHandlerDict == null) return;
            if (stateHandlerDict.TryGetValue(lastState, out var handler))
            {
                handler.ExitAction?.Invoke();
            }

            if (stateHandlerDict.TryGetValue(state, out var current))
            {
                current.EnterAction?.Invoke();
            }
        }

        public void Update()
        {
            Update(Time.deltaTime);
        }
        
        /// <summary>
        /// Uses the state read from the machine at the time of the call, and has no guard for a
        /// released handler.
        /// </summary>
        private void Update(float deltaTime)
        {
            var state = fsm.State;
            if (stateHandlerDict.TryGetValue(state, out var handler))
            {
                handler.UpdateAction?.Invoke(deltaTime);
            }
        }

        private static V CreateDelegate<V>(MethodInfo method, object target) where V : class
        {
            var out_v = Delegate.CreateDelegate(typeof(V), target, method) as V;
            if (out_v == null)
            {
                throw new ArgumentException("Unable to create delegate for method called " + method.Name);
            }

            return out_v;
        }

        public class StateHandler
        {
            public T State;
            public Action EnterAction;
            public Action ExitAction;
            public Action<float> UpdateAction;
        }
    }
}
