// Stand-in for the DOTween asset (DG.Tweening): the static DOTween and DOVirtual entry points, the
// Transform shortcuts (move, rotate, punch scale, path) and the DOTweenPath component.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>Tweens a float from the getter's value (read when the tween starts) to endValue, through the setter.</summary>
        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            float start = 0f;
            return new Tweener(null, duration, () => start = getter(), p => setter(start + (endValue - start) * p));
        }

        /// <summary>Kills every live tween; with complete each first jumps to its end and runs OnComplete.</summary>
        public static void KillAll(bool complete = false)
        {
            TweenManager.KillAll(complete);
        }
    }

    public static class DOVirtual
    {
        /// <summary>Calls callback once after delay seconds, of scaled time unless ignoreTimeScale.</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = false)
        {
            var t = new Tweener(null, delay, null, null);
            t.isIndependentUpdate = ignoreTimeScale;
            t.onComplete = callback;
            return t;
        }

        /// <summary>Tweens a value from from to to over duration, passing it to onVirtualUpdate each frame.</summary>
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            return new Tweener(null, duration, null, p => onVirtualUpdate(from + (to - from) * p));
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = Vector3.zero;
            return new Tweener(target, duration, () => start = target.position,
                p => target.position = Vector3.LerpUnclamped(start, endValue, p));
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            float start = 0f;
            return new Tweener(target, duration, () => start = target.localPosition.y, p =>
            {
                Vector3 pos = target.localPosition;
                pos.y = start + (endValue - start) * p;
                target.localPosition = pos;
            });
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, endValue, duration, mode, false);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, endValue, duration, mode, true);
        }

        static Tweener Rotate(Transform target, Vector3 endValue, float duration, RotateMode mode, bool local)
        {
            Quaternion startRotation = Quaternion.identity;
            Vector3 startEuler = Vector3.zero;
            Quaternion endRotation = Quaternion.Euler(endValue);
            return new Tweener(target, duration, () =>
            {
                startRotation = local ? target.localRotation : target.rotation;
                startEuler = startRotation.eulerAngles;
            }, p =>
            {
                Quaternion q = mode == RotateMode.FastBeyond360
                    ? Quaternion.Euler(Vector3.LerpUnclamped(startEuler, endValue, p))
                    : Quaternion.SlerpUnclamped(startRotation, endRotation, p);
                if (local) target.localRotation = q; else target.rotation = q;
            });
        }

        /// <summary>Shakes the scale around its start by punch, vibrato times, dying out and ending at the start scale.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato)
        {
            Vector3 start = Vector3.one;
            return new Tweener(target, duration, () => start = target.localScale,
                p => target.localScale = start + punch * (Mathf.Sin(2f * Mathf.PI * vibrato * p) * (1f - p)));
        }

        /// <summary>
        /// Moves the target from where it is through the waypoints (world positions) at an even speed,
        /// along straight segments; with SetLookAt it faces the point further along the path.
        /// </summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType, PathMode pathMode, int resolution)
        {
            var points = new List<Vector3>();
            var lengths = new List<float>();
            Tweener tween = null;
            tween = new Tweener(target, duration, () =>
            {
                points.Clear();
                lengths.Clear();
                points.Add(target.position);
                points.AddRange(path);
                float total = 0f;
                lengths.Add(0f);
                for (int i = 1; i < points.Count; i++)
                {
                    total += Vector3.Distance(points[i - 1], points[i]);
                    lengths.Add(total);
                }
            }, p =>
            {
                Vector3 here = PointOnPath(points, lengths, p);
                target.position = here;
                if (tween.lookAhead < 0f) return;
                Vector3 ahead = PointOnPath(points, lengths, Mathf.Min(1f, p + tween.lookAhead));
                Vector3 dir = ahead - here;
                if (dir.sqrMagnitude < 1e-8f && points.Count > 1) dir = points[points.Count - 1] - points[points.Count - 2];
                if (dir.sqrMagnitude > 1e-8f) target.rotation = Quaternion.LookRotation(dir);
            });
            return tween;
        }

        static Vector3 PointOnPath(List<Vector3> points, List<float> lengths, float p)
        {
            float total = lengths[lengths.Count - 1];
            if (points.Count == 1 || total <= 0f) return points[points.Count - 1];
            float d = Mathf.Clamp01(p) * total;
            for (int i = 1; i < points.Count; i++)
            {
                if (d > lengths[i] && i < points.Count - 1) continue;
                float seg = lengths[i] - lengths[i - 1];
                float f = seg > 0f ? (d - lengths[i - 1]) / seg : 1f;
                return Vector3.LerpUnclamped(points[i - 1], points[i], f);
            }
            return points[points.Count - 1];
        }
    }

    /// <summary>A component holding a path (waypoints in world space and a duration) that DOPlay runs on its own transform.</summary>
    public class DOTweenPath : MonoBehaviour
    {
        public List<Vector3> wps = new List<Vector3>();
        public float duration = 1f;

        Tween tween;

        /// <summary>Starts moving this transform through wps over duration, unless it is moving already.</summary>
        public void DOPlay()
        {
            if (tween != null && tween.IsPlaying()) return;
            tween = transform.DOPath(wps.ToArray(), duration, PathType.CatmullRom, PathMode.Full3D, 10);
        }
    }
}
