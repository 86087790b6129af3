/*
 * Game base class. It creates the render, input and storage managers, keeps them in static fields
 * and loads content into dictionaries. Each Update compares every player's pad with the previous
 * frame and calls ButtonPushed or ButtonReleased for changed buttons. It then delivers any storage
 * selection, ticks the scenes and updates audio. Draw clears the screen, draws through
 * RenderManager and calls OnFirstRender once. Focus changes go to GameWasPaused and
 * GameWasUnPaused, and sign-in events go to overridable methods.
 */
using System;
using System.Collections.Generic;
using CustomAnimations;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XnaGame.Engine;
using XnaGame.Renderables;

namespace XnaGame
{
    /// <summary>
    /// Base game: sets up the device, content and managers, turns pad input into button pushes
    /// and releases, and ticks and draws the scenes.
    /// </summary>
    public class XnaGame : Game
    {
        public enum PlayState
        {
            PressStart,
            BasicMenu,
            HighScore,
            Playing,
            Paused,
            AskForGiveAway,
            AskForUpsell,
            EditorLevelSelect,
            Instructions
        }

        /// <summary>
        /// Set by the constructor, so it points to the most recently constructed game.
        /// </summary>
        public static XnaGame GameContext;
        /// <summary>
        /// Read by StorageManager.FilePath, so it needs a value before the save path is used.
        /// </summary>
        public static string DataFileName;
        public static RenderManager RenderManager;
        public static InputManager InputManager;
        public static StorageManager StorageManager;
        public static Random Random = new Random();
        /// <summary>
        /// Update skips the audio engine while this field is null.
        /// </summary>
        public static AudioEngine GameAudioEngine;
        public static WaveBank GameWaveBank;
        public static SoundBank GameSoundBank;

        public Dictionary<string, Texture2D> Textures = new Dictionary<string, Texture2D>();
        public Dictionary<string, GameObject> GameObjects = new Dictionary<string, GameObject>();
        public Dictionary<string, CustomAvatarAnimationData> CustomAvatarAnimations = new Dictionary<string, CustomAvatarAnimationData>();
        public Dictionary<AvatarAnimationPreset, AvatarAnimation> BuiltInAvatarAnimations = new Dictionary<AvatarAnimationPreset, AvatarAnimation>();

        public PlayState GameState;
        public bool GamePaused;
        protected GraphicsDeviceManager Graphics;

        /// <summary>
        /// Indexed by PlayerIndex. The defaults hold no pressed buttons, so a button held on the
        /// first frame counts as a push.
        /// </summary>
        private GamePadState[] _lastPads = new GamePadState[4];
        private bool _rendered;

        public XnaGame()
        {
            Graphics = new GraphicsDeviceManager(this);
            // The 1920x1080 frame is fitted into this 1280x720 back buffer at a scale of 2/3.
            Graphics.PreferredBackBufferWidth = 1280;
            Graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";
            GameContext = this;
            RenderManager = new RenderManager();
            InputManager = new InputManager();
            StorageManager = new StorageManager();
            // These static events are unhooked in Dispose.
            SignedInGamer.SignedIn += OnSignedIn;
            SignedInGamer.SignedOut += OnSignedOut;
        }

        private void OnSignedIn(object sender, SignedInEventArgs args) { PlayerSignedIn(sender, args); }

        private void OnSignedOut(object sender, SignedOutEventArgs args) { PlayerSignedOut(sender, args); }

        /// <summary>
        /// The console's answer to whether the game is unpaid.
        /// </summary>
        public bool IsTrialMode
        {
            get { return Guide.IsTrialMode; }
        }

        public void ShowPurchaseScreen(PlayerIndex player)
        {
            Guide.ShowMarketplace(player);
        }

        protected override void LoadContent()
        {
            RenderManager.LoadContent(GraphicsDevice);
            base.LoadContent();
        }

        /// <summary>
        /// Loads a texture from Content, keyed by the path exactly as written.
        /// </summary>
        public Texture2D LoadTexture(string path)
        {
            // Loading the same path again replaces the dictionary entry.
            Textures[path] = Content.Load<Texture2D>(path);
            return Textures[path];
        }

