// Stand-in for DOTween, not the package: tweens of a transform on the engine stand-in's game time.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        OutBack,
        InBack
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public class Tweener
    {
        readonly Transform target;
        readonly Vector3 from, to;
        readonly float duration;
        readonly Action<Vector3> apply;
        readonly double start = Engine.time;
        int loops = 1;
        LoopType loopType;
        Action onComplete;
        internal bool done;

        internal Tweener(Transform target, Vector3 from, Vector3 to, float duration, Action<Vector3> apply)
        {
            this.target = target;
            this.from = from;
            this.to = to;
            this.duration = duration;
            this.apply = apply;
            Engine.tweens.Add(this);
        }

        // -1 loops for ever and never completes.
        public Tweener SetLoops(int loops, LoopType loopType)
        {
            this.loops = loops;
            this.loopType = loopType;
            return this;
        }

        // Every ease runs linear here.
        public Tweener SetEase(Ease ease) => this;

        public Tweener OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }

        // A tween whose object was destroyed stops.
        internal void Step()
        {
            done = !target;
            if (done) return;
            double t = duration > 0 ? (Engine.time - start) / duration : 1;
            if (loops >= 0 && t >= Math.Max(loops, 1))
            {
                // A Yoyo tween always ends here on the end value, whereas in DOTween a Yoyo with
                // an even loop count ends back at its start value.
                apply(to);
                done = true;
                if (onComplete != null) Engine.Guard(onComplete);
                return;
            }
            double phase = t % (loopType == LoopType.Yoyo ? 2 : 1);
            apply(from + (to - from) * (float)(phase > 1 ? 2 - phase : phase));
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, target.position, endValue, duration, v => target.position = v);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            new Tweener(target, target.localScale, new Vector3(endValue, endValue, endValue), duration, v => target.localScale = v);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, target.eulerAngles, endValue, duration, v => target.eulerAngles = v);
    }
}
