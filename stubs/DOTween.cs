// Stand-in for the DOTween plugin (DG.Tweening), which no registry serves. Not the real plugin: tweens are run
// by the stand-in loop over their duration after their delay.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Unset, Linear, OutQuad }
    public enum PathType { Linear, CatmullRom }

    public class Tween
    {
        internal UnityEngine.Object m_Target;
        internal float m_Duration, m_Delay, m_Elapsed;
        internal bool m_SpeedBased, m_Begun;
        internal Ease m_Ease = Ease.OutQuad;
        internal Action m_Begin;
        internal Action<float> m_Apply;
        internal Func<float> m_Length;
        internal Vector3? m_LookAt;
        internal TweenCallback m_OnComplete;

        public void Kill() => DOTween.s_Tweens.Remove(this);

        /// <summary>Advances the tween; true once it has ended.</summary>
        internal bool Update(float dt)
        {
            if (!m_Target) return true;
            m_Elapsed += dt;
            if (m_Elapsed < m_Delay) return false;
            if (!m_Begun)
            {
                m_Begun = true;
                m_Begin?.Invoke();
                if (m_SpeedBased) m_Duration = m_Length() / m_Duration;
            }
            float p = m_Duration <= 0 ? 1 : Math.Min(1, (m_Elapsed - m_Delay) / m_Duration);
            m_Apply(m_Ease == Ease.Linear ? p : p * (2 - p));
            if (p < 1) return false;
            m_OnComplete?.Invoke();
            return true;
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        internal static readonly List<Tween> s_Tweens = new List<Tween>();

        internal static Tweener To(UnityEngine.Object target, float duration, Action begin, Action<float> apply)
        {
            var t = new Tweener { m_Target = target, m_Duration = duration, m_Begin = begin, m_Apply = apply };
            // A zero-duration tween finishes inside To here, so a delay or OnComplete chained
            // after the call never takes effect, whereas DOTween still applies them.
            if (duration <= 0 && t.Update(0)) return t;
            s_Tweens.Add(t);
            return t;
        }

        internal static void Update(float dt)
        {
            foreach (Tween t in s_Tweens.ToList())
                if (s_Tweens.Contains(t) && t.Update(dt)) s_Tweens.Remove(t);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            Vector3 from = default;
            return DOTween.To(target, duration, () => from = target.localScale, p => target.localScale = Vector3.Lerp(from, Vector3.one * endValue, p));
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            float from = 0;
            return DOTween.To(target, duration, () => from = target.color.a, p =>
            {
                Color c = target.color;
                c.a = from + (endValue - from) * p;
                target.color = c;
            });
        }

        /// <summary>Moves along straight lines through the points, starting from where the target is.</summary>
        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear)
        {
            // pathType is never read, so CatmullRom paths stay straight here, unlike DOTween's
            // curves.
            var points = new List<Vector3>();
            float[] lengths = null;
            Tweener tween = null;
            tween = DOTween.To(target, duration, () =>
            {
                points = path.Prepend(target.localPosition).ToList();
                lengths = points.Zip(points.Skip(1), Vector3.Distance).ToArray();
            }, p =>
            {
                float d = lengths.Sum() * p;
                int i = 0;
                while (i < lengths.Length - 1 && d > lengths[i]) d -= lengths[i++];
                Vector3 dir = points[i + 1] - points[i];
                target.localPosition = points[i] + dir * (lengths[i] > 0 ? Math.Min(1, d / lengths[i]) : 1);
                if (tween.m_LookAt is Vector3 forward && dir.sqrMagnitude > 0) target.localRotation = Quaternion.FromToRotation(forward, dir);
            });
            tween.m_Length = () => lengths.Sum();
            return tween;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_Ease = ease; return t; }
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween { t.m_SpeedBased = isSpeedBased; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.m_Delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_OnComplete = action; return t; }

        /// <summary>Turns the forward axis along the path as the target moves.</summary>
        public static Tweener SetLookAt(this Tweener t, float lookAhead, Vector3? forwardDirection = null, Vector3? up = null)
        {
            // lookAhead and up are ignored: the target faces its current segment, where DOTween
            // aims at a point lookAhead further along the path.
            t.m_LookAt = forwardDirection ?? Vector3.forward;
            return t;
        }
    }
}
