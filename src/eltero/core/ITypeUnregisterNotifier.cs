/*
 * Lets internal code add and remove listeners that are told when a type, paired with a string, is
 * unregistered.
 */
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Assertions;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace eltero.core
{
    internal interface ITypeUnregisterNotifier
    {
        void AddUnregisterListener(Action<(Type, string)> onUnregister);

        void RemoveUnregisterListener(Action<(Type, string)> onUnregister);
    }
}
