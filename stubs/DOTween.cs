// Stand-in for DOTween (DG.Tweening): the three Transform tweens that the game uses, moved in a
// straight line by UnityStandIn.Host's frame loop, with OnComplete.
using System;
using UnityEngine;
using UnityStandIn;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        private readonly Transform target;
        private readonly Vector3 from;
        private readonly Vector3 to;
        private readonly float duration;
        private readonly Action<Transform, Vector3> apply;
        private float elapsed;
        private TweenCallback onComplete;

        internal Tween(Transform target, Vector3 from, Vector3 to, float duration, Action<Transform, Vector3> apply)
        {
            this.target = target;
            this.from = from;
            this.to = to;
            this.duration = duration;
            this.apply = apply;
            Host.Tweens.Add(this);
        }

        public Tween OnComplete(TweenCallback action)
        {
            this.onComplete = action;
            return this;
        }

        /// <summary>
        /// Moves the tween on by one frame; false once it has ended or its target is destroyed.
        /// </summary>
        internal bool Step(float deltaTime)
        {
            if (this.target.gameObject.destroyed)
            {
                return false;
            }
            this.elapsed += deltaTime;
            float t = Math.Min(1f, this.elapsed / this.duration);
            this.apply(this.target, this.from + (this.to - this.from) * t);
            if (t < 1f)
            {
                return true;
            }
            this.onComplete?.Invoke();
            return false;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tween(target, target.position, endValue, duration, (t, v) => t.position = v);
        }

        public static Tween DOMoveY(this Transform target, float endValue, float duration)
        {
            Vector3 position = target.position;
            return new Tween(target, position, new Vector3(position.x, endValue, position.z), duration, (t, v) => t.position = new Vector3(t.position.x, v.y, t.position.z));
        }

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tween(target, target.localScale, endValue, duration, (t, v) => t.localScale = v);
        }
    }
}
