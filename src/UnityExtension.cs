/*
 * Extension helpers for Unity objects cover finding direct children by name, scheduling callbacks
 * through coroutines, mapping between Vector2 and the world XZ plane, and destroying or resetting
 * objects. Each public scheduling method starts a private iterator on the MonoBehaviour it is
 * called on, so the callback depends on that behaviour running its coroutines. Exceptions thrown
 * by callbacks are caught and logged through GameDebug rather than rethrown. The vector helpers
 * map 2D (x, y) to world (x, z), and LookAt2D builds on that mapping.
 */
using System;
using System.Collections;
using eltero.core;
using UniRx;
using UnityEngine;

public static class UnityExtension
{
    /// <summary>
    /// Unlike GetComponentOrAdd below, this does not check the GameObject for null before calling
    /// GetComponent.
    /// </summary>
    public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
    {
        var component = gameObject.GetComponent<T>();
        if (component == null) component = gameObject.AddComponent<T>();
        return component;
    }

    /// <summary>
    /// Searches only direct children, not deeper descendants. The result is parallel to name_list,
    /// and any slot whose name matches no child stays null. Among children sharing a name, the
    /// first in child order wins.
    /// </summary>
    public static GameObject[] FindGameObjects(this GameObject game_object, string[] name_list)
    {
        var t = game_object.transform;
        var name_list_len = name_list.Length;
        GameObject[] res = new GameObject[name_list_len];
        var finded = 0;
        for (int i = 0; i < t.childCount; i++)
        {
            var c_t = t.GetChild(i);
            var name = c_t.name;
            for (int j = 0; j < name_list.Length; j++)
            {
                var n = name_list[j];
                // The null check keeps the first match. The break lets one child fill at most one
                // slot. So if name_list is ["A","A"] and two children are named A, each child
                // fills one slot.
                if (res[j] == null && name == n)
                {
                    res[j] = c_t.gameObject;
                    finded++;
                    break;
                }
            }

            // Stops scanning once every slot is filled. With an empty name_list, 0 equals 0, so
            // the loop exits after the first child.
            if (finded == name_list_len) break;
        }

        return res;
    }

    /// <summary>
    /// Same matching and early exit as FindGameObjects, but returns the child Transforms.
    /// </summary>
    public static Transform[] FindTransforms(this Transform transform, string[] name_list)
    {
        int name_list_len = name_list.Length;
        Transform[] res = new Transform[name_list_len];
        int finded = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            var trans = transform.GetChild(i);
            var name = trans.name;
            for (int j = 0; j < name_list.Length; j++)
            {
                var n = name_list[j];
                if (res[j] == null && name == n)
                {
                    res[j] = trans;
                    finded++;
                    break;
                }
            }

            if (finded == name_list_len) break;
        }

