// Stand-in for the DOTween plug-in (DG.Tweening): the tweens and sequences the game calls, advanced each frame
// by the engine stand-in's loop. Own code written from the game's calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        public TweenCallback onComplete;
        internal float _duration, _elapsed;
        internal bool _complete, _killed;

        public bool IsComplete() => _complete;
        /// <summary>
        /// Kill takes no argument here, so it cannot complete the tween first as DOTween's
        /// Kill(true) does.
        /// </summary>
        public void Kill() => _killed = true;
        public CustomYieldInstruction WaitForCompletion() => new TweenWaiter(this);

        /// <summary>Moves the tween to `time` seconds from its start; completes it at the end.</summary>
        internal void Goto(float time)
        {
            if (_complete || _killed) return;
            _elapsed = Math.Min(time, _duration);
            if (!Apply(_duration <= 0 ? 1f : _elapsed / _duration)) { _killed = true; return; }
            if (_elapsed >= _duration)
            {
                _complete = true;
                onComplete?.Invoke();
            }
        }

        /// <summary>Sets the target at progress t (0..1); false when the target is gone.</summary>
        internal abstract bool Apply(float t);
    }

    public class Tweener : Tween
    {
        private readonly UnityEngine.Object _target;
        private readonly Action _startup;
        private readonly Action<float> _apply;
        private bool _started;

        internal Tweener(UnityEngine.Object target, float duration, Action startup, Action<float> apply)
        {
            _target = target;
            _duration = duration;
            _startup = startup;
            _apply = apply;
            DOTween.Add(this);
        }

        internal override bool Apply(float t)
        {
            if (_target == null) return false;
            if (!_started) { _started = true; _startup(); }
            _apply(t);
            return true;
        }
    }

    public class Sequence : Tween
    {
        private readonly List<(float start, Tween tween)> _items = new List<(float, Tween)>();
        private float _lastStart;

        public Sequence Append(Tween t)
        {
            _lastStart = _duration;
            return Insert(_duration, t);
        }

        public Sequence Join(Tween t) => Insert(_lastStart, t);

        private Sequence Insert(float start, Tween t)
        {
            DOTween.Remove(t);
            _items.Add((start, t));
            _duration = Math.Max(_duration, start + t._duration);
            return this;
        }

        internal override bool Apply(float t)
        {
            foreach (var (start, tween) in _items)
                if (_elapsed >= start) tween.Goto(_elapsed - start);
            return true;
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();

        static DOTween()
        {
            Engine.OnFrame += Update;
            Engine.OnReset += _tweens.Clear;
        }

        public static Sequence Sequence()
        {
            var s = new Sequence();
            Add(s);
            return s;
        }

        internal static void Add(Tween t) => _tweens.Add(t);
        internal static void Remove(Tween t) => _tweens.Remove(t);

        private static void Update()
        {
            foreach (var t in _tweens.ToArray()) t.Goto(t._elapsed + Time.deltaTime);
            _tweens.RemoveAll(t => t._complete || t._killed);
        }
    }

    public class TweenWaiter : CustomYieldInstruction
    {
        private readonly Tween _tween;
        internal TweenWaiter(Tween tween) { _tween = tween; }
        public override bool keepWaiting => !_tween.IsComplete() && !_tween._killed;
    }

    public static class ShortcutExtensions
    {
        private static float OutQuad(float t) => 1f - (1f - t) * (1f - t);

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            float from = 0;
            return new Tweener(target, duration, () => from = target.color.a, t =>
            {
                var c = target.color;
                c.a = Mathf.Lerp(from, endValue, OutQuad(t));
                target.color = c;
            });
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            var from = Vector3.zero;
            return new Tweener(target, duration, () => from = target.position, t => target.position = Vector3.Lerp(from, endValue, OutQuad(t)));
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            var from = Quaternion.identity;
            var to = Quaternion.Euler(endValue);
            return new Tweener(target, duration, () => from = target.rotation, t => target.rotation = Quaternion.Lerp(from, to, OutQuad(t)));
        }

        /// <summary>Swings the local rotation by punch and back, `vibrato` times, fading out; ends where it began.</summary>
        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            var from = Vector3.zero;
            // elasticity goes unused: the swing only decays linearly to zero, unlike DOTween,
            // where elasticity shapes how far the swing goes back past the start.
            return new Tweener(target, duration, () => from = target.localEulerAngles,
                t => target.localEulerAngles = from + punch * (Mathf.Sin(t * vibrato * Mathf.PI) * (1f - t)));
        }
    }
}
