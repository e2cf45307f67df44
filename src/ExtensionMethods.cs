using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Small helpers shared by the game's scripts: safe invokes, vector shaping and one-shot listeners.
/// </summary>
public static class ExtensionMethods
{
    #region IDS

    public static string GetUniqueHash()
    {
        return Guid.NewGuid().ToString("N");
    }

    #endregion

    #region EVENTS

    public static void InvokeSafe(this Action i_Action)
    {
        if (i_Action != null)
        {
            i_Action();
        }
    }

    public static void InvokeSafe<T>(this Action<T> i_Action, T i_Value)
    {
        if (i_Action != null)
        {
            i_Action(i_Value);
        }
    }

    public static void InvokeSafe(this UnityEvent i_Event)
    {
        if (i_Event != null)
        {
            i_Event.Invoke();
        }
    }

    /// <summary>
    /// The listener removes itself before it runs, so it runs on the next invoke only.
    /// </summary>
    public static void RegisterOnce(this UnityEvent i_Event, UnityAction i_Action)
    {
        UnityAction once = null;
        once = () =>
        {
            i_Event.RemoveListener(once);
            i_Action();
        };
        i_Event.AddListener(once);
    }

    /// <summary>
    /// Runs the action once, on the brick's next interaction enter.
    /// </summary>
    public static void OnInteractionEnterOnce(this Brick i_Brick, Action i_Action)
    {
        Action once = null;
        once = () =>
        {
            i_Brick.ActionsManager.OnInteractionEnter -= once;
            i_Action();
        };
        i_Brick.ActionsManager.OnInteractionEnter += once;
    }

    #endregion

    #region VECTORS

    /// <summary>
    /// Axes marked non-zero in the destination's AxisBool take its Position value; the others keep
    /// this vector's value.
    /// </summary>
    public static Vector3 Merge(this Vector3 i_Vector, Destination i_Destination)
    {
        return new Vector3(
            i_Destination.AxisBool.x != 0 ? i_Destination.Position.x : i_Vector.x,
            i_Destination.AxisBool.y != 0 ? i_Destination.Position.y : i_Vector.y,
            i_Destination.AxisBool.z != 0 ? i_Destination.Position.z : i_Vector.z);
    }

    public static Vector3 Change(this Vector3 i_Vector, float? x = null, float? y = null, float? z = null)
    {
        return new Vector3(x ?? i_Vector.x, y ?? i_Vector.y, z ?? i_Vector.z);
    }

    public static Vector3 Round(this Vector3 i_Vector)
    {
        return new Vector3(Mathf.Round(i_Vector.x), Mathf.Round(i_Vector.y), Mathf.Round(i_Vector.z));
    }

    /// <summary>
    /// Each angle goes to the nearest multiple of the step.
    /// </summary>
    public static Vector3 RoundAngle(this Vector3 i_Angles, float i_Step)
    {
        return new Vector3(
            Mathf.Round(i_Angles.x / i_Step) * i_Step,
            Mathf.Round(i_Angles.y / i_Step) * i_Step,
            Mathf.Round(i_Angles.z / i_Step) * i_Step);
    }

    public static Color SetAlpha(this Color i_Color, float i_Alpha)
    {
        i_Color.a = i_Alpha;
        return i_Color;
    }

    #endregion

    #region COLLECTIONS

    public static IEnumerable<T> NullToEmpty<T>(this IEnumerable<T> i_Enumerable)
    {
        return i_Enumerable ?? Enumerable.Empty<T>();
    }

    /// <summary>
    /// A random element, or the default when the array is empty.
    /// </summary>
    public static T Randomize<T>(this T[] i_Array)
    {
        if (i_Array == null || i_Array.Length == 0)
        {
            return default(T);
        }
        return i_Array[UnityEngine.Random.Range(0, i_Array.Length)];
    }

    #endregion

    #region TWEENS

    /// <summary>
    /// True for a live tween that has not yet reached its end going forward.
    /// </summary>
    public static bool IsPlayForwardAvailable(this Tween i_Tween)
    {
        return i_Tween != null && i_Tween.IsActive() && (i_Tween.IsBackwards() || !i_Tween.IsComplete());
    }

    #endregion
}