        public void LoadCustomAvatarAnimation(string path)
        {
            CustomAvatarAnimations[path] = Content.Load<CustomAvatarAnimationData>(path);
        }

        public void LoadBuiltInAvatarAnimation(AvatarAnimationPreset preset)
        {
            BuiltInAvatarAnimations[preset] = new AvatarAnimation(preset);
        }

        protected override void Update(GameTime gameTime)
        {
            for (PlayerIndex player = PlayerIndex.One; player <= PlayerIndex.Four; player++)
            {
                GamePadState pad = InputManager.GetGamePadState(player);
                GamePadState last = _lastPads[(int)player];
                _lastPads[(int)player] = pad;
                // A push is sent only on the frame a button goes down, and a release only on the
                // frame it comes up; a button held down sends nothing.
                foreach (Buttons b in Enum.GetValues(typeof(Buttons)))
                {
                    if (pad.IsButtonDown(b) && !last.IsButtonDown(b))
                        ButtonPushed(player, b);
                    else if (pad.IsButtonUp(b) && last.IsButtonDown(b))
                        ButtonReleased(player, b);
                }
            }
            // The storage notification comes before the scene tick, so a handler's changes to the
            // scenes take effect in this frame's tick.
            StorageManager.Update(gameTime.ElapsedGameTime, this);
            RenderManager.Tick(gameTime.ElapsedGameTime);
            if (GameAudioEngine != null)
                GameAudioEngine.Update();
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            RenderManager.Draw();
            base.Draw(gameTime);
            // The first-render hook runs after the first Draw has finished drawing.
            if (!_rendered)
            {
                _rendered = true;
                OnFirstRender();
            }
        }

        /// <summary>
        /// Runs once, after the first frame is drawn.
        /// </summary>
        protected virtual void OnFirstRender()
        {
        }

        /// <summary>
        /// The window lost its focus, as the console's guide opening did.
        /// </summary>
        protected override void OnDeactivated(object sender, EventArgs args)
        {
            // Pauses on every loss of focus.
            GameWasPaused();
            base.OnDeactivated(sender, args);
        }

        protected override void OnActivated(object sender, EventArgs args)
        {
            // Resumes only if the pause flag is still set.
            if (GamePaused)
                GameWasUnPaused();
            base.OnActivated(sender, args);
        }

        protected virtual void GameWasPaused()
        {
            GamePaused = true;
        }

        protected virtual void GameWasUnPaused()
        {
            GamePaused = false;
        }

        protected virtual void PlayerSignedIn(object sender, SignedInEventArgs args)
        {
        }

        protected virtual void PlayerSignedOut(object sender, SignedOutEventArgs args)
        {
        }

        /// <summary>
        /// A storage device was chosen after RequestMemoryUnit.
        /// </summary>
        public virtual void OnMemoryUnitSelected()
        {
        }

        public virtual void ButtonPushed(PlayerIndex player, Buttons b)
        {
        }

        public virtual void ButtonReleased(PlayerIndex player, Buttons b)
        {
        }

        /// <summary>
        /// Up and down on the pad size the drawn frame, between 80% and 100% of the window.
        /// </summary>
        public void UpdateGlobalScale(TimeSpan dt)
        {
            GamePadState pad = InputManager.GetGamePadState(PlayerIndex.One);
            // The left stick gives a gradual change; D-pad up or down overrides it with full
            // speed.
            float change = pad.ThumbSticks.Left.Y;
            if (pad.IsButtonDown(Buttons.DPadUp))
                change = 1;
            else if (pad.IsButtonDown(Buttons.DPadDown))
                change = -1;
            // The scale changes by 0.25 per second at full input and is held between 0.8 and 1.
            // Example: holding up for 0.4 s from 0.8 gives 0.9.
            RenderManager.GlobalScale = MathHelper.Clamp(RenderManager.GlobalScale + change * 0.25f * (float)dt.TotalSeconds, 0.8f, 1f);
        }

        protected override void Dispose(bool disposing)
        {
            // Detaching here stops the static events from holding and calling into a disposed
            // game.
            SignedInGamer.SignedIn -= OnSignedIn;
            SignedInGamer.SignedOut -= OnSignedOut;
            base.Dispose(disposing);
        }
    }
}
