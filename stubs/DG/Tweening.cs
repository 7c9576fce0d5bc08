// Small working replacement of the DOTween library (DG.Tweening): only the members the game calls.
// Tweens advance with the engine's frames: a hidden DontDestroyOnLoad object's Update moves every
// live tween on by Time.deltaTime, or Time.unscaledDeltaTime for SetUpdate(true).
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        /// <summary>DOTween's default ease when none is set.</summary>
        OutQuad
    }

    public enum AxisConstraint
    {
        None = 0
    }

    /// <summary>
    /// A running animation of some value. Tweens play as soon as they are made and are killed when
    /// they complete (unless SetAutoKill(false)).
    /// </summary>
    public abstract class Tween
    {
        internal bool m_isIndependentUpdate;
        internal bool m_autoKill = true;
        internal Ease m_ease = Ease.OutQuad;
        internal TweenCallback m_onComplete;
        internal float m_duration;
        internal float m_elapsed;
        internal bool m_isPlaying = true;
        internal bool m_started;
        internal bool m_complete;
        internal bool m_killed;

        /// <summary>Reads the start values (at the first update, as DOTween does).</summary>
        protected abstract void Startup();

        /// <summary>Applies the eased position 0..1 between the start and end values.</summary>
        protected abstract void Apply(float easedPosition);

        /// <summary>The object the tween changes; a destroyed one ends the tween.</summary>
        internal virtual Object Target
        {
            get { return null; }
        }

        internal void Advance(float deltaTime)
        {
            if (m_killed || m_complete || !m_isPlaying)
            {
                return;
            }
            if (!m_started)
            {
                m_started = true;
                Startup();
            }

            m_elapsed += deltaTime;
            if (m_elapsed >= m_duration)
            {
                Finish();
            }
            else
            {
                Apply(Evaluate(m_ease, m_elapsed / m_duration));
            }
        }

        /// <summary>
        /// Jumps to the end value, calls OnComplete once and, with auto-kill, kills the tween.
        /// </summary>
        internal void Finish()
        {
            if (m_killed || m_complete)
            {
                return;
            }
            if (!m_started)
            {
                m_started = true;
                Startup();
            }

            m_elapsed = m_duration;
            m_complete = true;
            m_isPlaying = false;
            Apply(1f);

            if (m_autoKill)
            {
                m_killed = true;
            }
            if (m_onComplete != null)
            {
                m_onComplete();
            }
        }

        private static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.OutQuad:
                    return -t * (t - 2f);
                default:
                    return t;
            }
        }
    }

    public abstract class Tweener : Tween
    {
    }

    internal sealed class IntTweener : Tweener
    {
        private readonly DOGetter<int> m_getter;
        private readonly DOSetter<int> m_setter;
        private readonly int m_endValue;
        private int m_startValue;

        public IntTweener(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            m_getter = getter;
            m_setter = setter;
            m_endValue = endValue;
            m_duration = duration;
        }

        protected override void Startup()
        {
            m_startValue = m_getter();
        }

        protected override void Apply(float easedPosition)
        {
            m_setter((int)System.Math.Round(m_startValue + (m_endValue - m_startValue) * (double)easedPosition));
        }
    }

    internal sealed class LookAtTweener : Tweener
    {
        private readonly Transform m_target;
        private readonly Vector3 m_towards;
        private readonly Vector3 m_up;
        private Quaternion m_startRotation;
        private Quaternion m_endRotation;

        public LookAtTweener(Transform target, Vector3 towards, float duration, Vector3 up)
        {
            m_target = target;
            m_towards = towards;
            m_up = up;
            m_duration = duration;
        }

        internal override Object Target
        {
            get { return m_target; }
        }

        protected override void Startup()
        {
            m_startRotation = m_target.rotation;
            Vector3 direction = m_towards - m_target.position;
            m_endRotation = direction == Vector3.zero ? m_startRotation : Quaternion.LookRotation(direction, m_up);
        }

        protected override void Apply(float easedPosition)
        {
            m_target.rotation = Quaternion.Slerp(m_startRotation, m_endRotation, easedPosition);
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> s_tweens = new List<Tween>();
        private static DOTweenComponent s_component;

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Add(new IntTweener(getter, setter, endValue, duration));
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            EnsureComponent();
            s_tweens.Add(tween);
            return tween;
        }

        /// <summary>
        /// Recreates the updater if it is missing or was destroyed (tweens of a destroyed updater
        /// are dropped with it).
        /// </summary>
        private static void EnsureComponent()
        {
            if (s_component != null)
            {
                return;
            }
            s_tweens.Clear();
            GameObject go = new GameObject("[DOTween]");
            Object.DontDestroyOnLoad(go);
            s_component = go.AddComponent<DOTweenComponent>();
        }

        internal static void Update(DOTweenComponent component)
        {
            if (component != s_component)
            {
                return;
            }

            float deltaTime = Time.deltaTime;
            float unscaledDeltaTime = Time.unscaledDeltaTime;

            // A copy, since OnComplete callbacks may start new tweens; those start next frame.
            Tween[] tweens = s_tweens.ToArray();
            for (int i = 0; i < tweens.Length; i++)
            {
                Tween tween = tweens[i];
                if (!tween.m_killed && tween.Target is not null && tween.Target == null)
                {
                    tween.m_killed = true;
                }
                tween.Advance(tween.m_isIndependentUpdate ? unscaledDeltaTime : deltaTime);
            }
            // Completed tweens cannot move again (nothing rewinds them), so they leave the list too.
            s_tweens.RemoveAll(t => t.m_killed || t.m_complete);
        }

        internal static void OnComponentDestroyed(DOTweenComponent component)
        {
            if (component == s_component)
            {
                s_tweens.Clear();
                s_component = null;
            }
        }
    }

    /// <summary>
    /// The hidden updater of all tweens.
    /// </summary>
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update(this);
        }

        private void OnDestroy()
        {
            DOTween.OnComponentDestroyed(this);
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// isIndependentUpdate true: the tween runs on unscaled time (so also while timeScale is 0).
        /// </summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.m_isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            t.m_autoKill = autoKillOnCompletion;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.m_ease = ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_onComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (!t.m_killed && !t.m_complete)
            {
                t.m_isPlaying = true;
            }
            return t;
        }

        /// <summary>
        /// Jumps to the end value and calls OnComplete. Does nothing on a killed or completed tween.
        /// </summary>
        public static void Complete(this Tween t)
        {
            t.Finish();
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// Turns the transform from its rotation to face towards over the duration.
        /// </summary>
        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None, Vector3? up = null)
        {
            return DOTween.Add(new LookAtTweener(target, towards, duration, up.HasValue ? up.Value : Vector3.up));
        }
    }
}
