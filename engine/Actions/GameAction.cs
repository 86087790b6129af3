/*
 * Runs timed changes on a GameObject (position, scale, rotation, colour, a ballistic flight, a
 * wait) and instant ones (visibility, a callback, removal from the parent). Step calls Begin once,
 * on the first step, and then moves Elapsed forward by dt and passes Apply the finished fraction.
 * When an action ends, Step writes the unused part of dt back through the ref, so the next action
 * in the object's queue can use the rest of the same frame. MultiAction overrides Step to run
 * several actions side by side on the same target.
 */
using System;
using Microsoft.Xna.Framework;
using XnaGame.Renderables;

namespace XnaGame.Actions
{
    /// <summary>
    /// Something an object does over time. A timed action takes its start value from the object
    /// when it begins, not when it was queued; one of zero length ends at once.
    /// </summary>
    public abstract class GameAction
    {
        /// <summary>
        /// Total length; a zero Duration makes the first Step end the action.
        /// </summary>
        protected TimeSpan Duration;
        /// <summary>
        /// Grows across Step calls and is held at Duration once the action ends.
        /// </summary>
        protected TimeSpan Elapsed;
        /// <summary>
        /// Begin waits for the first Step instead of the constructor, so subclasses read their
        /// start values from the object as it is when the action reaches the front of the queue.
        /// </summary>
        private bool _started;

        protected GameAction(TimeSpan duration)
        {
            Duration = duration;
        }

        /// <summary>
        /// Runs the action for up to dt; true when it has ended, with dt set to the time left over.
        /// </summary>
        public virtual bool Step(GameObject target, ref TimeSpan dt)
        {
            if (!_started)
            {
                _started = true;
                Begin(target);
            }
            // Example: Duration 2 s, Elapsed 1.5 s, dt 1 s gives remaining 0.5 s; the action ends
            // and dt comes back as 0.5 s.
            TimeSpan remaining = Duration - Elapsed;
            if (dt >= remaining)
            {
                Elapsed = Duration;
                dt -= remaining;
                // Passing exactly 1 lands on the end value. For a zero Duration, remaining is
                // zero, so a non-negative dt always ends here and the division below never divides
                // by zero ticks.
                Apply(target, 1f);
                return true;
            }
            Elapsed += dt;
            dt = TimeSpan.Zero;
            // Example: Duration 2 s after 0.5 s gives t = 0.25.
            Apply(target, (float)(Elapsed.Ticks / (double)Duration.Ticks));
            return false;
        }

        protected virtual void Begin(GameObject target)
        {
        }

        /// <summary>
        /// Sets the object to the share t (0 to 1) of the way through the action.
        /// </summary>
        protected abstract void Apply(GameObject target, float t);
    }

    public class MoveTo : GameAction
    {
        /// <summary>
        /// _start is filled by Begin, not at creation, so a move queued behind others starts from
        /// wherever those leave the object.
        /// </summary>
        private Vector3 _start, _end;

        private MoveTo(Vector3 end, TimeSpan duration) : base(duration) { _end = end; }

        public static MoveTo Create(Vector3 destination, TimeSpan duration) { return new MoveTo(destination, duration); }

        protected override void Begin(GameObject target) { _start = target.Position; }

        protected override void Apply(GameObject target, float t) { target.Position = Vector3.Lerp(_start, _end, t); }
    }

    public class ScaleTo : GameAction
    {
        private Vector3 _start, _end;

        private ScaleTo(Vector3 end, TimeSpan duration) : base(duration) { _end = end; }

        public static ScaleTo Create(Vector3 scale, TimeSpan duration) { return new ScaleTo(scale, duration); }

        protected override void Begin(GameObject target) { _start = target.Scale; }

        protected override void Apply(GameObject target, float t) { target.Scale = Vector3.Lerp(_start, _end, t); }
    }

    public class RotateTo : GameAction
    {
        private Quaternion _start, _end;

        private RotateTo(Quaternion end, TimeSpan duration) : base(duration) { _end = end; }

        public static RotateTo Create(Quaternion rotation, TimeSpan duration) { return new RotateTo(rotation, duration); }

        protected override void Begin(GameObject target) { _start = target.Rotation; }

        protected override void Apply(GameObject target, float t) { target.Rotation = Quaternion.Slerp(_start, _end, t); }
    }

    /// <summary>
    /// Turns the object about Z by the given angle in radians.
    /// </summary>
    public class RotateBy : GameAction
    {
        private Quaternion _start;
        private float _angle;

        private RotateBy(float angle, TimeSpan duration) : base(duration) { _angle = angle; }

        public static RotateBy Create(float angle, TimeSpan duration) { return new RotateBy(angle, duration); }

        protected override void Begin(GameObject target) { _start = target.Rotation; }

