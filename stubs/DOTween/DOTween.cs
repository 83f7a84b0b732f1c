// Stands in for DOTween (DG.Tweening): tweens, sequences, eases and the settings the game calls.
// One hidden driver advances every running tween in Update by the scaled Time.deltaTime.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, OutQuad, InOutQuad, OutBack, InBack, OutSine, InOutCirc }

    public enum RotateMode { Fast, FastBeyond360 }

    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal float duration, last = -1f;
        internal double elapsed;
        internal int loops = 1, doneLoops;
        internal Ease ease;
        internal bool killed, complete, nested, autoKill = true;

        // Applies position p (0..duration) of the current pass.
        internal abstract void Goto(float p);

        internal void Step(float p)
        {
            if (p == last)
                return;
            last = p;
            Goto(p);
        }

        // Back to the start of a pass, for the next loop.
        internal virtual void Rewind()
        {
            last = -1f;
        }

        // One update of a tween that runs by itself (not inside a sequence).
        internal void Advance(float dt)
        {
            if (complete)
                return;
            elapsed += dt;
            while (!killed)
            {
                if (elapsed + 1e-4 < duration)
                {
                    Step((float)elapsed);
                    return;
                }
                Step(duration);
                if (killed)
                    return;
                doneLoops++;
                if (duration <= 0f || (loops >= 0 && doneLoops >= loops))
                {
                    complete = true;
                    killed |= autoKill;
                    return;
                }
                elapsed -= duration;
                Rewind();
            }
        }

        public void Kill()
        {
            killed = true;
        }

        // Jumps to the end of the last pass; a sequence's callbacks on the way fire only withCallbacks.
        public void Complete(bool withCallbacks)
        {
            if (killed || complete || loops < 0)
                return;
            Sequence.quiet = !withCallbacks;
            Step(duration);
            Sequence.quiet = false;
            complete = true;
            killed |= autoKill;
        }

        // Waits while the tween is alive and not complete.
        public CustomYieldInstruction WaitForCompletion()
        {
            return new WaitForTween(this);
        }

        sealed class WaitForTween : CustomYieldInstruction
        {
            readonly Tween t;
            public WaitForTween(Tween t) { this.t = t; }
            public override bool keepWaiting => !t.killed && !t.complete;
        }

        internal static float Evaluate(Ease e, float t)
        {
            const float s = 1.70158f;
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.OutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
                case Ease.InBack: return t * t * ((s + 1f) * t - s);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                default:
                    return t < 0.5f ? (1f - (float)Math.Sqrt(1f - 4f * t * t)) / 2f
                        : ((float)Math.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f) / 2f;
            }
        }
    }

    // A tween of one value of a target: start read on its first update, eased from there.
    public sealed class Tweener : Tween
    {
        readonly UnityEngine.Object target;
        readonly Action start;
        readonly Action<float, float> apply;
        float prev;
        bool started;

        // apply gets the eased fraction now and at the previous update (blendable tweens add the difference).
        internal Tweener(UnityEngine.Object target, float duration, Action start, Action<float, float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.start = start;
            this.apply = apply;
            ease = Ease.OutQuad;
            DOTween.Add(this);
        }

        internal override void Goto(float p)
        {
            if (target == null)
            {
                // The target was destroyed: the tween dies with it.
                killed = true;
                return;
            }
            if (!started)
            {
                started = true;
                start?.Invoke();
            }
            float f = duration > 0f ? Evaluate(ease, p / duration) : 1f;
            apply(f, prev);
            prev = f;
        }

        internal override void Rewind()
        {
            base.Rewind();
            prev = 0f;
        }
    }

    // Children run one after another on the sequence's own timeline; callbacks fire once per pass.
    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();
        internal static bool quiet;

        internal Sequence()
        {
            ease = Ease.Linear;
            DOTween.Add(this);
        }

        public Sequence Append(Tween t)
        {
            t.nested = true;
            items.Add(new KeyValuePair<float, Tween>(duration, t));
            duration += t.duration;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            items.Add(new KeyValuePair<float, Tween>(duration, new Callback(callback)));
            return this;
        }

        internal override void Goto(float p)
        {
            if (ease != Ease.Linear && duration > 0f)
                p = Mathf.Clamp(duration * Evaluate(ease, p / duration), 0f, duration);
            foreach (var item in items)
            {
                if (killed)
                    return;
                if (p >= item.Key && !item.Value.killed)
                    item.Value.Step(Math.Min(p - item.Key, item.Value.duration));
            }
        }

        internal override void Rewind()
        {
            base.Rewind();
            foreach (var item in items)
                item.Value.Rewind();
        }

        sealed class Callback : Tween
        {
            readonly TweenCallback callback;
            public Callback(TweenCallback callback) { this.callback = callback; }
            internal override void Goto(float p) { if (!quiet) callback(); }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> active = new List<Tween>();
        static Driver driver;

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        internal static void Add(Tween t)
        {
            if (driver == null)
            {
                // First tween, or the engine was reset and took the driver with it: tweens of the old world go.
                active.Clear();
                var go = new GameObject("[DOTween]");
                go.hideFlags = HideFlags.HideInHierarchy;
                UnityEngine.Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<Driver>();
            }
            active.Add(t);
        }

        // Tweens start on the driver's next Update; ones appended to a sequence leave the list.
        sealed class Driver : MonoBehaviour
        {
            void Update()
            {
                float dt = Time.deltaTime;
                foreach (Tween t in active.ToArray())
                    if (!t.killed && !t.nested)
                        t.Advance(dt);
                active.RemoveAll(t => t.killed || t.nested);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        // -1 repeats forever; each pass restarts from the beginning.
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        // Tweens play on their own as soon as they are made.
        public static T Play<T>(this T t) where T : Tween
        {
            return t;
        }
    }
}
