// Stand-in for Unity's events (UnityEngine.Events, and UnityEditor.Events for the listeners a
// scene file wires), its UI (UnityEngine.UI, EventSystems) and its rendering and audio components,
// all kept as data: nothing is drawn or played.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> m_Persistent = new List<Delegate>();
        internal readonly List<Delegate> m_Runtime = new List<Delegate>();

        /// <summary>Removes the listeners added from code; those of the scene stay, as in Unity.</summary>
        public void RemoveAllListeners() => m_Runtime.Clear();

        internal void Fire(params object[] args)
        {
            var calls = new List<Delegate>(m_Persistent);
            calls.AddRange(m_Runtime);
            foreach (Delegate call in calls)
            {
                try
                {
                    call.DynamicInvoke(args);
                }
                catch (System.Reflection.TargetInvocationException ex) when (ex.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => m_Runtime.Add(call);
        public void RemoveListener(UnityAction call) => m_Runtime.Remove(call);
        public void Invoke() => Fire();
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => m_Runtime.Add(call);
        public void RemoveListener(UnityAction<T0> call) => m_Runtime.Remove(call);
        public void Invoke(T0 arg0) => Fire(arg0);
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => m_Runtime.Add(call);
        public void Invoke(T0 arg0, T1 arg1) => Fire(arg0, arg1);
    }
}

namespace UnityEditor.Events
{
    using UnityEngine.Events;

    /// <summary>The listeners a scene file holds: RemoveAllListeners leaves them in place.</summary>
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEventBase unityEvent, UnityAction call) => unityEvent.m_Persistent.Add(call);
        public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call) => unityEvent.m_Persistent.Add(call);
        public static void AddPersistentListener<T0, T1>(UnityEvent<T0, T1> unityEvent, UnityAction<T0, T1> call) => unityEvent.m_Persistent.Add(call);
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public ColorBlock colors = new ColorBlock { normalColor = Color.white };
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        private bool m_IsOn;

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        private float m_Value;
        /// <summary>
        /// Clamps to 0..1 with no minValue or maxValue and sends no onValueChanged, unlike Unity's
        /// Slider, which clamps to its range and raises that event.
        /// </summary>
        public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
    }

    public class ScrollRect : MonoBehaviour
    {
        public float horizontalNormalizedPosition;
    }

    public class InputField : Selectable
    {
        public string text = string.Empty;
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour { }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    public class Sprite : Object { }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        public int renderQueue = 2000;

        public Material() { }
        public Material(Material source) { name = source.name; renderQueue = source.renderQueue; foreach (var kv in source.m_Colors) m_Colors[kv.Key] = kv.Value; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Color GetColor(string property) => m_Colors.TryGetValue(property, out Color c) ? c : Color.white;
        public void SetColor(string property, Color value) => m_Colors[property] = value;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        private Material[] m_Materials;
        public Material sharedMaterial = new Material();

        /// <summary>The renderer's own copy of its material, made on first use.</summary>
        public Material material
        {
            get { return materials[0]; }
            set { m_Materials = new[] { value }; }
        }

        public Material[] materials
        {
            get { return m_Materials ?? (m_Materials = new[] { new Material(sharedMaterial) }); }
            set { m_Materials = value; }
        }

        /// <summary>A unit cube scaled by the object's scale, around its position.</summary>
        public Bounds bounds => new Bounds(transform.position, Physics.Rotated(transform.rotation, transform.lossyScale * 0.5f) * 2f);
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class TrailRenderer : Renderer
    {
        public void Clear() { }
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 10f;

        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);

        /// <summary>An orthographic view looking down on the board.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            float aspect = (float)Screen.width / Screen.height;
            // The camera's rotation is ignored: the x and z of the offset map to the view and its
            // height gives the depth, where Unity projects through the camera's real orientation.
            Vector3 d = position - transform.position;
            return new Vector3(0.5f + d.x / (2f * orthographicSize * aspect), 0.5f + d.z / (2f * orthographicSize), d.y);
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        public float volume = 1f;
        public void Play() { }
        public void PlayOneShot(AudioClip clip) { }
    }

    public class AudioListener : Behaviour { }
}
