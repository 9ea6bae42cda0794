/*
 * Finite state machine over an enum-like struct that keeps the previous state and announces every
 * change.
 */
using System;
using UnityEngine.Assertions;

namespace eltero.core
{
    public interface IFSM<T> where T : struct, IConvertible, IComparable
    {
        T State { get; }

        T LastState { get; }

        event Action<T, T> StateChangedEvent;

        void SetState(T state);
    }
}
