/*
 * Shows a menu panel that scales into view on a parent object and scales away again, and uses an
 * enabled flag to tell callers when it should take input. PopIn and PopOut first cancel any
 * pending actions, then run scale steps followed by a callback. The flag turns on only after the
 * grow-in steps, and turns off as soon as the shrink starts. InstantPopIn shows the panel at full
 * size and enables it at once.
 */
using System;
using XnaGame.Renderables;
using XnaGame.Actions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using XnaGame.Utillities;
using Microsoft.Xna.Framework.Input;
namespace GoAvatarGo
{
    public class Dialog : GameObject
    {
        public enum Selection {None,Play,HowToPlay,HighScores,GiveAway,Quit,Editor};
        public bool IsEnabled { get { return _enabled; } }
        protected bool _enabled = false;

        /// <summary>
        /// This flips the flag rather than setting it, so it relies on PopIn having just set
        /// _enabled to false before this callback runs.
        /// </summary>
        private void ToggleStatus() { _enabled = !_enabled; }
        protected Selection selectedState;
        /// <summary>
        /// make the dialog visible at full size at once
        /// </summary>
        public void InstantPopIn(GameObject ob)
        {
            ob.AddChild(this);
            // Clearing pending actions first stops a queued ToggleStatus or KillAction from an
            // earlier pop from firing after this call.
            KillAllActions(); _enabled = true;
            this.Scale = new Vector3(1, 1, 1);
        }
        public virtual void PopIn(GameObject ob)
        {
            ob.AddChild(this);
            // The start scale is 0.001 rather than 0, so the panel grows from a near-invisible
            // size.
            KillAllActions(); _enabled = false; Scale = new Vector3(.001f, .001f, 1);
            // The panel overshoots to 1.06 in 0.2 s and then settles back to 1 in 0.1 s.
            RunAction(ScaleTo.Create(new Vector3(1.06f, 1.06f, 1f), TimeSpan.FromSeconds(.2f)));
            RunAction(ScaleTo.Create(new Vector3(1, 1, 1), TimeSpan.FromSeconds(.1f)));
            RunAction(CallBackAction.Create(ToggleStatus));

        }
        public void PopOut()
        {
            // The flag is cleared at once, so input is ignored for the whole shrink.
            KillAllActions(); _enabled = false;
            RunAction(ScaleTo.Create(new Vector3(1.06f, 1.06f, 1f), TimeSpan.FromSeconds(.1f)));
            RunAction(ScaleTo.Create(new Vector3(.001f, .001f, 1f), TimeSpan.FromSeconds(.2f)));
            // Stays disabled after shrinking; the KillAction that follows removes the dialog.
            RunAction(CallBackAction.Create(delegate { _enabled = false; }));
            RunAction(KillAction.Create());
        }

        protected override BoundingBox GetBoundingBox()
        {
            return ChildrenBoundingBox;
        }

    }
}
