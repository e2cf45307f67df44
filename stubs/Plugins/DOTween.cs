// Stand-in for DOTween (DG.Tweening): a small working tween engine on the stand-in engine's loop,
// with the members the game calls: tweens and sequences, eases, delays, loops, update types,
// callbacks, playing backwards, kills, and the shortcuts on Unity components.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Tweens sit in one static list that DOTween.Step walks on each Update, LateUpdate and
    /// FixedUpdate of a driver object made on first use. Sequence.Add takes a tween out of that
    /// list, and from then on the sequence renders it at its start time.
    /// </summary>
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InBack, OutBack, InBounce, OutBounce, Flash }
    public enum LoopType { Restart, Yoyo }
    public enum UpdateType { Normal, Late, Fixed }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    public abstract class Tween
    {
        public TweenCallback onComplete, onStart, onUpdate, onKill, onRewind;
        internal object m_Target;
        internal float m_Duration, m_Delay, m_DelayElapsed, m_Position;
        internal int m_Loops = 1;
        internal LoopType m_LoopType;
        internal UpdateType m_UpdateType;
        internal bool m_Unscaled, m_Backwards, m_Started, m_Complete, m_Nested;
        internal bool m_AutoKill = true, m_Playing = true, m_Active = true;
        internal Ease m_Ease = Ease.OutQuad;
        private int m_Loop;

        internal float FullDuration => m_Loops < 0 ? float.PositiveInfinity : m_Duration * m_Loops;
        internal float NestedDuration => m_Loops < 0 ? m_Duration : FullDuration;
        public float fullPosition { get { return m_Position; } set { this.Goto(value, m_Playing); } }

        internal abstract void Startup();
        internal abstract void Apply(float loopTime, bool restarted);

        internal void Render(float position)
        {
            if (!m_Started)
            {
                m_Started = true;
                Startup();
                onStart?.Invoke();
            }
            m_Position = position;
            int loop = m_Duration <= 0 ? 0 : (int)(position / m_Duration);
            if (m_Loops > 0 && loop >= m_Loops) loop = m_Loops - 1;
            float t = m_Duration <= 0 ? 0 : position - loop * m_Duration;
            if (m_LoopType == LoopType.Yoyo && loop % 2 == 1) t = m_Duration - t;
            bool restarted = loop != m_Loop && m_LoopType == LoopType.Restart;
            m_Loop = loop;
            Apply(t, restarted);
        }

        /// <summary>A tween inside a sequence, placed at its own time.</summary>
        internal void RenderNested(float local, bool forward)
        {
            Render(local);
            onUpdate?.Invoke();
            bool atEnd = local >= NestedDuration;
            if (forward && atEnd && !m_Complete) { m_Complete = true; onComplete?.Invoke(); }
            else if (!atEnd) m_Complete = false;
        }

        internal void Update(float dt)
        {
            if (!m_Active || !m_Playing) return;
            if (!m_Backwards && m_DelayElapsed < m_Delay)
            {
                m_DelayElapsed += dt;
                if (m_DelayElapsed < m_Delay) return;
                dt = m_DelayElapsed - m_Delay;
            }
            float full = FullDuration;
            float position = m_Position + (m_Backwards ? -dt : dt);
            if (!m_Backwards && position >= full)
            {
                Render(full);
                onUpdate?.Invoke();
                m_Complete = true;
                m_Playing = false;
                onComplete?.Invoke();
                if (m_AutoKill) this.Kill();
            }
            else if (m_Backwards && position <= 0)
            {
                Render(0);
                onUpdate?.Invoke();
                m_Playing = false;
                onRewind?.Invoke();
            }
            else
            {
                Render(position);
                onUpdate?.Invoke();
            }
        }
    }

    public class Tweener : Tween
    {
        private readonly Func<Action<float>> m_Factory;
        private Action<float> m_Apply;

        internal Tweener(object target, float duration, Func<Action<float>> factory)
        {
            m_Target = target;
            m_Duration = duration;
            m_Factory = factory;
            DOTween.Add(this);
        }

        internal override void Startup() => m_Apply = m_Factory();

        internal override void Apply(float loopTime, bool restarted) =>
            m_Apply(m_Duration <= 0 ? 1f : Eases.Evaluate(m_Ease, loopTime / m_Duration));
    }

    public sealed class Sequence : Tween
    {
        private readonly List<(float Start, Tween Tween)> m_Items = new List<(float, Tween)>();
        private readonly List<(float Time, TweenCallback Callback)> m_Callbacks = new List<(float, TweenCallback)>();
        private float m_LastAppend;
        private float m_Last = -1;

        internal Sequence()
        {
            m_Ease = Ease.Linear;
            DOTween.Add(this);
        }

        internal override void Startup() { }

        internal override void Apply(float loopTime, bool restarted)
        {
            float time = m_Duration <= 0 ? 0 : Eases.Evaluate(m_Ease, loopTime / m_Duration) * m_Duration;
            if (restarted) m_Last = -1;
            bool forward = time >= m_Last;
            foreach ((float start, Tween tween) in m_Items)
            {
                float local = time - start;
                if (local < 0 && !tween.m_Started) continue;
                tween.RenderNested(Mathf.Clamp(local, 0, tween.NestedDuration), forward);
            }
            if (forward)
            {
                foreach ((float at, TweenCallback callback) in m_Callbacks.ToArray())
                {
                    if (at > m_Last && at <= time) callback?.Invoke();
                }
            }
            m_Last = time;
        }

        Sequence Add(float start, Tween tween)
        {
            tween.m_Nested = true;
            DOTween.s_Tweens.Remove(tween);
            m_Items.Add((start, tween));
            m_Duration = Math.Max(m_Duration, start + tween.NestedDuration);
            return this;
        }

        public Sequence Append(Tween tween)
        {
            m_LastAppend = m_Duration;
            return Add(m_Duration, tween);
        }

        /// <summary>
        /// Join starts at the start of the last Append only, since Insert, AppendInterval and
        /// AppendCallback leave that point alone here. In DOTween, Join lines up with the last
        /// tween, interval or callback added.
        /// </summary>
        public Sequence Join(Tween tween) => Add(m_LastAppend, tween);
        public Sequence Insert(float atPosition, Tween tween) => Add(atPosition, tween);

        public Sequence AppendInterval(float interval)
        {
            m_Duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            m_Callbacks.Add((m_Duration, callback));
            return this;
        }
    }

    internal static class Eases
    {
        internal static float Evaluate(Ease ease, float t)
        {
            const float c1 = 1.70158f, c3 = c1 + 1;
            switch (ease)
            {
                // Flash evaluates as linear here, unlike DOTween, where it flashes back and forth
                // across the range.
                case Ease.Linear:
                case Ease.Flash: return t;
                case Ease.InSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2);
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1) / 2;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - (-2 * t + 2) * (-2 * t + 2) / 2;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - (1 - t) * (1 - t) * (1 - t);
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - Mathf.Pow(-2 * t + 2, 3) / 2;
                case Ease.InBack: return c3 * t * t * t - c1 * t * t;
                case Ease.OutBack: return 1 + c3 * Mathf.Pow(t - 1, 3) + c1 * Mathf.Pow(t - 1, 2);
                case Ease.InBounce: return 1 - OutBounce(1 - t);
                case Ease.OutBounce: return OutBounce(t);
                default: return 1 - (1 - t) * (1 - t);
            }
        }

        static float OutBounce(float t)
        {
            const float n1 = 7.5625f, d1 = 2.75f;
            if (t < 1 / d1) return n1 * t * t;
            if (t < 2 / d1) return n1 * (t -= 1.5f / d1) * t + 0.75f;
            if (t < 2.5f / d1) return n1 * (t -= 2.25f / d1) * t + 0.9375f;
            return n1 * (t -= 2.625f / d1) * t + 0.984375f;
        }
    }

    /// <summary>Runs the tweens on the engine's Update, LateUpdate and FixedUpdate.</summary>
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        void Update() => DOTween.Step(UpdateType.Normal, Time.deltaTime, Time.unscaledDeltaTime);
        void LateUpdate() => DOTween.Step(UpdateType.Late, Time.deltaTime, Time.unscaledDeltaTime);
        void FixedUpdate() => DOTween.Step(UpdateType.Fixed, Time.fixedDeltaTime, Time.fixedDeltaTime);
    }

    public static class DOTween
    {
        internal static readonly List<Tween> s_Tweens = new List<Tween>();
        static DOTweenComponent s_Driver;

        public static void Init()
        {
            if (s_Driver != null) return;
            var go = new GameObject("[DOTween]");
            s_Driver = go.AddComponent<DOTweenComponent>();
            UnityEngine.Object.DontDestroyOnLoad(go);
        }

        internal static void Add(Tween tween)
        {
            Init();
            s_Tweens.Add(tween);
        }

        internal static void Step(UpdateType type, float deltaTime, float unscaledDeltaTime)
        {
            foreach (Tween tween in s_Tweens.ToArray())
            {
                if (!tween.m_Active || tween.m_UpdateType != type) continue;
                if (tween.m_Target is UnityEngine.Object target && target == null)
                {
                    tween.Kill();
                    continue;
                }
                try
                {
                    tween.Update(tween.m_Unscaled ? unscaledDeltaTime : deltaTime);
                }
                catch (Exception ex)
                {
                    tween.Kill();
                    Engine.LogException(ex);
                }
            }
        }

        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 endValue, float duration) =>
            new Tweener(null, duration, () =>
            {
                Quaternion start = getter(), end = Quaternion.Euler(endValue);
                return p => setter(Quaternion.SlerpUnclamped(start, end, p));
            });

        public static int KillAll(bool complete = false)
        {
            Tween[] all = s_Tweens.ToArray();
            foreach (Tween tween in all) tween.Kill(complete);
            return all.Length;
        }

        internal static int KillTarget(object target, bool complete)
        {
            Tween[] matching = s_Tweens.Where(t => ReferenceEquals(t.m_Target, target)).ToArray();
            foreach (Tween tween in matching) tween.Kill(complete);
            return matching.Length;
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true) =>
            DOTween.Sequence().AppendInterval(delay).OnComplete(callback).SetUpdate(UpdateType.Normal, ignoreTimeScale);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_Ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.m_Delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.m_Loops = loops == 0 ? 1 : loops; t.m_LoopType = loopType; return t; }
        public static T SetUpdate<T>(this T t, UpdateType updateType) where T : Tween { t.m_UpdateType = updateType; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.m_UpdateType = UpdateType.Normal; t.m_Unscaled = isIndependentUpdate; return t; }
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate) where T : Tween { t.m_UpdateType = updateType; t.m_Unscaled = isIndependentUpdate; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.m_Target = target; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { t.m_AutoKill = autoKillOnCompletion; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
        public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween { t.onRewind = action; return t; }
    }

    public static class TweenExtensions
    {
        public static T Pause<T>(this T t) where T : Tween { t.m_Playing = false; return t; }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t.m_Active && !t.m_Complete) t.m_Playing = true;
            return t;
        }

        public static void PlayForward(this Tween t)
        {
            if (!t.m_Active) return;
            t.m_Backwards = false;
            t.m_Playing = t.m_Position < t.FullDuration || !t.m_Started;
        }

        public static void PlayBackwards(this Tween t)
        {
            if (!t.m_Active) return;
            t.m_Backwards = true;
            t.m_Complete = false;
            t.m_Playing = t.m_Position > 0;
        }

        public static void Goto(this Tween t, float to, bool andPlay = false)
        {
            if (!t.m_Active) return;
            float full = t.FullDuration;
            t.m_DelayElapsed = t.m_Delay;
            t.Render(Mathf.Clamp(to, 0, full));
            t.onUpdate?.Invoke();
            t.m_Complete = to >= full;
            t.m_Playing = andPlay && !t.m_Complete;
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (!t.m_Active) return;
            if (complete && !float.IsInfinity(t.FullDuration))
            {
                t.Render(t.FullDuration);
                t.onComplete?.Invoke();
            }
            t.m_Active = false;
            t.m_Playing = false;
            DOTween.s_Tweens.Remove(t);
            t.onKill?.Invoke();
        }

        public static bool IsActive(this Tween t) => t != null && t.m_Active;
        public static bool IsPlaying(this Tween t) => t.m_Active && t.m_Playing;
        public static bool IsBackwards(this Tween t) => t.m_Backwards;
        public static bool IsComplete(this Tween t) => t.m_Complete;
        public static float Duration(this Tween t, bool includeLoops = true) => includeLoops ? t.FullDuration : t.m_Duration;
    }

    public static class ShortcutExtensions
    {
        static Tweener Vector(object target, float duration, Func<Vector3> getter, Action<Vector3> setter, Func<Vector3, Vector3> end) =>
            new Tweener(target, duration, () =>
            {
                Vector3 start = getter(), finish = end(start);
                return p => setter(Vector3.LerpUnclamped(start, finish, p));
            });

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) =>
            Vector(t, duration, () => t.position, v => t.position = v, s => endValue);
        /// <summary>
        /// Here the y and z read at start are written back every frame, so other changes to them
        /// are undone while the tween runs. DOTween writes only the tweened axis, and this holds
        /// for every single-axis move below.
        /// </summary>
        public static Tweener DOMoveX(this Transform t, float endValue, float duration) =>
            Vector(t, duration, () => t.position, v => t.position = v, s => new Vector3(endValue, s.y, s.z));
        public static Tweener DOMoveY(this Transform t, float endValue, float duration) =>
            Vector(t, duration, () => t.position, v => t.position = v, s => new Vector3(s.x, endValue, s.z));
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration) =>
            Vector(t, duration, () => t.localPosition, v => t.localPosition = v, s => endValue);
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration) =>
            Vector(t, duration, () => t.localPosition, v => t.localPosition = v, s => new Vector3(endValue, s.y, s.z));
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration) =>
            Vector(t, duration, () => t.localPosition, v => t.localPosition = v, s => new Vector3(s.x, endValue, s.z));
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            Vector(t, duration, () => t.localScale, v => t.localScale = v, s => endValue);
        public static Tweener DOScale(this Transform t, float endValue, float duration) => t.DOScale(Vector3.one * endValue, duration);
        public static Tweener DOMove(this Rigidbody rb, Vector3 endValue, float duration) =>
            Vector(rb, duration, () => rb.position, rb.MovePosition, s => endValue);

        static Tweener Rotate(object target, float duration, Func<Quaternion> getter, Action<Quaternion> setter, Vector3 endValue, RotateMode mode) =>
            new Tweener(target, duration, () =>
            {
                Quaternion start = getter(), end = Quaternion.Euler(endValue);
                if (mode == RotateMode.WorldAxisAdd || mode == RotateMode.LocalAxisAdd)
                {
                    return p => setter(mode == RotateMode.WorldAxisAdd ? Quaternion.Euler(endValue * p) * start : start * Quaternion.Euler(endValue * p));
                }
                // FastBeyond360 takes the shortest path here like Fast, unlike DOTween, which
                // turns through every full circle in the end value.
                return p => setter(p >= 1f ? end : Quaternion.SlerpUnclamped(start, end, p));
            });

        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotate(t, duration, () => t.localRotation, q => t.localRotation = q, endValue, mode);
        public static Tweener DORotate(this Rigidbody rb, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotate(rb, duration, () => rb.rotation, rb.MoveRotation, endValue, mode);

        static Tweener Jump(Transform t, float duration, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float jumpPower, int numJumps) =>
            new Tweener(t, duration, () =>
            {
                Vector3 start = getter();
                int jumps = Math.Max(1, numJumps);
                return p =>
                {
                    float f = p * jumps - (float)Math.Floor(p * jumps);
                    if (p >= 1f) f = 0;
                    setter(Vector3.LerpUnclamped(start, endValue, p) + Vector3.up * (jumpPower * 4f * f * (1f - f)));
                };
            });

        public static Tweener DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration) =>
            Jump(t, duration, () => t.position, v => t.position = v, endValue, jumpPower, numJumps);
        public static Tweener DOLocalJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration) =>
            Jump(t, duration, () => t.localPosition, v => t.localPosition = v, endValue, jumpPower, numJumps);

        static Tweener Fade(object target, float duration, Func<float> getter, Action<float> setter, float endValue) =>
            new Tweener(target, duration, () =>
            {
                float start = getter();
                return p => setter(Mathf.LerpUnclamped(start, endValue, p));
            });

        public static Tweener DOFade(this Image image, float endValue, float duration) =>
            Fade(image, duration, () => image.color.a, a => image.color = new Color(image.color.r, image.color.g, image.color.b, a), endValue);
        public static Tweener DOFade(this SpriteRenderer renderer, float endValue, float duration) =>
            Fade(renderer, duration, () => renderer.color.a, a => renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, a), endValue);
        public static Tweener DOFade(this CanvasGroup group, float endValue, float duration) =>
            Fade(group, duration, () => group.alpha, a => group.alpha = a, endValue);

        public static Tweener DOColor(this Material material, Color endValue, string property, float duration) =>
            new Tweener(material, duration, () =>
            {
                Color start = material.GetColor(property);
                return p => material.SetColor(property, Color.LerpUnclamped(start, endValue, p));
            });

        /// <summary>Random offsets that die out over the duration, then back to the start.</summary>
        public static Tweener DOShakePosition(this Camera camera, float duration, float strength = 3f) =>
            new Tweener(camera.transform, duration, () =>
            {
                Transform t = camera.transform;
                Vector3 start = t.localPosition;
                // A fresh random offset is drawn on every rendered frame, not DOTween's set number
                // of vibrato shakes, and the ease is forced to linear.
                return p => t.localPosition = p >= 1f ? start : start + UnityEngine.Random.insideUnitSphere * strength * (1f - p);
            }).SetEase(Ease.Linear);

        public static int DOKill(this Component target, bool complete = false) => DOTween.KillTarget(target, complete);
        public static int DOKill(this Material target, bool complete = false) => DOTween.KillTarget(target, complete);
    }
}
