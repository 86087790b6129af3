using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using XnaGame.Renderables;

namespace GoAvatarGo.Tests
{
    /// <summary>
    /// The game as Program.Main makes it, run frame by frame at 60 frames a second, with a save
    /// folder of its own and nobody signed in. Buttons go in through the game's own ButtonPushed
    /// and ButtonReleased.
    /// </summary>
    public class TestGame : GoAvatarGoGame
    {
        public static readonly TimeSpan FrameTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
        public string SaveFolder;
        private TimeSpan _total;

        public TestGame()
        {
            SaveFolder = Path.Combine(Path.GetTempPath(), "goavatargo-test-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GOAVATARGO_SAVE_DIR", SaveFolder);
            Guide.IsTrialMode = false;
            RunOneFrame();
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                _total += FrameTime;
                Update(new GameTime(_total, FrameTime));
            }
        }

        public void Seconds(double seconds)
        {
            Frames((int)Math.Round(seconds * 60));
        }

        public void Push(Buttons b) { ButtonPushed(PlayerIndex.One, b); }

        public void Release(Buttons b) { ButtonReleased(PlayerIndex.One, b); }

        /// <summary>
        /// Pushes and releases a button, then runs one frame.
        /// </summary>
        public void Press(Buttons b)
        {
            Push(b);
            Release(b);
            Frames(1);
        }

        /// <summary>
        /// Title, sign-in and the scroll to the main menu.
        /// </summary>
        public void ToMenu()
        {
            Press(Buttons.Start);
            Press(Buttons.Start);
            Seconds(2.5);
        }

        /// <summary>
        /// Menu Play, then the 0.8 s hold before level 1 runs.
        /// </summary>
        public void PlayFirstLevel()
        {
            ToMenu();
            Press(Buttons.A);
            Seconds(1);
        }

        /// <summary>
        /// Holds a key down as the window's keyboard reports it (the list SDL's key events fill),
        /// so the engine's own input polling sees it; ReleaseKey lets it go.
        /// </summary>
        public void HoldKey(Keys key) { KeysDown.Add(key); }

        public void ReleaseKey(Keys key) { KeysDown.Remove(key); }

        private static List<Keys> KeysDown
        {
            get { return (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
        }

        public void LoseFocus() { OnDeactivated(this, EventArgs.Empty); }

        public void RegainFocus() { OnActivated(this, EventArgs.Empty); }

        /// <summary>
        /// A private field of the game, read as a test looks at it.
        /// </summary>
        public T Field<T>(string name)
        {
            return (T)typeof(GoAvatarGoGame).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);
        }

        /// <summary>
        /// The visible HUD texts.
        /// </summary>
        public string[] HudTexts
        {
            get { return RenderManager.HudList.Where(t => t.Visible).Select(t => t.Text).ToArray(); }
        }

        protected override void Dispose(bool disposing)
        {
            KeysDown.Clear();
            base.Dispose(disposing);
            // Signed out once this game no longer listens, so the next game starts at sign-in.
            Guide.SignOut(PlayerIndex.One);
            if (Directory.Exists(SaveFolder))
                Directory.Delete(SaveFolder, true);
        }
    }
}
