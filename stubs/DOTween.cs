// Stand-in for DOTween: the tweens the game's scripts start really move their values over scaled
// time, linearly, stepped by the Unity stand-in's frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        internal static readonly List<Tween> running = new List<Tween>();
        internal object target;
        internal float duration, elapsed;
        internal Action<float> apply;
        public TweenCallback onComplete;

        internal static Tween Start(object target, float duration, Action<float> apply)
        {
            var t = new Tween { target = target, duration = duration, apply = apply };
            running.Add(t);
            return t;
        }

        internal static void StepAll(float dt)
        {
            running.RemoveAll(t => t.target is UnityEngine.Object o && !o);
            foreach (var t in running.ToList())
            {
                t.elapsed += dt;
                Host.Guard(() => t.Step(t.duration <= 0 || t.elapsed >= t.duration));
            }
        }

        internal void Step(bool finish)
        {
            if (!running.Contains(this)) return;
            apply(finish ? 1 : elapsed / duration);
            if (finish) { running.Remove(this); onComplete?.Invoke(); }
        }

        internal static void ForTarget(object target, Action<Tween> act)
        {
            foreach (var t in running.Where(t => ReferenceEquals(t.target, target)).ToList()) act(t);
        }
    }

    public static class ShortcutExtensions
    {
        static Tween Move(Transform t, Func<Vector3> get, Action<Vector3> set, Vector3 to, float d)
        {
            var from = get();
            return Tween.Start(t, d, k => set(Vector3.Lerp(from, to, k)));
        }

        public static Tween DOMove(this Transform t, Vector3 to, float d) => Move(t, () => t.position, v => t.position = v, to, d);
        public static Tween DOMoveX(this Transform t, float x, float d) => Move(t, () => t.position, v => t.position = new Vector3(v.x, t.position.y, t.position.z), new Vector3(x, 0), d);
        public static Tween DOLocalMove(this Transform t, Vector3 to, float d) => Move(t, () => t.localPosition, v => t.localPosition = v, to, d);
        public static Tween DOLocalMoveX(this Transform t, float x, float d) => Move(t, () => t.localPosition, v => t.localPosition = new Vector3(v.x, t.localPosition.y, t.localPosition.z), new Vector3(x, 0), d);
        public static Tween DOLocalMoveY(this Transform t, float y, float d) => Move(t, () => t.localPosition, v => t.localPosition = new Vector3(t.localPosition.x, v.y, t.localPosition.z), new Vector3(0, y), d);
        public static Tween DOScale(this Transform t, Vector3 to, float d) => Move(t, () => t.localScale, v => t.localScale = v, to, d);
        public static Tween DOScale(this Transform t, float to, float d) => t.DOScale(new Vector3(to, to, to), d);
        public static Tween DOScaleY(this Transform t, float y, float d) => Move(t, () => t.localScale, v => t.localScale = new Vector3(t.localScale.x, v.y, t.localScale.z), new Vector3(0, y), d);
        /// <summary>
        /// The Euler angles are interpolated linearly here, so going from 350 to 10 degrees turns
        /// the long way through 180; DOTween's default rotate mode takes the shortest way.
        /// </summary>
        public static Tween DOLocalRotate(this Transform t, Vector3 euler, float d) => Move(t, () => t.localEulerAngles, v => t.localEulerAngles = v, euler, d);
        /// <summary>
        /// The quaternion is turned into Euler angles and tweened like DOLocalRotate in this stub,
        /// unlike DOTween, which interpolates the rotation itself.
        /// </summary>
        public static Tween DOLocalRotateQuaternion(this Transform t, Quaternion q, float d) => t.DOLocalRotate(q.eulerAngles, d);

        /// <summary>Kills the tweens running on the target without completing them.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            int n = 0;
            Tween.ForTarget(target, tw => { if (complete) tw.Step(true); else Tween.running.Remove(tw); n++; });
            return n;
        }
        /// <summary>Sends the tweens running on the target to their end, with their callbacks.</summary>
        public static int DOComplete(this Component target) => target.DOKill(true);
    }

    public static class DOTweenModuleUI
    {
        static Tween Fade(object target, float from, float to, float d, Action<float> set) =>
            Tween.Start(target, d, k => set(from + (to - from) * k));

        public static Tween DOFade(this Graphic g, float to, float d) =>
            Fade(g, g.color.a, to, d, a => { var c = g.color; c.a = a; g.color = c; });
        public static Tween DOFade(this CanvasGroup g, float to, float d) => Fade(g, g.alpha, to, d, a => g.alpha = a);
    }

    // The editor-configured tween component; with nothing configured, a restart has nothing to play.
    public class DOTweenAnimation : MonoBehaviour
    {
        public void DORestart() { }
    }
}