        return res;
    }

    /// <summary>
    /// Does nothing for a null object instead of throwing.
    /// </summary>
    public static void Hide(this GameObject gameObject)
    {
        if (gameObject != null)
        {
            gameObject.SetActiveAsNeed(false);
        }
    }

    /// <summary>
    /// Unity runs a coroutine up to its first yield inside StartCoroutine. With a frame_num of 0 or
    /// less, the callback therefore runs before this method returns.
    /// </summary>
    public static Coroutine NextFrame(this MonoBehaviour mono_behaviour, Action callback, int frame_num = 1)
    {
        return mono_behaviour.StartCoroutine(_NextFrame(callback, frame_num));
    }

    public static Coroutine DelayCall(this MonoBehaviour mono_behaviour, float delay_secs, Action callback)
    {
        return mono_behaviour.StartCoroutine(_DelayCall(callback, delay_secs));
    }

    public static Coroutine DelayCallRealTime(this MonoBehaviour mono_behaviour, float delay_secs, Action callback)
    {
        return mono_behaviour.StartCoroutine(_DelayCallRealTime(callback, delay_secs));
    }

    public static Coroutine DelayCall(this MonoBehaviour mono_behaviour, float delay_secs,
        bool isIgnoreTimeScale = false, Action startCallBack = null,
        Action<float> updateCallBack = null, Action completeCallBack = null)
    {
        return mono_behaviour.StartCoroutine(_DelayCall(delay_secs, isIgnoreTimeScale, startCallBack,
            updateCallBack, completeCallBack));
    }

    public static Coroutine WaitUntilCall(this MonoBehaviour mono_behaviour, Func<bool> predicate, Action callback)
    {
        return mono_behaviour.StartCoroutine(_WaitUntilCall(predicate, callback));
    }

    static IEnumerator _NextFrame(Action completeCallback, int frame_num = 1)
    {
        // Each pass yields null, which waits one frame. For example, with frame_num 2 the callback
        // runs two frames after the start.
        while (frame_num > 0)
        {
            frame_num--;
            yield return null;
        }

        try
        {
            completeCallback?.Invoke();
        }
        catch (Exception e)
        {
            GameDebug.LogError("[UnityExtension]_NextFrame: " + e.Message + ", trace: " + e.StackTrace);
        }
    }

    /// <summary>
    /// A negative delay_secs skips every callback. Otherwise start runs once, update runs on each
    /// evaluation of the wait predicate, and complete runs once the accumulated time reaches
    /// delay_secs.
    /// </summary>
    static IEnumerator _DelayCall(float delay_secs, bool isIgnoreTimeScale = false,
        Action startCallBack = null, Action<float> updateCallBack = null, Action completeCallBack = null)
    {
        if (delay_secs >= 0)
        {
            float time = 0;
            try
            {
                startCallBack?.Invoke();
            }
            catch (Exception e)
            {
                GameDebug.LogError("[UnityExtension]_DelayCall(StartCallBack): " + e.Message + ", trace: " +
                                   e.StackTrace);
            }

            yield return new WaitWhile(() =>
            {
                try
                {
                    // Update receives the elapsed time before this frame's delta is added. The
                    // first call gets 0, and even with a delay of 0 update runs once before
                    // complete.
                    updateCallBack?.Invoke(time);
                }
                catch (Exception e)
                {
                    GameDebug.LogError("[UnityExtension]_DelayCall(UpdateCallBack):  " + e.Message + ", trace: " +
                                       e.StackTrace);
                }

                // Unscaled delta time keeps the timer advancing when Time.timeScale is 0.
                if (isIgnoreTimeScale)
                {
                    time += Time.unscaledDeltaTime;
                }
                else
                {
                    time += Time.deltaTime;
                }

                return time < delay_secs;
            });
            try
            {
                completeCallBack?.Invoke();
            }
            catch (Exception e)
            {
                GameDebug.LogError("[UnityExtension]_DelayCall(CompleteCallBack):  " + e.Message + ", trace: " +
                                   e.StackTrace);
            }
        }
    }

    /// <summary>
    /// Delays at or below Mathf.Epsilon skip the wait, so the callback runs inside the
    /// StartCoroutine call.
    /// </summary>
    static IEnumerator _DelayCall(Action callback, float delay_secs)
    {
        if (delay_secs > Mathf.Epsilon)
        {
            yield return new WaitForSeconds(delay_secs);
        }

        try
        {
            callback?.Invoke();
        }
        catch (Exception e)
        {
            GameDebug.LogError("[UnityExtension]_DelayCall: " + e.Message + ", trace: " + e.StackTrace);
        }
    }

    /// <summary>
    /// WaitForSecondsRealtime ignores Time.timeScale. Unlike _DelayCall, its error log omits the
    /// stack trace.
    /// </summary>
    static IEnumerator _DelayCallRealTime(Action callback, float delay_secs)
    {
        if (delay_secs > Mathf.Epsilon)
        {
            yield return new WaitForSecondsRealtime(delay_secs);
        }

        try
        {
            callback?.Invoke();
        }
        catch (Exception e)
        {
            GameDebug.LogError("[UnityExtension]_DelayCallRealTime: " + e.Message);
        }
    }

    /// <summary>
    /// WaitUntil re-evaluates predicate each frame. The callback is then invoked directly, without
    /// the null-conditional used by the other helpers.
    /// </summary>
    static IEnumerator _WaitUntilCall(Func<bool> predicate, Action callback)
    {
        yield return new WaitUntil(predicate);
        try
        {
            callback();
        }
        catch (Exception e)
        {
            GameDebug.LogError("[UnityExtension]WaitUntilCall: " + e.Message);
        }
    }

    public static Vector2 ToVector2(this Vector3 vector3)
    {
        // Drops y. For example, (1, 2, 3) becomes (1, 3).
        return new Vector2(vector3.x, vector3.z);
    }

    public static Vector3 ToVector3(this Vector2 vector2)
    {
        // Places the 2D point on the ground plane. For example, (1, 3) becomes (1, 0, 3).
        return new Vector3(vector2.x, 0, vector2.y);
    }

    public static Vector3 ToVector3(this Vector2 vector2, float y)
    {
        return new Vector3(vector2.x, y, vector2.y);
    }

    /// <summary>
    /// Turns the transform only about the vertical axis, toward the point on the XZ plane. Any
    /// height difference is flattened away.
    /// </summary>
    public static void LookAt2D(this Transform t, Vector2 lookAtPoint2D)
    {
        var lookAtPos = lookAtPoint2D.ToVector3() - t.position;
        lookAtPos.y = 0;

        // When the point lies directly above or below the transform, the flattened direction is
        // zero and the rotation is left unchanged.
        if (lookAtPos.magnitude > 0)
        {
            t.rotation = Quaternion.LookRotation(lookAtPos.normalized, Vector3.up);
        }
    }

    public static void DestroyChildren(this Transform trans)
    {
        if (trans == null)
        {
            GameDebug.LogWarning("[TransformExtension]DestroyChildren: transform is null, nothing to destroy.");
            return;
        }

        // Object.Destroy is deferred until the end of the frame, so childCount does not shrink
        // during the loop and every child is visited by index.
        for (int i = 0; i < trans.childCount; i++)
        {
            Transform c = trans.GetChild(i);
            UnityEngine.Object.Destroy(c.gameObject);
        }
    }

    public static void Destroy(this GameObject gameObject)
    {
        // Unity's overloaded null check also treats already-destroyed objects as null, so those
        // are skipped too.
        if (gameObject != null)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
    }

    public static void Destroy(this GameObject gameObject, float delay_secs)
    {
        if (gameObject != null)
        {
            UnityEngine.Object.Destroy(gameObject, delay_secs);
        }
    }

    /// <summary>
    /// The parent is set with worldPositionStays false. The local values are then reset, so the
    /// object sits at the parent's origin with the parent's rotation and scale.
    /// </summary>
    public static void ResetTransform(this Transform trans, Transform parentTrans = null)
    {
        if (parentTrans != null)
        {
            trans.SetParent(parentTrans, false);
        }

        trans.localPosition = Vector3.zero;
        trans.localRotation = Quaternion.identity;
        trans.localScale = Vector3.one;
    }

    /// <summary>
    /// GameObject form of the Transform overload above. It resets the object's transform and
    /// optionally reparents it to parentTrans's transform.
    /// </summary>
    public static void ResetTransform(this GameObject trans, GameObject parentTrans = null)
    {
        if (parentTrans != null)
        {
            trans.transform.SetParent(parentTrans.transform, false);
        }

        trans.transform.localPosition = Vector3.zero;
        trans.transform.localRotation = Quaternion.identity;
        trans.transform.localScale = Vector3.one;
    }

    public static T GetComponentOrAdd<T>(this GameObject gameobject) where T : Component
    {
        // A null GameObject yields null instead of throwing.
        if (gameobject == null) return null;
        var result = gameobject.GetComponent<T>();
        if (result == null)
        {
            result = gameobject.AddComponent<T>();
        }

        return result;
    }
}