        /// <summary>
        /// Turns by the share t of the angle on top of the rotation held at Begin, so at t = 0.5
        /// with an angle of pi the object has turned pi/2.
        /// </summary>
        protected override void Apply(GameObject target, float t) { target.Rotation = _start * Quaternion.CreateFromAxisAngle(Vector3.UnitZ, _angle * t); }
    }

    public class ColorTo : GameAction
    {
        private Color _start, _end;

        private ColorTo(Color end, TimeSpan duration) : base(duration) { _end = end; }

        public static ColorTo Create(Color color, TimeSpan duration) { return new ColorTo(color, duration); }

        protected override void Begin(GameObject target) { _start = target.Color; }

        protected override void Apply(GameObject target, float t) { target.Color = Color.Lerp(_start, _end, t); }
    }

    /// <summary>
    /// Flies the object from where it is with a starting velocity under a constant acceleration.
    /// </summary>
    public class BallisticsAction : GameAction
    {
        private Vector3 _start, _velocity, _acceleration;

        private BallisticsAction(Vector3 velocity, Vector3 acceleration, TimeSpan duration) : base(duration)
        {
            _velocity = velocity;
            _acceleration = acceleration;
        }

        public static BallisticsAction Create(Vector3 velocity, Vector3 acceleration, TimeSpan duration) { return new BallisticsAction(velocity, acceleration, duration); }

        protected override void Begin(GameObject target) { _start = target.Position; }

        protected override void Apply(GameObject target, float t)
        {
            // Converts the fraction back to seconds for the formula start + v·s + ½·a·s². Example:
            // velocity (100,0,0), acceleration (0,-200,0), Duration 1 s, t = 0.5 gives s = 0.5 and
            // an offset of (50,-25,0).
            float s = t * (float)Duration.TotalSeconds;
            target.Position = _start + _velocity * s + _acceleration * (0.5f * s * s);
        }
    }

    /// <summary>
    /// Waits, holding back the actions queued after it.
    /// </summary>
    public class IntervalAction : GameAction
    {
        private IntervalAction(TimeSpan duration) : base(duration) { }

        public static IntervalAction Create(TimeSpan duration) { return new IntervalAction(duration); }

        /// <summary>
        /// Changes nothing; it only takes up Duration at the front of the queue.
        /// </summary>
        protected override void Apply(GameObject target, float t) { }
    }

    public class CallBackAction : GameAction
    {
        private Action _method;

        /// <summary>
        /// A zero Duration makes the first Step end the action and call Apply(target, 1), so the
        /// callback runs once.
        /// </summary>
        private CallBackAction(Action method) : base(TimeSpan.Zero) { _method = method; }

        public static CallBackAction Create(Action method) { return new CallBackAction(method); }

        protected override void Apply(GameObject target, float t) { _method(); }
    }

    public class VisibleAction : GameAction
    {
        private bool _visible;

        private VisibleAction(bool visible) : base(TimeSpan.Zero) { _visible = visible; }

        public static VisibleAction Create(bool visible) { return new VisibleAction(visible); }

        protected override void Apply(GameObject target, float t) { target.Visible = _visible; }
    }

    /// <summary>
    /// Removes the object from its parent.
    /// </summary>
    public class KillAction : GameAction
    {
        private KillAction() : base(TimeSpan.Zero) { }

        public static KillAction Create() { return new KillAction(); }

        protected override void Apply(GameObject target, float t) { target.RemoveFromParent(); }
    }

    /// <summary>
    /// Runs its actions together and ends when all of them have.
    /// </summary>
    public class MultiAction : GameAction
    {
        /// <summary>
        /// Each array element is stepped while its flag in _done is false.
        /// </summary>
        private GameAction[] _actions;
        /// <summary>
        /// Once set, a flag keeps that action from being stepped again.
        /// </summary>
        private bool[] _done;

        /// <summary>
        /// The base Duration goes unused because Step is overridden.
        /// </summary>
        private MultiAction(GameAction[] actions) : base(TimeSpan.Zero)
        {
            _actions = actions;
            _done = new bool[actions.Length];
        }

        public static MultiAction Create(GameAction[] actions) { return new MultiAction(actions); }

        public override bool Step(GameObject target, ref TimeSpan dt)
        {
            bool all = true;
            // Ends as the smallest time left over among the actions stepped in this call.
            TimeSpan left = dt;
            for (int i = 0; i < _actions.Length; i++)
            {
                if (_done[i])
                    continue;
                // Each action gets its own copy of the whole dt, because they all run over the
                // same stretch of time.
                TimeSpan own = dt;
                _done[i] = _actions[i].Step(target, ref own);
                all &= _done[i];
                if (own < left)
                    left = own;
            }
            // When all have ended, the smallest leftover is passed on. Example: dt 1 s, and two
            // actions with 0.3 s and 0.6 s to go leave 0.7 s and 0.4 s, so 0.4 s goes to the next
            // queued action.
            dt = all ? left : TimeSpan.Zero;
            return all;
        }

        protected override void Apply(GameObject target, float t) { }
    }
}
