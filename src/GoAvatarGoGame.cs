/*
 * Drives a one-button side-scrolling avatar game on top of the XnaGame engine base class, owning
 * the menus, level flow, per-archetype physics, collision, scoring, high-score storage and a small
 * level editor. LoadContent loads textures, builds pooled sprites and dialogs into GameObjects,
 * and the first SetUpForPressStart reads LevelData.xml into grass, cave and ice Level lists.
 * ButtonPushed and ButtonReleased form a state machine over GameState and CurrentLevelState,
 * sending presses during play to the handler for the active level's ArcheType, while Update runs
 * the matching per-frame method followed by the shared hazard checks. Avatar motion lives in
 * AvatarPosition, AvatarVelocity and AvatarAcceleration, which each update integrates and
 * CheckPlatforms clamps onto platforms before copying the result to the sprite. Deaths go through
 * GameOver and DelayedReset, and completions go through LevelComplete and two timed stages that
 * end in saving the score table as XML.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using XnaGame.Renderables;
using XnaGame.Actions;
using Microsoft.Xna.Framework.Media;
using XnaGame;
using XnaGame.Engine;
using XnaGame.Utillities;
using XnaGame.Sounds;
using GoAvatarGo.Dialogs;
using Microsoft.Xna.Framework.GamerServices;
using GoAvatarGo.Levels;
using System.IO;
using System.Xml.Serialization;

namespace GoAvatarGo
{
    /// <summary>
    /// Main class that we derive
    /// </summary>
    public class GoAvatarGoGame : XnaGame.XnaGame
    {

        /// <summary>
        /// Z values that order the scene layers: scenery sits far back at -9000 and -5000, menus
        /// and dialogs in between, and the avatar in front at 100. DepthAvatar is also used as a
        /// plain number elsewhere: it is the avatar's play scale, the full value of the 0 to 100
        /// jump meter and the tracer's head offset, so changing it changes all of those as well.
        /// </summary>
        public const float DepthBackGround = -9000;
        public const float DepthParallax = -5000;
        public const float DepthTrial = -3000;
        public const float DepthMenu = -1000;
        public const float DepthAvatar = 100;
        public const float DepthLevel = -500; 
        public const float DepthDialog = -100;
        public const float CloudDepth = -2000;
        /// <summary>
        /// Size of the score table. HighScoreData and the four score text arrays are created with
        /// the literal 35 instead of this constant, so all of them must change together.
        /// </summary>
        public const int MaxScores = 35;

        /// <summary>
        /// Semi-globals
        /// </summary>
        public Song MenuBackGroundMusic;

        /// <summary>
        /// Level tracks. StartLevel and StartRunningAgain each pick one with Random.Next(Count), so
        /// the list must hold at least one song before any level starts.
        /// </summary>
        public List<Song> BackGroundMusic = new List<Song>();
        /// <summary>
        /// Sixty ridable platforms per stage look, built once in CreateLevelSprites and never
        /// recreated.
        /// </summary>
        public List<RidablePlatform> CaveFloatingPlatforms = new List<RidablePlatform>();
        public List<RidablePlatform> IceFloatingPlatforms = new List<RidablePlatform>();
        public List<RidablePlatform> GrassFloatingPlatforms = new List<RidablePlatform>();
        public List<GroundSpike> CachedGroundSpikes = new List<GroundSpike>();
        public List<SpriteObject> BonusBalls = new List<SpriteObject>();
        /// <summary>
        /// Pool of 150 star sprites for the collect and level-complete effects. A star counts as
        /// free while it has no parent; each burst claims up to six, gives each a two-second effect
        /// and then queues a KillAction.
        /// </summary>
        public List<SpriteObject> BurstStars = new List<SpriteObject>();
        public List<SpriteObject> GrassPlatformsSmall = new List<SpriteObject>();
        public List<SpriteObject> GrassPlatformsMedium = new List<SpriteObject>();
        public List<SpriteObject> GrassPlatformsLarge = new List<SpriteObject>();
        public List<SpriteObject> GrassCloudsSmall = new List<SpriteObject>();
        public List<SpriteObject> GrassCloudsMedium = new List<SpriteObject>();
        public List<SpriteObject> GrassCloudsLarge = new List<SpriteObject>();
        public List<SpriteObject> GrassBlocks = new List<SpriteObject>();
        public List<SpriteObject> GrassWallsOfDeath = new List<SpriteObject>();
        /// <summary>
        /// Spike walls are stored as SpriteObject but built as WallOfDeath, and CheckWallsOfDeath,
        /// SetDefaultValues and ResetWallsOfDeath cast them back, so only WallOfDeath objects may
        /// go into these lists.
        /// </summary>
        public List<SpriteObject> CaveWallsOfDeath = new List<SpriteObject>();
        public List<SpriteObject> IceWallsOfDeath = new List<SpriteObject>();
        public List<SpriteObject> GrassBackgroundMountain_1 = new List<SpriteObject>();
        public List<SpriteObject> GrassBackgroundMountain_2 = new List<SpriteObject>();
        public List<SpriteObject> GrassBackgroundMountain_3 = new List<SpriteObject>();

        public List<SpriteObject> CavePlatformsSmall = new List<SpriteObject>();
        public List<SpriteObject> CavePlatformsMedium = new List<SpriteObject>();
        public List<SpriteObject> CavePlatformsLarge = new List<SpriteObject>();
        public List<SpriteObject> CaveStalactites_1 = new List<SpriteObject>();
        public List<SpriteObject> CaveStalactites_2 = new List<SpriteObject>();
        public List<SpriteObject> CaveStalactites_3 = new List<SpriteObject>();
        public List<SpriteObject> CaveStalactites_4 = new List<SpriteObject>();
        /// <summary>
        /// Built as DropSpike objects; CheckDropSpikes, SetDefaultValues and ResetDropSpikes cast
        /// the level's drop spikes back to DropSpike.
        /// </summary>
        public List<SpriteObject> CaveDropSpikesSmall = new List<SpriteObject>();
        public List<SpriteObject> CaveDropSpikesMedium = new List<SpriteObject>();
        public List<SpriteObject> CaveDropSpikesLong = new List<SpriteObject>();
        public List<SpriteObject> CaveBackgroundFrontLeft = new List<SpriteObject>();
        public List<SpriteObject> CaveBackgroundFrontMiddle = new List<SpriteObject>();
        public List<SpriteObject> CaveBackgroundFrontRight = new List<SpriteObject>();
        public List<SpriteObject> CaveBackgroundBackLeft = new List<SpriteObject>();
        public List<SpriteObject> CaveBackgroundBackMiddle = new List<SpriteObject>();
        public List<SpriteObject> CaveBackgroundBackRight = new List<SpriteObject>();
        public List<SpriteObject> CaveBlocks = new List<SpriteObject>();
        public List<SpriteObject> CaveSpring_1 = new List<SpriteObject>();
        public List<SpriteObject> CaveSpring_2 = new List<SpriteObject>();

        public List<SpriteObject> IcePlatformsSmall = new List<SpriteObject>();
        public List<SpriteObject> IcePlatformsMedium = new List<SpriteObject>();
        public List<SpriteObject> IcePlatformsLarge = new List<SpriteObject>();
        public List<SpriteObject> IceBlocks = new List<SpriteObject>();
        public List<SpriteObject> IceIcicleDownShort = new List<SpriteObject>();
        public List<SpriteObject> IceIcicleDownMedium = new List<SpriteObject>();
        public List<SpriteObject> IceIcicleDownLong = new List<SpriteObject>();
        public List<SpriteObject> IceIcicleUp = new List<SpriteObject>();
        public List<SpriteObject> IceIcicles = new List<SpriteObject>();
        public List<SpriteObject> IceBlockLeft = new List<SpriteObject>();
        public List<SpriteObject> IceBlockMiddle = new List<SpriteObject>();
        public List<SpriteObject> IceBlockRight = new List<SpriteObject>();
        public List<SpriteObject> IceBackElements = new List<SpriteObject>();

        /// <summary>
        /// One avatar per signed-in controller, stored at (int)PlayerIndex by PlayerSignedIn.
        /// SetUpForMenu and StartLevel read the ChosenPlayer slot and use it at once, so that
        /// player must have signed in first.
        /// </summary>
        private GoAvatar[] _goAvatars = new GoAvatar[5];
        /// <summary>
        /// Whole level set read from LevelData.xml by CreateAllLevels; the editor indexes it
        /// directly with the number picked in the level-select dialog.
        /// </summary>
        public LevelDataCollection levelCollection;
        /// <summary>
        /// Platforms the avatar has dropped through on Fall levels. CheckPlatforms skips every
        /// platform in this list, and GameOver and StartLevel empty it, so dropped platforms are
        /// solid again on the next attempt.
        /// </summary>
        protected List<SpriteObject> IgnoreCollisions = new List<SpriteObject>();
        public List<LevelData> dataGrassLevels = new List<LevelData>();
        public List<LevelData> dataCaveLevels = new List<LevelData>();
        public List<LevelData> dataIceLevels = new List<LevelData>();
        private List<Level> Levels = new List<Level>();
        public List<Level> GrassLevels = new List<Level>();
        public List<Level> CaveLevels = new List<Level>();
        public List<Level> IceLevels = new List<Level>();
        /// <summary>
        /// Meter charge from 0 to 100 (DepthAvatar times the absolute sine), turned into an upward
        /// launch speed when the button is released.
        /// </summary>
        float JumpPower;
        /// <summary>
        /// Time since the meter appeared. The charge follows |sin(2t)|, so it fills and empties
        /// once every π/2, about 1.57 seconds.
        /// </summary>
        TimeSpan MeterElapsedTime;
        GameObject SceneRoot;
        GameObject LevelRoot;
        GameObject MenuRoot;
        /// <summary>
        /// Marker left at the furthest X reached on earlier attempts of the current level;
        /// PlaceMarker only ever moves it forward.
        /// </summary>
        SpriteObject FurthestFlag;
        MeterObject JumpMeter;
        /// <summary>
        /// Remaining crawl time; while it is above zero DuckUpdate keeps the avatar crawling at
        /// half speed.
        /// </summary>
        private TimeSpan DuckTimer = TimeSpan.Zero;
        /// <summary>
        /// Length in seconds of one crawl. SetLevelSpecifics sets 1.4 for cave level 5, and
        /// SetDefaultValues does not restore it, so the shorter crawl stays in force for the levels
        /// played after it.
        /// </summary>
        public float DuckTime = 2.0f;
        private TimeSpan StoppedTimer = TimeSpan.Zero;
        /// <summary>
        /// Set by the first StartLevel; both pause hooks do nothing until then.
        /// </summary>
        bool Loaded;
        /// <summary>
        /// Controller that pressed Start. Its gamepad is polled during play, its gamertag goes into
        /// the score table and its avatar is the one shown.
        /// </summary>
        PlayerIndex ChosenPlayer;
        /// <summary>
        /// Index into WorldObjects of the object under the editor cursor. EditorButtonPushed treats
        /// index 7 as the pick-up cursor and index 8 as the jump tracer.
        /// </summary>
        protected int PlaceIndex;
        /// <summary>
        /// Distance a ridden platform may travel right from its OriginalPosition before RiderUpdate
        /// stops it. Only SetLevelSpecifics changes it and SetDefaultValues never restores 4200, so
        /// an override from one level carries into later levels until another level sets its own.
        /// </summary>
        public float PlatFormRiderStop = 4200;
        /// <summary>
        /// Prebuilt HUD strings, so UpdateHud can swap text without building a string every frame.
        /// LevelStringLookUp is indexed directly by CurrentLevel, which therefore has to stay below
        /// 50.
        /// </summary>
        public static string[] LevelStringLookUp = new string[50];
        /// <summary>
        /// Indexed by attempts minus one, so slot 0 reads one attempt and slot 499 holds the fixed
        /// text set in the constructor.
        /// </summary>
        public static string[] ScoreStringLookUp = new string[500];

        /// <summary>
        /// All Game Info
        /// </summary>
        TimeSpan ElapsedTime;
        /// <summary>
        /// Sprite the editor is currently moving around and will drop on the next right-trigger
        /// press.
        /// </summary>
        protected SpriteObject ObjectToPlace;
        protected bool EditorMode = false;
        protected bool EditorModeLevelSelected = false;
        GoAvatar CurrentAvatar;
        public Microsoft.Xna.Framework.Graphics.SpriteFont DefaultFont;
        /// <summary>
        /// Points shown for the run; UpdateHud adds 5 for every whole 500 units of PartialScore.
        /// </summary>
        int Score;
        /// <summary>
        /// Raw progress: one unit for each unit of new furthest X, plus 10 per bonus ball
        /// collected.
        /// </summary>
        float PartialScore;
        /// <summary>
        /// Balls taken in this level; StartLevel resets it, the complete dialog shows it and
        /// InsertScore saves it as the entry's custom data.
        /// </summary>
        int CollectedBalls;
        /// <summary>
        /// Result of the last InsertScore: 0 when this run set a new best for the level, -1
        /// otherwise. The level-complete paths read it to show the new-score banner.
        /// </summary>
        int LastScoreInsert = -1;
        /// <summary>
        /// Furthest avatar X in this level, kept across attempts, which feeds PartialScore and the
        /// marker.
        /// </summary>
        float FurthestDistance;
        /// <summary>
        /// Base running speed in units per second; crawling uses half of it and the editor tracer
        /// flies at it.
        /// </summary>
        float ScrollSpeed = 400;
        /// <summary>
        /// Stage being played. StartLevel moves it from Grass to Cave to Ice as CurrentLevel passes
        /// each stage's level count.
        /// </summary>
        GameConstants.StageType CurrentStage = GameConstants.StageType.Grass;
        /// <summary>
        /// Level currently built; its Active lists are what all collision checks and reset methods
        /// iterate.
        /// </summary>
        Level ActiveLevel;
        /// <summary>
        /// Palette of editor objects. List positions double as LevelObjects values:
        /// AddExistingObjects and the cursor pick-up cast an object type to int to find its texture
        /// here, so the order of the Add calls in LoadAllAssets must match the enum.
        /// </summary>
        protected List<WorldObject> WorldObjects = new List<WorldObject>();
        /// <summary>
        /// Parallel to PlacedObjectTypes: entry i of each list describes the same placed object, so
        /// both are added to and removed from at the same index.
        /// </summary>
        protected List<GameObject> PlacedObjects = new List<GameObject>();
        protected List<GameConstants.LevelObjects> PlacedObjectTypes = new List<GameConstants.LevelObjects>();
        protected GameConstants.StageType PlacedObjectStageType;
        protected GameConstants.ArcheType PlacedObjectArcheType;
        /// <summary>
        /// Archetype of the active level; it selects which Pushed, Released and Update methods run.
        /// </summary>
        GameConstants.ArcheType CurrentLevelType = GameConstants.ArcheType.Jump;
        /// <summary>
        /// Sub-state inside PlayState.Playing: Starting, Playing, Paused, Dead or Complete. Only
        /// Playing runs physics and collision.
        /// </summary>
        public GameConstants.LevelState CurrentLevelState;
        /// <summary>
        /// Best attempt count per level, one entry per level slot; a lower count is better.
        /// </summary>
        HighScoreData HighScoresList = new HighScoreData(35);
        /// <summary>
        /// Only the first ten slots of these four arrays are created in CreateSprites, one per
        /// visible row, and every loop that touches them stops at ten.
        /// </summary>
        TextSprite[] HighScoresPlayerScores = new TextSprite[35];
        TextSprite[] HighScoresPlayerNames = new TextSprite[35];
        TextSprite[] HighScoresBalls = new TextSprite[35];
        TextSprite[] HighScoresLevels = new TextSprite[35];

        /// <summary>
        /// Stage order appended by CreateAllLevels; StartLevel itself steps CurrentStage by adding
        /// one to the enum value.
        /// </summary>
        List<GameConstants.StageType> Stages = new List<GameConstants.StageType>();
        private TimeSpan LevelCounter = TimeSpan.Zero;
        /// <summary>
        /// Values the HUD last drew; -1 forces the first draw, after which text is rebuilt only
        /// when the value changes.
        /// </summary>
        int LastAttempts = -1;
        int LastLevelText = -1;
        /// <summary>
        /// Tries at the current level, starting at 1; DelayedReset adds one after each death.
        /// </summary>
        int Attempts = 1;
        /// <summary>
        /// Global level number across all stages. The Play choice starts it at 1 and each
        /// completion adds one; InsertScore uses it minus two as the table slot.
        /// </summary>
        int CurrentLevel = 2;
        int LevelPar = 5;

        /// <summary>
        /// Upward launch speeds for springboards and meter jumps; SetDefaultValues restores these
        /// two before each level's overrides.
        /// </summary>
        public float SpringBoardHeight = 1000;
        public float MeterJumpHeight = 1100;
        
        /// <summary>
        /// Avatar physics kept apart from the sprite: each update method integrates these, runs the
        /// result through CheckPlatforms and copies AvatarPosition onto CurrentAvatar. Y grows
        /// upward, so gravity is a negative Y acceleration and the screen bottom is near -1080.
        /// </summary>
        public Vector3 AvatarPosition;
        public Vector3 AvatarVelocity;
        public Vector3 AvatarAcceleration;

        SpriteFont ScoreFont;
        TextSprite ScoreSprite;
        TextSprite LevelSprite;
        /// <summary>
        /// Translucent full-screen layer put behind pause, score, upsell and other dialogs; each
        /// user removes and re-adds it so it becomes the last child of SceneRoot.
        /// </summary>
        SpriteObject PunchOut;

        TextSprite EditorWorldX;
        TextSprite EditorWorldY;

        /// <summary>
        /// Texts laid over the level-complete dialog; TurnOnScores fills and places them,
        /// TurnOffScores hides them.
        /// </summary>
        TextSprite LevelCompleteLevel;
        TextSprite LevelCompleteScore;
        TextSprite LevelCompleteAttempts;
        TextSprite LevelCompleteBalls;
        TextSprite LevelCompletePar;

        /// <summary>
        /// X at which the trial wall stops play; a value of zero or below turns the check off.
        /// </summary>
        float CheckTrialWall = -1.0f;
        /// <summary>
        /// Trial state captured when the game pauses, so unpausing can tell that a purchase
        /// happened in between.
        /// </summary>
        public bool PriorTrialMode = false;
        SpriteObject TrialWall;

        /// <summary>
        /// Completion timers: LevelFinish (1 second) runs before the avatar cheers, LevelFinish2
        /// (1.5 seconds) runs before the dialog appears. While either is above zero the pause and
        /// next-level buttons are ignored.
        /// </summary>
        TimeSpan LevelFinish = TimeSpan.Zero;
        TimeSpan LevelFinish2 = TimeSpan.Zero;

        /// <summary>
        /// Platform the avatar stood on in the last collision pass, or null; CheckRidablePlatforms
        /// sets and clears it every frame.
        /// </summary>
        public RidablePlatform CurrentlyRiding = null;
        /// <summary>
        /// High-score page 0, 1 or 2, ten rows each; Update advances it every five seconds while
        /// the score screen is up.
        /// </summary>
        public int ScoresPage = 0;
        public TimeSpan ScoresTimer = TimeSpan.Zero;



        /// <summary>
        /// Editor-only pair that flies the jump arc from the cursor, one at the feet and one
        /// DepthAvatar higher; SpawnTracer leaves copies along the way.
        /// </summary>
        protected SpriteObject TracerTop;
        protected SpriteObject TracerBottom;
        protected TimeSpan TracerSpawn = TimeSpan.Zero;

        /// <summary>
        /// static array
        /// </summary>
        public GoAvatarGoGame()
        {
            // Fills the HUD string tables once. Level text runs from 0 to 49 and attempt text from
            // 1 upward.
            for (int i = 0; i < 50; i++)
            {
                LevelStringLookUp[i] = "Level: " + i.ToString();
            }

            for (int i = 0; i < 500; i++)
            {
                ScoreStringLookUp[i] = "Attempts: " + (i + 1).ToString();
                // The last slot is replaced, so every count from 499 up (UpdateHud clamps to 500)
                // shows this fixed text instead of a number.
                if (i == 499)
                {
                    ScoreStringLookUp[i] = "Just Give Up";
                }
                
            }

            // Names the save file and registers this game as the engine's shared context before
            // any content loads.
            XnaGame.XnaGame.DataFileName = "GoAvatarGov7";
            XnaGame.XnaGame.GameContext = this;

        }

        /// <summary>
        /// Order matters here: the base call sets up the engine and its managers, LoadAllAssets
        /// must fill Textures before CreateSprites looks them up, and SetUpForPressStart needs
        /// every GameObjects entry that CreateSprites adds.
        /// </summary>
        protected override void LoadContent()
        {
            base.LoadContent();

            //set intial game state
            GameState = PlayState.PressStart;

            //setup groups, these serve as our overall layers
            SceneRoot = new GameObject();
            // Placeholder level root; StartLevel replaces it with the active level's own root.
            LevelRoot = new GameObject();

            // With this offset a child placed at (960, -540), where the dialogs go, ends up at the
            // world origin.
            SceneRoot.Position = new Vector3(-960, 540,0);

            //load it
            XnaGame.XnaGame.RenderManager.AddScene(SceneRoot);

            // Assets first, because CreateSprites and CreateLevelSprites index Textures by path
            // and would fail on a missing key.
            LoadAllAssets();
            CreateSprites();


            //lets setup the camera to use the foward or side scoller style
            XnaGame.XnaGame.RenderManager.Camera = new Camera( Camera.CameraStyle.XScrollerFixedZAxis);

            //load our audio assets
            XnaGame.XnaGame.GameAudioEngine = new AudioEngine("Content/OneButtonGame.xgs");
            // Both banks are bound to the audio engine created just above, so the engine must
            // exist first.
            XnaGame.XnaGame.GameWaveBank = new WaveBank(XnaGame.XnaGame.GameAudioEngine, "Content/WaveBank.xwb");
            XnaGame.XnaGame.GameSoundBank = new SoundBank(XnaGame.XnaGame.GameAudioEngine, "Content/SoundBank.xsb");

            //pass the sound bank to the generic Sound wrapper
            Sound.SoundBank = XnaGame.XnaGame.GameSoundBank;

            // what mode are we in?
            SetUpForPressStart();

        }


        /// <summary>
        /// All assets used by the game
        /// </summary>
        /// 
        public void LoadAllAssets()
        {
            // Every path loaded here becomes a key in Textures, and sprite code below uses the
            // same strings, so a renamed path must be changed at both ends.
            LoadTexture("Art/Menu/menu_background");

            LoadTexture("Art/levels/grass_cloud_small");
            LoadTexture("Art/levels/grass_cloud_medium");
            LoadTexture("Art/levels/grass_cloud_large");
            LoadTexture("Art/Menu/menu_logo");
            LoadTexture("Art/Menu/logo_start");
            LoadTexture("Art/Menu/background_bottom");
            LoadTexture("Art/Menu/menu_text");
            LoadTexture("Art/Menu/menu_editor_text");
            LoadTexture("Art/Menu/menu_selected");

            LoadTexture("Art/Menu/press_start");
            LoadTexture("Art/Menu/screen_size");
            LoadTexture("Art/Menu/instructions");
            LoadTexture("Art/levels/marker");

            LoadTexture("Art/levels/grasss_background");
            LoadTexture("Art/levels/grass_block");
            LoadTexture("Art/levels/grass_platform_large");
            LoadTexture("Art/levels/grass_platform_medium");
            LoadTexture("Art/levels/grass_platform_small");
            LoadTexture("Art/levels/grass_spikewall");


            LoadTexture("Art/ice/ice_spikewall");


            LoadTexture("Art/cave/cave_spikewall");


            LoadTexture("Art/Cave/pillar_large");
            LoadTexture("Art/Cave/pillar_medium");
            LoadTexture("Art/Cave/pillar_small");
            LoadTexture("Art/Cave/stalac_1");
            LoadTexture("Art/Cave/stalac_2");
            LoadTexture("Art/Cave/stalac_3");
            LoadTexture("Art/Cave/stalac_4");
            LoadTexture("Art/Cave/stalac_single");

            LoadTexture("Art/Cave/background");
            LoadTexture("Art/Cave/front_left");
            LoadTexture("Art/Cave/front_right");
            LoadTexture("Art/Cave/front_middle");
            LoadTexture("Art/Cave/back_left");
            LoadTexture("Art/Cave/back_right");
            LoadTexture("Art/Cave/back_middle");
            
            LoadTexture("Art/Cave/spike");
            LoadTexture("Art/Cave/spring_1");
            LoadTexture("Art/Cave/spring_2");

            LoadTexture("Art/Ice/background");
            LoadTexture("Art/Ice/spike");
            LoadTexture("Art/Ice/iceblock_background");
            LoadTexture("Art/Ice/iceblock_left");
            LoadTexture("Art/Ice/iceblock_middle");
            LoadTexture("Art/Ice/iceblock_right");
            LoadTexture("Art/Ice/icicle_down");
            LoadTexture("Art/Ice/icicle_up");
            LoadTexture("Art/Ice/icicles");
            LoadTexture("Art/Ice/pillars_ice_large");
            LoadTexture("Art/Ice/pillars_ice_medium");
            LoadTexture("Art/Ice/pillars_ice_small");

            LoadTexture("Art/levels/flag");

            LoadTexture("Art/levels/pause_background");

            LoadTexture("Art/levels/resume_restart");

            LoadTexture("Art/levels/exit");
            LoadTexture("Art/levels/bonus_ball_2");
            LoadTexture("Art/levels/cursor");
            LoadTexture("Art/levels/star");

            LoadTexture("Art/ocean/sub_down");

            LoadTexture("Art/logo/GOAVATARGO_logo");
            LoadTexture("Art/logo/GOAVATARGO_logo_back");

            LoadTexture("Art/levels/grass_background_mountain_01");
            LoadTexture("Art/levels/grass_background_mountain_02");
            LoadTexture("Art/levels/grass_background_mountain_03");
            LoadTexture("Art/white_pixel");

            LoadTexture("Art/nopixel");
            LoadTexture("Art/tracer");

            LoadTexture("Art/Menu/background_top");
            LoadTexture("Art/Menu/level_complete");

            LoadTexture("Art/Menu/highscores");
            LoadTexture("Art/levels/star");
            LoadTexture("Art/levels/spikes");

            LoadTexture("Art/levels/progress_bar_fill");
            LoadTexture("Art/levels/progress_bar_wire");
            LoadTexture("Art/levels/grass_platform");
            LoadTexture("Art/ice/ice_platform");
            LoadTexture("Art/cave/cave_platform");

            LoadTexture("Art/menu/new_high_score");

            LoadTexture("Art/levels/trial_wall");
            LoadTexture("Art/menu/upsell_dialog");
            LoadTexture("Art/menu/giveaway");

            //avatar assets
            LoadCustomAvatarAnimation("Animations/Run");
            // Custom clips for running, walking, jumping and crawling, plus built-in presets for
            // cheering and idle poses used by GoAvatar's action states.
            LoadCustomAvatarAnimation("Animations/Walk");
            LoadCustomAvatarAnimation("Animations/Jump");
            LoadCustomAvatarAnimation("Animations/Crawl");
            LoadBuiltInAvatarAnimation(Microsoft.Xna.Framework.GamerServices.AvatarAnimationPreset.Cheer0);
            LoadBuiltInAvatarAnimation(Microsoft.Xna.Framework.GamerServices.AvatarAnimationPreset.Idle0);
            LoadBuiltInAvatarAnimation(Microsoft.Xna.Framework.GamerServices.AvatarAnimationPreset.IdleSway0);
            LoadBuiltInAvatarAnimation(Microsoft.Xna.Framework.GamerServices.AvatarAnimationPreset.Annoyed0);

            // Default font kept on the game; the HUD and score texts use GameFont loaded further
            // down.
            DefaultFont = Content.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>("Font");


            //editor stuff
            WorldObjects.Add(new WorldObject(GameConstants.StageType.Grass, "Art/levels/grass_block", GameConstants.LevelObjects.Block));
            // These Add calls, starting with the grass block just above, fix the palette order.
            // The eighth entry (index 7) is the cursor and the ninth (index 8) the tracer, which
            // EditorButtonPushed checks by number, so inserting an entry earlier shifts both.
            WorldObjects.Add(new WorldObject(GameConstants.StageType.Grass, "Art/levels/grass_platform_large", GameConstants.LevelObjects.PlatformLarge));
            WorldObjects.Add(new WorldObject(GameConstants.StageType.Grass, "Art/levels/grass_platform_medium", GameConstants.LevelObjects.PlatformMedium));
            WorldObjects.Add(new WorldObject(GameConstants.StageType.Grass, "Art/levels/grass_platform_small", GameConstants.LevelObjects.PlatformSmall));
            WorldObjects.Add(new WorldObject(GameConstants.StageType.Grass, "Art/levels/flag", GameConstants.LevelObjects.Exit));
            WorldObjects.Add(new WorldObject(GameConstants.StageType.Grass, "Art/levels/exit", GameConstants.LevelObjects.Entrance));
            WorldObjects.Add(new WorldObject(GameConstants.StageType.Grass, "Art/levels/bonus_ball_2", GameConstants.LevelObjects.BonusBall));
            WorldObjects.Add(new WorldObject(GameConstants.StageType.Grass, "Art/levels/cursor", GameConstants.LevelObjects.EditorCursor));
            WorldObjects.Add(new WorldObject(GameConstants.StageType.Grass, "Art/tracer", GameConstants.LevelObjects.Tracer));

            // The three drop spike entries share one texture and differ only by object type, which
            // DropSpike uses to pick its kind.
            WorldObjects.Add(new WorldObject(GameConstants.StageType.Cave, "Art/Cave/stalac_single", GameConstants.LevelObjects.DropSpikeShort));
            WorldObjects.Add(new WorldObject(GameConstants.StageType.Cave, "Art/Cave/stalac_single", GameConstants.LevelObjects.DropSpikeMedium));
            WorldObjects.Add(new WorldObject(GameConstants.StageType.Cave, "Art/Cave/stalac_single", GameConstants.LevelObjects.DropSpikeLong));
            WorldObjects.Add(new WorldObject(GameConstants.StageType.Cave, "Art/Cave/spring_1", GameConstants.LevelObjects.SpringBoard));


            WorldObjects.Add(new WorldObject(GameConstants.StageType.Grass, "Art/levels/spikes", GameConstants.LevelObjects.GroundSpikes));
            WorldObjects.Add(new WorldObject(GameConstants.StageType.Grass, "Art/levels/grass_platform", GameConstants.LevelObjects.RidablePlatform));


            WorldObjects.Add(new WorldObject(GameConstants.StageType.Grass, "Art/cave/cave_platform", GameConstants.LevelObjects.CyclingPlatform));
            WorldObjects.Add(new WorldObject(GameConstants.StageType.Grass, "Art/ice/ice_platform", GameConstants.LevelObjects.RiseFallPlatform));
            WorldObjects.Add(new WorldObject(GameConstants.StageType.Grass, "Art/levels/grass_spikewall", GameConstants.LevelObjects.WallOfDeath));
            WorldObjects.Add(new WorldObject(GameConstants.StageType.Grass, "Art/cave/cave_platform", GameConstants.LevelObjects.CyclingPlatformLeft));

            // Level tracks picked at random at each level start and after each death.
            BackGroundMusic.Add(Content.Load<Song>("Audio/gogogo"));
            BackGroundMusic.Add(Content.Load<Song>("Audio/sample_gangsta"));
            BackGroundMusic.Add(Content.Load<Song>("Audio/drone_2"));
            
            // Menu music is the same asset as the third level track, loaded again as its own Song.
            MenuBackGroundMusic = Content.Load<Song>("Audio/drone_2");


            // Font used by every HUD, score and editor text sprite created in CreateSprites.
            ScoreFont = Content.Load<SpriteFont>("GameFont");

        }


        /// <summary>
        /// need to create sprites for the background stuff, so that we can propely destroy them later
        /// </summary>
        protected void CreateSprites()
        {
             
            // Pools first, then the menu and HUD objects.
            CreateLevelSprites();

            // object to punch out the screen
            PunchOut = new SpriteObject(Textures["Art/levels/pause_background"]);
            // Alpha 210 of 255 keeps the scene faintly visible behind dialogs.
            PunchOut.Color = new Color(255, 255, 255, 210);
            
            // Press-start logo; ButtonPushed scrolls it up 1080 units when play begins.
            SpriteObject Logo = new SpriteObject(Textures["Art/Menu/logo_start"]);                        
            Logo.Position =  new Vector3(  483, -141,DepthMenu);

            // Top background panel; ButtonPushed scrolls it up to reveal the menu backdrop below
            // it.
            SpriteObject PressStartBack = new SpriteObject(Textures["Art/Menu/background_top"]);
            PressStartBack.Position = new Vector3(0,0,-1010);
            SceneRoot.AddChild(PressStartBack);
            
            // Flag that marks the furthest point reached; PlaceMarker shows it and LevelComplete
            // hides it.
            FurthestFlag = new SpriteObject(Textures["Art/levels/marker"]);

            // Every GameObjects key set in this method is read by name elsewhere, so renaming a
            // key means changing all its lookups.
            GameObjects["PressStartBack"] = PressStartBack;

            GameObjects["MainMenuBackDrop"] = new SpriteObject(Textures["Art/Menu/background_bottom"]);

            GameObjects["MainMenuLogo"] = new SpriteObject(Textures["Art/Menu/menu_logo"]);
            
            // Scaled 1.4 times; SetLevelSpecifics attaches it to LevelRoot on trial levels.
            TrialWall = new SpriteObject(Textures["Art/levels/trial_wall"]);
            TrialWall.Scale = new Vector3(1.4f,1.4f,1);

            // Ten rows of four text sprites each, registered on the HUD list and kept hidden until
            // TurnOnHighScoreNames shows them.
            for (int i = 0; i < 10; i++)
            {
                HighScoresPlayerScores[i] = new TextSprite(ScoreFont);
                HighScoresPlayerNames[i] = new TextSprite(ScoreFont);
                HighScoresBalls[i] = new TextSprite(ScoreFont);
                HighScoresLevels[i] = new TextSprite(ScoreFont);

                RenderManager.HudList.Add(HighScoresPlayerScores[i]);
                RenderManager.HudList.Add(HighScoresPlayerNames[i]);
                RenderManager.HudList.Add(HighScoresBalls[i]);
                RenderManager.HudList.Add(HighScoresLevels[i]);
                HighScoresPlayerNames[i].Visible = false;
                HighScoresPlayerScores[i].Visible = false;
                HighScoresBalls[i].Visible = false;
                HighScoresLevels[i].Visible = false;

            }

            // Press-start prompt and screen-size text; SetUpForPressStart adds them and
            // ButtonPushed removes them when Start is pressed.
            SpriteObject PressStart = new SpriteObject(Textures["Art/Menu/press_start"]);
            SpriteObject ScalingText = new SpriteObject(Textures["Art/Menu/screen_size"]);

            ScalingText.Position = new Microsoft.Xna.Framework.Vector3(334, -955, DepthLevel);

            PressStart.Position = new Vector3(702,-860, DepthLevel);

            // Charge meter built from wire and fill textures; StartLevel attaches it to LevelRoot
            // and the meter handlers show and move it.
            JumpMeter = new MeterObject(Textures["Art/levels/progress_bar_wire"],Textures["Art/levels/progress_bar_fill"]);
            JumpMeter.Visible = false;

            //dialogs, these are the main menu dialogs
            Dialog MainMenu = new MenuObject();

            // The main menu's pivot is its top-left corner (bounding box min X, max Y).
            MainMenu.Position = new Vector3(860, -540, DepthMenu);
            MainMenu.Pivot = new Vector3(MainMenu.WorldBoundingBox.Min.X, MainMenu.WorldBoundingBox.Max.Y, 0);

            HighScoresDialog HighScoresDialog = new HighScoresDialog();
            HighScoresDialog.Position = new Vector3(960, -540, DepthDialog);
            // Centered pivot: half the width, and minus half the height because Y grows upward.
            // The dialogs below use the same form.
            HighScoresDialog.Pivot = new Vector3((HighScoresDialog.WorldBoundingBox.Max.X - HighScoresDialog.WorldBoundingBox.Min.X) / 2, -(HighScoresDialog.WorldBoundingBox.Max.Y - HighScoresDialog.WorldBoundingBox.Min.Y) / 2, 0);

            InstructionsDialog InstructionsDialog = new InstructionsDialog();
            InstructionsDialog.Position = new Vector3(960, -540, DepthDialog);
            InstructionsDialog.Pivot = new Vector3((InstructionsDialog.WorldBoundingBox.Max.X - InstructionsDialog.WorldBoundingBox.Min.X) / 2, -(InstructionsDialog.WorldBoundingBox.Max.Y - InstructionsDialog.WorldBoundingBox.Min.Y) / 2, 0);


            UpsellDialog UpsellDialog = new UpsellDialog();
            UpsellDialog.Position = new Vector3(960, -540, DepthDialog);
            UpsellDialog.Pivot = new Vector3((UpsellDialog.WorldBoundingBox.Max.X - UpsellDialog.WorldBoundingBox.Min.X) / 2, -(UpsellDialog.WorldBoundingBox.Max.Y - UpsellDialog.WorldBoundingBox.Min.Y) / 2, 0);

            GiveAwayDialog GiveAwayDialog = new GiveAwayDialog();
            GiveAwayDialog.Position = new Vector3(960, -540, DepthDialog);
            GiveAwayDialog.Pivot = new Vector3((GiveAwayDialog.WorldBoundingBox.Max.X - GiveAwayDialog.WorldBoundingBox.Min.X) / 2, -(GiveAwayDialog.WorldBoundingBox.Max.Y - GiveAwayDialog.WorldBoundingBox.Min.Y) / 2, 0);

            Dialog PauseMenu = new PauseDialog();
            PauseMenu.Position = new Vector3(0, 0, DepthDialog);
            PauseMenu.Pivot = new Vector3((PauseMenu.WorldBoundingBox.Max.X - PauseMenu.WorldBoundingBox.Min.X) / 2, -(PauseMenu.WorldBoundingBox.Max.Y - PauseMenu.WorldBoundingBox.Min.Y) / 2, 0);

            LevelCompleteDialog LevelCompleteDialog = new LevelCompleteDialog();
            LevelCompleteDialog.Position = new Vector3(960, -635, DepthDialog);
            // Same centered pivot written as (Min.Y - Max.Y) / 2, which equals minus half the
            // height.
            LevelCompleteDialog.Pivot = new Vector3((LevelCompleteDialog.WorldBoundingBox.Max.X - LevelCompleteDialog.WorldBoundingBox.Min.X) / 2, (LevelCompleteDialog.WorldBoundingBox.Min.Y - LevelCompleteDialog.WorldBoundingBox.Max.Y) / 2, 0);

            EditorLevelSelect EditorLevelSelect = new EditorLevelSelect();
            // Editor level list sits at Z -50 with no pivot offset.
            EditorLevelSelect.Position = new Vector3(0, 0, -50);
            EditorLevelSelect.Pivot = new Vector3(0, 0, 0);

            // Tracer pair reused across every editor tracer shot; SpawnTracer makes short-lived
            // copies of them.
            TracerTop = new SpriteObject(Textures["Art/tracer"]);
            TracerBottom = new SpriteObject(Textures["Art/tracer"]);

            // Level and attempts texts on the HUD, hidden and empty until StartLevel shows them.
            ScoreSprite = new TextSprite(ScoreFont);
            LevelSprite = new TextSprite(ScoreFont);

            RenderManager.HudList.Add(ScoreSprite);
            RenderManager.HudList.Add(LevelSprite);
            ScoreSprite.Visible = false;
            ScoreSprite.Text = "";
            LevelSprite.Visible = false;
            LevelSprite.Text = "";

            // Editor coordinate readouts, added to the HUD list only when the editor is opened
            // from the menu.
            EditorWorldX = new TextSprite(ScoreFont);
            EditorWorldY = new TextSprite(ScoreFont);

            // Level-complete texts, registered on the HUD and hidden until TurnOnScores.
            LevelCompleteLevel = new TextSprite(ScoreFont);
            LevelCompleteScore = new TextSprite(ScoreFont);
            LevelCompleteAttempts = new TextSprite(ScoreFont);
            LevelCompleteBalls = new TextSprite(ScoreFont);
            LevelCompletePar = new TextSprite(ScoreFont);

            RenderManager.HudList.Add(LevelCompleteLevel);
            RenderManager.HudList.Add(LevelCompleteScore);
            RenderManager.HudList.Add(LevelCompleteAttempts);
            RenderManager.HudList.Add(LevelCompleteBalls);
            RenderManager.HudList.Add(LevelCompletePar);
            LevelCompleteLevel.Text = "";
            LevelCompleteScore.Text = "";
            LevelCompleteAttempts.Text = "";
            LevelCompleteBalls.Text = "";
            LevelCompletePar.Text = "";
            LevelCompleteLevel.Visible = false;
            LevelCompleteScore.Visible = false;
            LevelCompleteAttempts.Visible = false;
            LevelCompleteBalls.Visible = false;
            LevelCompletePar.Visible = false;



            //add them to the overall object list for later use
            GameObjects["Logo"] = Logo;
            // Named entries for the menus and dialogs, so state changes can find, remove and
            // re-add them.
            GameObjects["MainMenu"] = MainMenu;
            GameObjects["PauseMenu"] = PauseMenu;
            GameObjects["PressStart"] = PressStart;
            GameObjects["ScalingText"] = ScalingText;
            GameObjects["LevelComplete"] = LevelCompleteDialog;
            GameObjects["EditorLevelSelect"] = EditorLevelSelect;
            GameObjects["InstructionsDialog"] = InstructionsDialog;
            GameObjects["HighScoresDialog"] = HighScoresDialog;
            GameObjects["Upsell"] = UpsellDialog;
            GameObjects["GiveAway"] = GiveAwayDialog;

        }

        /// <summary>
        /// Builds every scenery and hazard sprite up front as fixed lists, so levels take existing
        /// objects instead of creating them during play.
        /// </summary>
        private void CreateLevelSprites()
        {
            // Counts per list: 20 per platform size and spike wall, 70 per block, spike and spring
            // kind, 150 stars, and 60 for balls, floating platforms, clouds, backdrop and ice
            // pieces.
            int i;
            for (i = 0; i < 20; i++)
            {
                GrassPlatformsSmall.Add(new SpriteObject(Textures["Art/levels/grass_platform_small"]));
                GrassPlatformsMedium.Add(new SpriteObject(Textures["Art/levels/grass_platform_medium"]));
                GrassPlatformsLarge.Add(new SpriteObject(Textures["Art/levels/grass_platform_large"]));

                GrassWallsOfDeath.Add(new WallOfDeath(Textures["Art/levels/grass_spikewall"]));
                CaveWallsOfDeath.Add(new WallOfDeath(Textures["Art/cave/cave_spikewall"]));
                IceWallsOfDeath.Add(new WallOfDeath(Textures["Art/ice/ice_spikewall"]));

                CavePlatformsSmall.Add(new SpriteObject(Textures["Art/Cave/pillar_small"]));
                CavePlatformsMedium.Add(new SpriteObject(Textures["Art/Cave/pillar_medium"]));
                CavePlatformsLarge.Add(new SpriteObject(Textures["Art/Cave/pillar_large"]));

                IcePlatformsSmall.Add(new SpriteObject(Textures["Art/Ice/pillars_ice_small"]));
                IcePlatformsMedium.Add(new SpriteObject(Textures["Art/Ice/pillars_ice_medium"]));
                IcePlatformsLarge.Add(new SpriteObject(Textures["Art/Ice/pillars_ice_large"]));

            }
            // Seventy of each block, spike and spring kind for every stage.
            for (i = 0; i < 70; i++)
            {
                GrassBlocks.Add(new SpriteObject(Textures["Art/levels/grass_block"]));
                // Drop spikes are built as DropSpike with their length type and stored in
                // SpriteObject lists.
                CaveDropSpikesSmall.Add(new DropSpike(Textures["Art/Cave/stalac_single"], GameConstants.LevelObjects.DropSpikeShort));
                CaveDropSpikesMedium.Add(new DropSpike(Textures["Art/Cave/stalac_single"], GameConstants.LevelObjects.DropSpikeMedium));

                CaveDropSpikesLong.Add(new DropSpike(Textures["Art/Cave/stalac_single"], GameConstants.LevelObjects.DropSpikeLong));
                CaveBlocks.Add(new SpriteObject(Textures["Art/Cave/spike"]));
                CaveSpring_1.Add(new SpriteObject(Textures["Art/Cave/spring_1"]));
                CaveSpring_2.Add(new SpriteObject(Textures["Art/Cave/spring_2"]));
                CachedGroundSpikes.Add(new GroundSpike(Textures["Art/levels/spikes"]));

                IceBlocks.Add(new SpriteObject(Textures["Art/Ice/spike"]));
            }
            // Star pool shared by both SpawnStarBurst overloads.
            for (i = 0; i < 150; i++)
            {
                BurstStars.Add(new SpriteObject(Textures["Art/levels/star"]));
            }
            // Sixty of each: bonus balls, floating platforms, clouds, mountains and cave and ice
            // backdrop pieces.
            for (i = 0; i < 60; i++)
            {
                BonusBalls.Add(new SpriteObject(Textures["Art/levels/bonus_ball_2"]));

                // Ridable platforms use the same platform textures the editor palette assigns to
                // the rising, cycling and ridable types.
                CaveFloatingPlatforms.Add(new RidablePlatform(Textures["Art/cave/cave_platform"]));
                IceFloatingPlatforms.Add(new RidablePlatform(Textures["Art/ice/ice_platform"]));
                GrassFloatingPlatforms.Add(new RidablePlatform(Textures["Art/levels/grass_platform"]));

                GrassCloudsSmall.Add(new SpriteObject(Textures["Art/levels/grass_cloud_small"]));
                GrassCloudsMedium.Add(new SpriteObject(Textures["Art/levels/grass_cloud_medium"]));
                GrassCloudsLarge.Add(new SpriteObject(Textures["Art/levels/grass_cloud_large"]));

                GrassBackgroundMountain_1.Add(new SpriteObject(Textures["Art/levels/grass_background_mountain_01"]));
                GrassBackgroundMountain_2.Add(new SpriteObject(Textures["Art/levels/grass_background_mountain_02"]));
                GrassBackgroundMountain_3.Add(new SpriteObject(Textures["Art/levels/grass_background_mountain_03"]));

                CaveStalactites_1.Add(new SpriteObject(Textures["Art/Cave/stalac_1"]));
                CaveStalactites_2.Add(new SpriteObject(Textures["Art/Cave/stalac_2"]));
                CaveStalactites_3.Add(new SpriteObject(Textures["Art/Cave/stalac_3"]));
                CaveStalactites_4.Add(new SpriteObject(Textures["Art/Cave/stalac_4"]));

                CaveBackgroundFrontLeft.Add(new SpriteObject(Textures["Art/Cave/front_left"]));
                CaveBackgroundFrontMiddle.Add(new SpriteObject(Textures["Art/Cave/front_middle"]));
                CaveBackgroundFrontRight.Add(new SpriteObject(Textures["Art/Cave/front_right"]));
                CaveBackgroundBackLeft.Add(new SpriteObject(Textures["Art/Cave/back_left"]));
                CaveBackgroundBackMiddle.Add(new SpriteObject(Textures["Art/Cave/back_middle"]));
                CaveBackgroundBackRight.Add(new SpriteObject(Textures["Art/Cave/back_right"]));

                IceIcicleDownShort.Add(new DropSpike(Textures["Art/Ice/icicle_down"], GameConstants.LevelObjects.DropSpikeShort));
                IceIcicleDownMedium.Add(new DropSpike(Textures["Art/Ice/icicle_down"], GameConstants.LevelObjects.DropSpikeMedium));
                IceIcicleDownLong.Add(new DropSpike(Textures["Art/Ice/icicle_down"], GameConstants.LevelObjects.DropSpikeLong));

                IceIcicleUp.Add(new SpriteObject(Textures["Art/Ice/icicle_up"]));
                IceIcicles.Add(new SpriteObject(Textures["Art/Ice/icicles"]));

                IceBlockLeft.Add(new SpriteObject(Textures["Art/Ice/iceblock_left"]));
                IceBlockMiddle.Add(new SpriteObject(Textures["Art/Ice/iceblock_middle"]));
                IceBlockRight.Add(new SpriteObject(Textures["Art/Ice/iceblock_right"]));
                IceBackElements.Add(new SpriteObject(Textures["Art/Ice/iceblock_background"]));
            }

            // The texture named exit is the level's entrance and the flag is its exit, matching
            // the editor palette entries.
            SpriteObject entrance = new SpriteObject(Textures["Art/levels/exit"]);
            SpriteObject exit = new SpriteObject(Textures["Art/levels/flag"]);

            SpriteObject GrassBackground = new SpriteObject(Textures["Art/levels/grasss_background"]);
            SpriteObject CaveBackground = new SpriteObject(Textures["Art/Cave/background"]);
            SpriteObject IceBackground = new SpriteObject(Textures["Art/Ice/background"]);

            // Stored by name for the level classes; StartLevel reads ActiveLevel.Entrance and
            // ActiveLevel.Exit for spawning and finishing.
            GameObjects["Entrance"] = entrance;
            GameObjects["Exit"] = exit;

            GameObjects["GrassBackground"] = GrassBackground;
            GameObjects["CaveBackground"] = CaveBackground;
            GameObjects["IceBackground"] = IceBackground;
        }

        /// <summary>
        /// Reads LevelData.xml from the title folder, sorts the entries by stage and wraps each in
        /// a stage-specific Level. SetUpForPressStart calls it only while GrassLevels is empty, so
        /// it runs once.
        /// </summary>
        public void CreateAllLevels()
        {

            // Stage order list; appended again on every call.
            Stages.Add(GameConstants.StageType.Grass);
            Stages.Add(GameConstants.StageType.Cave);
            Stages.Add(GameConstants.StageType.Ice);


            try
            {
                // The file sits in the title's install location, not in user storage.
                string filePath = System.IO.Path.Combine(StorageContainer.TitleLocation, "LevelData.xml");
                if (System.IO.File.Exists(filePath))
                {
                    using (FileStream file = System.IO.File.Open(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(LevelDataCollection));
                        // The whole collection is replaced by what the file holds.
                        levelCollection = (LevelDataCollection)serializer.Deserialize(file);
                    }
                }
                else
                {
                    // A missing file is only traced here.
                    Trace.WriteLine("Failed to load " + filePath);
                }
            }
            catch (Exception e)
            {
                // Read or parse errors are traced and swallowed.
                Trace.WriteLine(e.ToString());
            }


            //split the collection of levels into the three different lists
            for (int i = 0; i < levelCollection.levels.Count; i++)
            {
                // Levels keep their file order within each stage; an unknown stage value is traced
                // and skipped.
                GameConstants.StageType selection = levelCollection.levels[i].stageType;
                switch (selection)
                {
                    case GameConstants.StageType.Grass:
                        Trace.WriteLine("level found of type grass");
                        dataGrassLevels.Add(levelCollection.levels[i]);
                        break;
                    case GameConstants.StageType.Cave:
                        Trace.WriteLine("level found of type cave");
                        dataCaveLevels.Add(levelCollection.levels[i]);
                        break;
                    case GameConstants.StageType.Ice:
                        Trace.WriteLine("level found of type ice");
                        dataIceLevels.Add(levelCollection.levels[i]);
                        break;
                    default:
                        Trace.WriteLine("Level type " + selection + " is invalid");
                        break;
                }
            }

            // Each Level gets its index within its own stage, its archetype, data and test id;
            // StartLevel later maps the global CurrentLevel onto these per-stage indices.
            for (int i = 0; i < dataGrassLevels.Count; i++)
            {
                Level newLevel = new GrassLevel(i, dataGrassLevels[i].archeType, dataGrassLevels[i], 
                    dataGrassLevels[i].testLevelId);
                GrassLevels.Add(newLevel);
            }

            for (int i = 0; i < dataCaveLevels.Count; i++)
            {
                Level newLevel = new CaveLevel(i, dataCaveLevels[i].archeType, dataCaveLevels[i], 
                    dataCaveLevels[i].testLevelId);
                CaveLevels.Add(newLevel);
            }

            for (int i = 0; i < dataIceLevels.Count; i++)
            {
                Level newLevel = new IceLevel(i, dataIceLevels[i].archeType, dataIceLevels[i], 
                    dataIceLevels[i].testLevelId);
                IceLevels.Add(newLevel);
            }

        }



        #region MeterNoRun Level

        /// <summary>
        /// Meter-without-run input: a press on the ground starts charging and MeterNoRunUpdate
        /// fills the meter while the button is held.
        /// </summary>
        public void MeterNoRunPushed(Buttons b)
        {
            if (b == Buttons.A)
            {
                // Only starts when no charge is running and the avatar is grounded (CheckPlatforms
                // sets Y speed to exactly 0 on landing).
                if (!JumpMeter.Visible && AvatarVelocity.Y == 0)
                {
                    JumpPower = 0;
                    JumpMeter.Visible = true;
                    MeterElapsedTime = TimeSpan.Zero;
                    // Meter centred on the avatar's X and 240 units above its feet, drawn in front
                    // at Z 90.
                    JumpMeter.Position = new Vector3(AvatarPosition.X - JumpMeter.Width / 2, AvatarPosition.Y + 240, 90);
                    JumpMeter.Total = 100;
                    JumpMeter.Current = 0;
                }

            }

        }

        /// <summary>
        /// Release launches only if the charge is still showing and the avatar is still grounded.
        /// </summary>
        public void MeterNoRunReleased(Buttons b)
        {

            
            if (b == Buttons.A)
            {
                if (JumpMeter.Visible && AvatarVelocity.Y == 0)
                {
                    JumpMeter.Visible = false;
                    // Upward speed = JumpPower / 100 × 1100, with X set to ScrollSpeed. A charge
                    // of 72 gives 792 up; a full charge gives 1100.
                    AvatarVelocity = new Vector3(ScrollSpeed, JumpPower / DepthAvatar * 1100, 0);
                }
            }
        }

        /// <summary>
        /// Per-frame step for meter levels where the avatar does not run on her own.
        /// </summary>
        public void MeterNoRunUpdate(TimeSpan dt)
        {

            // Idle pose while standing on a floating platform, running pose otherwise.
            if (CurrentlyRiding == null)
            {
                CurrentAvatar.CurrentAction = GoAvatar.AvatarState.Running;
            }
            else
            {
                CurrentAvatar.CurrentAction = GoAvatar.AvatarState.Idle;
            }
            // On the ground all motion is cleared, X included, so on this archetype the avatar
            // moves forward only while airborne after a release.
            if (AvatarVelocity.Y == 0)
            {
                AvatarVelocity = new Vector3(0, 0, 0);
            } 
            // Position moves with the old velocity before gravity updates the velocity, then
            // CheckPlatforms compares the sprite's previous position with the proposed one. Every
            // update method uses this order.
            AvatarPosition += AvatarVelocity * (float)dt.TotalSeconds;
            AvatarVelocity += AvatarAcceleration * (float)dt.TotalSeconds;
            AvatarPosition = CheckPlatforms(CurrentAvatar.Position, AvatarPosition);
            CurrentAvatar.Position = AvatarPosition;

            // Timer keeps running even without a charge; each press resets it to zero.
            MeterElapsedTime += dt;
            if (JumpMeter.Visible)
            {
                // Falling faster than 15 units per second, such as stepping off an edge, drops the
                // charge.
                if (AvatarVelocity.Y <= -15)
                {
                    
                    JumpMeter.Visible = false;

                }
                else
                {
                    JumpMeter.Position = new Vector3(AvatarPosition.X - JumpMeter.Width / 2, AvatarPosition.Y + 240, 90);
                    // Example: 0.4 seconds into a charge, |sin(0.8)| ≈ 0.717, so JumpPower ≈ 71.7
                    // and the meter shows 71.
                    JumpPower = DepthAvatar * (float)Math.Abs(Math.Sin(2 * (float)MeterElapsedTime.TotalSeconds));
                    JumpMeter.Total = 100;
                    JumpMeter.Current = (int)JumpPower;
                }

            }

            
        }

        #endregion

        #region Joust Level

        /// <summary>
        /// Joust input: A pressed while falling resets the downward speed to 10, so repeated
        /// presses keep the descent slow. It does nothing while rising or grounded.
        /// </summary>
        public void JoustPushed(Buttons b)
        {
            if (b == Buttons.A && AvatarVelocity.Y < 0)
            {
                AvatarVelocity = new Vector3(AvatarVelocity.X, -10, 0);
            }

        }

        /// <summary>
        /// Per-frame step for joust levels.
        /// </summary>
        public void JoustUpdate(TimeSpan dt)
        {
            CurrentAvatar.CurrentAction = GoAvatar.AvatarState.Running;
            AvatarPosition += AvatarVelocity * (float)dt.TotalSeconds;
            // Gravity counts twice here; with the start acceleration of -1800 that is 3600 units
            // per second squared. Fall and Spring levels do the same.
            AvatarVelocity += 2 * AvatarAcceleration * (float)dt.TotalSeconds;
            AvatarPosition = CheckPlatforms(CurrentAvatar.Position, AvatarPosition);
            CurrentAvatar.Position = AvatarPosition;

           

        }


        

        #endregion

        #region Fall Level

        /// <summary>
        /// Looks one unit below the feet for platforms whose X range covers the avatar and whose
        /// top is at or above that point and within 87 units. Each match goes into IgnoreCollisions
        /// once, so CheckPlatforms lets the avatar fall through it.
        /// </summary>
        public void MarkPlatformToFall()
        {
            // Uses the sprite position from the last frame, not AvatarPosition.
            Vector3 pos = CurrentAvatar.Position;
            Vector3 checkPosition = pos + new Vector3(0, -1, 0);
            for (int i = 0; i < ActiveLevel.ActivePlatforms.Count; i++)
            {
                SpriteObject p = ActiveLevel.ActivePlatforms[i];
                // The 87-unit band is a little deeper than CheckPlatforms' 84-unit landing band,
                // so a platform she is standing on is always inside it.
                if ((checkPosition.X >= p.Position.X)
                    && (checkPosition.X <= p.Position.X + p.Width)
                    && (checkPosition.Y <= p.Position.Y)
                    && (checkPosition.Y >= p.Position.Y - 87)
                    && (IgnoreCollisions.Contains(p) == false))
                {
                    IgnoreCollisions.Add(p);
                }
            }
            }

        /// <summary>
        /// Fall input: pressing A on the ground drops the platform beneath.
        /// </summary>
        public void FallPushed(Buttons b)
        {
            // Only when grounded, so a press in mid-air has no effect.
            if (b == Buttons.A && AvatarVelocity.Y == 0)
            {
                //let the platform below her fall away
                MarkPlatformToFall();

                        
            }

        }

        /// <summary>
        /// Per-frame step for fall levels, with doubled gravity.
        /// </summary>
        public void FallUpdate(TimeSpan dt)
        {
            CurrentAvatar.CurrentAction = GoAvatar.AvatarState.Running;
            AvatarPosition += AvatarVelocity * (float)dt.TotalSeconds;
            AvatarVelocity += 2 * AvatarAcceleration * (float)dt.TotalSeconds;
            AvatarPosition = CheckPlatforms(CurrentAvatar.Position, AvatarPosition);
            CurrentAvatar.Position = AvatarPosition;

            

        }

        #endregion

        #region Crawl Level

        /// <summary>
        /// Crawl input: starts a crawl of DuckTime seconds. A press during a crawl is ignored, so
        /// holding or repeating does not extend it.
        /// </summary>
        public void DuckPushed(Buttons b)
        {

            if (DuckTimer <= TimeSpan.Zero)
            {
                DuckTimer = TimeSpan.FromSeconds(DuckTime);
            }
        }

        /// <summary>
        /// Per-frame step for crawl levels; nothing moves while the level is starting, dead or
        /// complete.
        /// </summary>
        public void DuckUpdate(TimeSpan dt)
        {
            if (CurrentLevelState == GameConstants.LevelState.Playing)
            {
                GamePadState State = XnaGame.XnaGame.InputManager.GetGamePadState(ChosenPlayer);

                // While crawling, CheckBlocks also halves the avatar's height, which lets her pass
                // under low blocks.
                if (DuckTimer > TimeSpan.Zero)
                {
                    CurrentAvatar.CurrentAction = GoAvatar.AvatarState.Crawling;
                    // Crawl speed is half ScrollSpeed, 200 with the default 400, with the vertical
                    // speed kept.
                    AvatarVelocity = ScrollSpeed / 2 * new Vector3(1, 0, 0) + new Vector3(0, AvatarVelocity.Y, 0);
                    DuckTimer -= dt;
                }
                else
                {
                    CurrentAvatar.CurrentAction = GoAvatar.AvatarState.Running;
                    // Back to full running speed once the crawl timer runs out.
                    AvatarVelocity = ScrollSpeed * new Vector3(1, 0, 0) + new Vector3(0, AvatarVelocity.Y, 0);

                }
                // Same integrate, clamp and copy order as the other update methods.
                AvatarPosition += AvatarVelocity * (float)dt.TotalSeconds;
                AvatarVelocity += AvatarAcceleration * (float)dt.TotalSeconds;
                AvatarPosition = CheckPlatforms(CurrentAvatar.Position, AvatarPosition);
                CurrentAvatar.Position = AvatarPosition;
            }

            

        }

        #endregion

        #region StopAndGo Level

        /// <summary>
        /// Stop-and-go input is read by polling the held button in StopAndGoUpdate, so this press
        /// handler takes no action.
        /// </summary>
        public void StopAndGoPushed(Buttons b)
        {
            if (b == Buttons.A)
            {
                if (AvatarVelocity.Y == 0)
                {

                }
            }

        }

        /// <summary>
        /// Per-frame step for stop-and-go levels.
        /// </summary>
        public void StopAndGoUpdate(TimeSpan dt)
        {

            // Skipped while the avatar is hidden, so she stays put during the 1.25-second respawn
            // delay that DelayedReset sets up.
            if (CurrentAvatar.Visible)
            {
                GamePadState State = XnaGame.XnaGame.InputManager.GetGamePadState(ChosenPlayer);

                // Holding A stops horizontal motion; releasing it runs at ScrollSpeed. Vertical
                // speed is kept either way, so gravity still applies.
                if (State.IsButtonDown(Buttons.A))
                {
                    CurrentAvatar.CurrentAction = GoAvatar.AvatarState.Idle;
                    AvatarVelocity = Vector3.Zero + new Vector3(0, AvatarVelocity.Y, 0);
                }
                else
                {
                    CurrentAvatar.CurrentAction = GoAvatar.AvatarState.Running;
                    AvatarVelocity = ScrollSpeed * new Vector3(1, 0, 0) + new Vector3(0, AvatarVelocity.Y, 0);

                }
                // Only counted down here.
                StoppedTimer -= dt;

                // Same integrate, clamp and copy order as the other update methods.
                AvatarPosition += AvatarVelocity * (float)dt.TotalSeconds;
                AvatarVelocity += AvatarAcceleration * (float)dt.TotalSeconds;
                AvatarPosition = CheckPlatforms(CurrentAvatar.Position, AvatarPosition);
                CurrentAvatar.Position = AvatarPosition;
            }

        }

        #endregion

        #region Rider Level

        /// <summary>
        /// Rider input: while on a platform, pressing A sets an upward acceleration of 700 and
        /// releasing sets -500, so holding the button steers the ride's height.
        /// </summary>
        public void RiderPushed(Buttons b)
        {
            if (b == Buttons.A)
            {
                // Ignored off a platform, where RiderUpdate resets acceleration to plain gravity
                // every frame.
                if (CurrentlyRiding != null)
                {
                    AvatarAcceleration = new Vector3(0, 700, 0);
                }
            }

        }

        

        /// <summary>
        /// Releasing A on a platform turns the ride's acceleration downward.
        /// </summary>
        public void RiderReleased(Buttons b)
        {
            if (b == Buttons.A)
            {
                if (CurrentlyRiding != null)
                {
                    AvatarAcceleration = new Vector3(0, -500, 0);
                }
            }
        }


        public void RiderFail()
        {
            
        }

        /// <summary>
        /// Per-frame step for rider levels, with two modes: carried on a started platform, or
        /// falling and running freely.
        /// </summary>
        public void RiderUpdate(TimeSpan dt)
        {
            // Ride mode: platform and avatar move by the same velocity each frame so she stays on
            // it, and CheckPlatforms is not called.
            if (CurrentlyRiding != null && CurrentlyRiding.RidingState == RidablePlatform.RideState.Started)
            {

                
                CurrentAvatar.CurrentAction = GoAvatar.AvatarState.Idle;
                // Moving the platform by the avatar's velocity is what makes button input steer
                // the platform itself.
                CurrentlyRiding.Position += AvatarVelocity * (float)dt.TotalSeconds;
                AvatarPosition += AvatarVelocity * (float)dt.TotalSeconds;
                

                AvatarVelocity += AvatarAcceleration * (float)dt.TotalSeconds;
                CurrentAvatar.Position = AvatarPosition;
                

                // Ride end: with OriginalPosition.X at 1000 and the default stop of 4200, the
                // platform is clamped at X 5200 and marked Finished, so the free branch takes over
                // on the next frame.
                if (CurrentlyRiding.Position.X >= CurrentlyRiding.OriginalPosition.X + PlatFormRiderStop)
                {
                    
                    CurrentlyRiding.Position = new Vector3(CurrentlyRiding.OriginalPosition.X + PlatFormRiderStop,CurrentlyRiding.Position.Y,CurrentlyRiding.Position.Z);
                    CurrentlyRiding.RidingState = RidablePlatform.RideState.Finished;
                }

                // Rising to Y -20 or higher, near the top of the screen, while riding counts as a
                // death.
                if (AvatarPosition.Y >= -20)
                {
                    GameOver();   
                }
            }
            else
            {
                // Free mode: gravity -1300 is written every frame, replacing any acceleration left
                // from the ride.
                AvatarAcceleration = new Vector3(0, -1300, 0);
                CurrentAvatar.CurrentAction = GoAvatar.AvatarState.Running;
                AvatarPosition += AvatarVelocity * (float)dt.TotalSeconds;
                AvatarVelocity += AvatarAcceleration * (float)dt.TotalSeconds;

                // CheckPlatforms can land her on another ridable platform, which starts a new ride
                // through LandedOnPlatform.
                AvatarPosition = CheckPlatforms(CurrentAvatar.Position, AvatarPosition);
                CurrentAvatar.Position = AvatarPosition;
            }

        }

        #endregion

        #region MeterJump Level

        /// <summary>
        /// Same charge start as MeterNoRunPushed.
        /// </summary>
        public void MeterJumpPushed(Buttons b)
        {
            if (b == Buttons.A)
            {
                // Requires no charge in progress and the avatar grounded.
                if (!JumpMeter.Visible && AvatarVelocity.Y == 0)
                {
                    JumpPower = 0;
                    JumpMeter.Visible = true;
                    MeterElapsedTime = TimeSpan.Zero;
                    JumpMeter.Position = new Vector3(AvatarPosition.X - JumpMeter.Width / 2, AvatarPosition.Y + 240, 90);
                    JumpMeter.Total = 100;
                    JumpMeter.Current = 0;
                }

            }

        }

        /// <summary>
        /// Release launches only if the charge is showing and the avatar is grounded.
        /// </summary>
        public void MeterJumpReleased(Buttons b)
        {

            if (b == Buttons.A)
            {
                if (JumpMeter.Visible && AvatarVelocity.Y == 0)
                {
                    JumpMeter.Visible = false;
                    // Upward speed = JumpPower / 100 × MeterJumpHeight, which is 1100 by default
                    // and 1250 on grass level 9, so a charge of 50 gives 550 or 625.
                    AvatarVelocity = new Vector3(ScrollSpeed, JumpPower / DepthAvatar * MeterJumpHeight, 0);
                }
            }
        }

        /// <summary>
        /// Per-frame step for meter-jump levels. Unlike MeterNoRunUpdate it keeps horizontal speed
        /// on the ground, so the avatar runs while charging; landing on a floating platform zeroes
        /// her speed in LandedOnPlatform instead.
        /// </summary>
        public void MeterJumpUpdate(TimeSpan dt)
        {


            if (CurrentlyRiding == null)
            {
                CurrentAvatar.CurrentAction = GoAvatar.AvatarState.Running;
            }
            else
            {
                CurrentAvatar.CurrentAction = GoAvatar.AvatarState.Idle;
            }

            // Same integrate, clamp and copy order as the other update methods.
            AvatarPosition += AvatarVelocity * (float)dt.TotalSeconds;
            AvatarVelocity += AvatarAcceleration * (float)dt.TotalSeconds;
            AvatarPosition = CheckPlatforms(CurrentAvatar.Position, AvatarPosition);
            CurrentAvatar.Position = AvatarPosition;

            MeterElapsedTime += dt;

            // Meter follows the avatar while charging and is dropped once she falls faster than 15
            // units per second.
            if (JumpMeter.Visible)
            {
                if (AvatarVelocity.Y <= -15)
                {
                    JumpMeter.Visible = false;
                }
                else
                {
                    JumpMeter.Position = new Vector3(AvatarPosition.X - JumpMeter.Width / 2, AvatarPosition.Y + 240, 90);
                    // Same sine charge as MeterNoRunUpdate: 0.4 seconds in gives about 71.
                    JumpPower = DepthAvatar * (float)Math.Abs(Math.Sin(2 * (float)MeterElapsedTime.TotalSeconds));
                    JumpMeter.Total = 100;
                    JumpMeter.Current = (int)JumpPower;
                }

            }
        }



        #endregion

        #region Speedpump Level

        /// <summary>
        /// Speed-pump input: each press on the ground adds 40 to forward speed.
        /// </summary>
        public void SpeedPumpPushed(Buttons b)
        {
            if (b == Buttons.A)
            {
                

                // Presses in the air are ignored.
                if (AvatarVelocity.Y == 0)
                {
                    AvatarVelocity += new Vector3(40, 0, 0);
                }
            }
        }

        

        /// <summary>
        /// Per-frame step for speed-pump levels. StartLevel and GameOver set X speed to 0 and X
        /// acceleration to -100, so speed drains by 100 per second: from 200 the avatar stops after
        /// 2 seconds.
        /// </summary>
        public void SpeedPumpUpdate(TimeSpan dt)
        {

            // Integration runs before the clamp below, so a single frame can carry a small
            // negative X speed into the position.
            AvatarPosition += AvatarVelocity * (float)dt.TotalSeconds;
            AvatarVelocity += AvatarAcceleration * (float)dt.TotalSeconds;
            CurrentAvatar.CurrentAction = GoAvatar.AvatarState.Running;
            // At zero or below, X speed is held at zero and the avatar idles until pumped again.
            if (AvatarVelocity.X <= 0)
            {
                AvatarVelocity = new Vector3(0, AvatarVelocity.Y, 0);
                CurrentAvatar.CurrentAction = GoAvatar.AvatarState.Idle;
            }
            AvatarPosition = CheckPlatforms(CurrentAvatar.Position, AvatarPosition);
            CurrentAvatar.Position = AvatarPosition;
            
        }

        #endregion

        #region Spring Level

        /// <summary>
        /// Spring input: a press on the ground tests for a springboard under her right away.
        /// </summary>
        public void SpringPushed(Buttons b)
        {
            if (b == Buttons.A)
            {
                // Grounded only. Update skips the per-frame springboard check on this archetype,
                // so on Spring levels boards fire only through this press.
                if (AvatarVelocity.Y == 0)
                {
                    // The zero time step is unused by CheckSpringBoards; the check depends only on
                    // the avatar's current position.
                    CheckSpringBoards(TimeSpan.Zero);
                }
            }

        }

        /// <summary>
        /// Per-frame step for spring levels, with doubled gravity.
        /// </summary>
        public void SpringUpdate(TimeSpan dt)
        {
            CurrentAvatar.CurrentAction = GoAvatar.AvatarState.Running;
            AvatarPosition += AvatarVelocity * (float)dt.TotalSeconds;
            AvatarVelocity += 2*AvatarAcceleration * (float)dt.TotalSeconds;
            AvatarPosition = CheckPlatforms(CurrentAvatar.Position, AvatarPosition);
            CurrentAvatar.Position = AvatarPosition;
           
        }

        #endregion


        #region Jump Level

        /// <summary>
        /// Jump input.
        /// </summary>
        public void JumpPushed(Buttons b)
        {
            if (b == Buttons.A)
            {

                // Jumps from the ground or from any platform she is riding, so a rider can leap
                // from a platform that is moving vertically.
                if (AvatarVelocity.Y == 0 || CurrentlyRiding != null)
                {
                    // With the start gravity of -1800, 800 up peaks after about 0.44 seconds at
                    // 800² / 3600 ≈ 178 units. The editor tracer flies the same arc.
                    AvatarVelocity = new Vector3(AvatarVelocity.X, 800, 0);
                    // A fresh cue is fetched for every jump so overlapping jumps do not cut each
                    // other off.
                    Cue c = XnaGame.XnaGame.GameSoundBank.GetCue("Jump");
                    c.Play();
                }



            }

        }

        

        /// <summary>
        /// Per-frame step for plain jump levels.
        /// </summary>
        public void JumpUpdate(TimeSpan dt)
        {
            CurrentAvatar.CurrentAction = GoAvatar.AvatarState.Running;
            AvatarPosition += AvatarVelocity * (float)dt.TotalSeconds;
            AvatarVelocity += AvatarAcceleration * (float)dt.TotalSeconds;
            AvatarPosition = CheckPlatforms(CurrentAvatar.Position, AvatarPosition);
            CurrentAvatar.Position = AvatarPosition;

            

        }

        #endregion

        #region Overrides

        /// <summary>
        /// Any sign-out tears the game back down to the press-start screen before the base class
        /// handles it.
        /// </summary>
        protected override void PlayerSignedOut(object sender, SignedOutEventArgs args)
        {
            
            // Runs before the base call so the scene no longer shows the departed player's avatar.
            SetUpForPressStart();
            base.PlayerSignedOut(sender, args);
        }

        protected override void PlayerSignedIn(object sender, SignedInEventArgs args)
        {
            // Builds the gamer's avatar and stores it under the controller index; a new sign-in on
            // the same controller replaces the old avatar.
            int idx = (int)args.Gamer.PlayerIndex;
            _goAvatars[idx] = new GoAvatar(args.Gamer.Avatar, args.Gamer.PlayerIndex);

            base.PlayerSignedIn(sender, args);
        }

        /// <summary>
        /// Menu music starts on the first drawn frame, looping at low volume.
        /// </summary>
        protected override void OnFirstRender()
        {
            MediaPlayer.Play(MenuBackGroundMusic);
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Volume = 0.09f;
            base.OnFirstRender();
        }

        #endregion

        /// <summary>
        /// Saves the score table as XML in the storage container.
        /// </summary>
        protected void SaveGameData()
        {
            // Needs a valid storage device and is skipped from the main menu, so DisplayHighScores
            // called there does not write.
            if (StorageManager.MemoryUnitValid && GameState != XnaGame.XnaGame.PlayState.BasicMenu)
            {
                StorageManager.OpenStorageContainer();
                // The current run is merged into the table before writing, so every save includes
                // this run's result.
                InsertScore();
               

                try
                {
                    string filePath = StorageManager.FilePath;
                    // OpenWrite opens an existing file without truncating it.
                    using (FileStream file = File.OpenWrite(filePath))
                    {
                        // Rewind and truncate to zero so a shorter XML body does not leave old
                        // bytes at the end.
                        file.Seek(0, SeekOrigin.Begin);
                        file.SetLength(0);
                        XmlSerializer serializer = new XmlSerializer(typeof(HighScoreData));
                        serializer.Serialize(file, HighScoresList);
                    }

                }
                catch (Exception e)
                {

                    // Write errors are traced and swallowed; the table stays in memory.
                    Trace.WriteLine(e.ToString());
                }
            }
        }

        /// <summary>
        /// Loads the score table, falling back to defaults.
        /// </summary>
        protected void LoadGameData()
        {
            // Defaults go in first, so the table is complete when there is no device, no file or a
            // parse error.
            LoadDefaultScoresList();
            if (StorageManager.MemoryUnitValid)
            {
                StorageManager.OpenStorageContainer();

                try
                {
                    string filePath = StorageManager.FilePath;
                    // OpenOrCreate with read access only runs after the existence check, so it
                    // never creates the file here.
                    if(System.IO.File.Exists(filePath))
                    {
                        using (FileStream file = System.IO.File.Open(filePath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Read))
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(HighScoreData));
                            // Deserialization replaces the whole HighScoreData object.
                            HighScoresList = (HighScoreData)serializer.Deserialize(file);
                        }
                    }
                    else
                    {
                        // No file yet: defaults stand.
                        LoadDefaultScoresList();
                    }
                }
                catch (Exception e)
                {
                    // A corrupt or unreadable file is traced and replaced by defaults in memory.
                    Trace.WriteLine(e.ToString());
                    LoadDefaultScoresList();
                    
                }
            }
        }

        /// <summary>
        /// Resets every slot of the table.
        /// </summary>
        public void LoadDefaultScoresList()
        {
            // Each slot starts as Guest with 50 attempts, level i + 1 and no balls, so a level
            // finished in under 50 attempts takes its slot.
            for (int i = 0; i < HighScoresList.Count; i++)
            {
                HighScoresList.PlayerName[i] = "Guest";
                HighScoresList.Score[i] = 50;
                HighScoresList.Level[i] = i + 1;
                HighScoresList.CustomData[i] = 0;
            }
        }

        /// <summary>
        /// Puts this run into the table when it beats the stored best for the level just finished.
        /// </summary>
        public void InsertScore()
        {
            // Cleared first, so the flag only reports this call.
            LastScoreInsert = -1;
            // Slot CurrentLevel - 2, because DoLevelCompleteFirst has already added one: finishing
            // level 1 leaves CurrentLevel at 2 and uses slot 0. Only a strictly lower attempt
            // count replaces the entry, so a tie keeps the earlier name.
            if (Attempts < HighScoresList.Score[CurrentLevel - 2])
            {
                string name = "";
                // Name comes from the chosen player's gamertag.
                name = SignedInGamer.SignedInGamers[ChosenPlayer].Gamertag;
                // Names longer than 14 characters are cut to 14.
                if (name.Length > 14)
                {
                    name = name.Substring(0, 14);
                }
                // Attempts, name, the current CurrentLevel value and balls are written together so
                // the four arrays stay aligned.
                HighScoresList.Score[CurrentLevel - 2] = Attempts;
                HighScoresList.PlayerName[CurrentLevel - 2] = name;
                HighScoresList.Level[CurrentLevel - 2] = CurrentLevel;
                HighScoresList.CustomData[CurrentLevel - 2] = CollectedBalls;
                // Signals the callers to show the new-score banner.
                LastScoreInsert = 0;
            }

        }

        /// <summary>
        /// Runs once the player picks a storage device after a request.
        /// </summary>
        public override void OnMemoryUnitSelected()
        {
            // Outside play the request came from the High Scores menu choice, so the table is
            // shown.
            if (GameState != XnaGame.XnaGame.PlayState.Playing)
            {
                DisplayHighScores();
               

            }
            else
            {
                // During play the request came from TurnOnScores at level end: load, merge, save
                // and flag a new best, the same steps TurnOnScores takes when a device already
                // exists.
                LoadGameData();
                SaveGameData();
                // A zero means InsertScore accepted this run.
                if (LastScoreInsert == 0)
                {
                    ((LevelCompleteDialog)GameObjects["LevelComplete"]).HasNewScore = true;
                    (GameObjects["LevelComplete"] as LevelCompleteDialog).NewScore();
                }
                
            }
            // Base handling runs after the game's own reaction.
            base.OnMemoryUnitSelected();
        }

        /// <summary>
        /// Shows the score screen over a translucent layer.
        /// </summary>
        public void DisplayHighScores()
        {
            // Load fills the table; the save that follows writes only outside BasicMenu.
            LoadGameData();
            SaveGameData();
            (GameObjects["HighScoresDialog"] as HighScoresDialog).PopIn(SceneRoot);
            (GameObjects["HighScoresDialog"] as HighScoresDialog).RunAction(XnaGame.Actions.CallBackAction.Create(TurnOnHighScoreNames));
            // Remove and re-add moves PunchOut to the end of SceneRoot's children.
            PunchOut.RemoveFromParent();
            SceneRoot.AddChild(PunchOut);
            PunchOut.Visible = true;
            // From the main menu the menu is taken off so it does not show under the scores.
            if (GameState == PlayState.BasicMenu)
            {
                GameObjects["MainMenu"].RemoveFromParent();
            }
            // Update then pages the table and ButtonPushed routes input to the score dialog.
            GameState = PlayState.HighScore;
        }

        /// <summary>
        /// build the scene graph for when were sitting at press start
        /// </summary>
        public void SetUpForPressStart()
        {
            // Clears every avatar first so none is left on screen after a sign-out.
            if (CurrentAvatar != null)
            {
                CurrentAvatar.RemoveFromParent();
            }

            // Any signed-in avatar may have been added to the menu, so all slots are cleared.
            for (int i = 0; i < _goAvatars.Length; i++)
            {
                if (_goAvatars[i] != null)
                {
                    _goAvatars[i].RemoveFromParent();
                }
            }


            // Every menu and dialog is detached, so none carries over from the screen being left.
            GameObjects["GiveAway"].RemoveFromParent();
            GameObjects["Upsell"].RemoveFromParent();
            // Positions are reset because the start animation moved these pieces.
            GameObjects["PressStartBack"].Position = new Vector3(0, 0, -1010);
            GameObjects["MainMenuBackDrop"].Position = new Vector3(0, -1080, -1050);
            GameObjects["Logo"].Position = new Vector3(483, -141, DepthMenu);
            GameObjects["Logo"].RemoveFromParent();
            GameObjects["PressStart"].RemoveFromParent();
            GameObjects["ScalingText"].RemoveFromParent();
            GameObjects["PressStartBack"].RemoveFromParent();
            GameObjects["MainMenuLogo"].RemoveFromParent();
            GameObjects["MainMenuBackDrop"].RemoveFromParent();
            GameObjects["MainMenu"].RemoveFromParent();
            GameObjects["PauseMenu"].RemoveFromParent();
            GameObjects["LevelComplete"].RemoveFromParent();
            GameObjects["EditorLevelSelect"].RemoveFromParent();
            GameObjects["InstructionsDialog"].RemoveFromParent();
            GameObjects["HighScoresDialog"].RemoveFromParent();
            PunchOut.RemoveFromParent();
           

            // A level may still be built when a sign-out arrives mid-play.
            if (ActiveLevel != null)
            {
                ActiveLevel.destroyLevel();
            }

            // Add order sets draw order, as the trailing comments note.
            SceneRoot.AddChild(GameObjects["Logo"]);
            SceneRoot.AddChild(GameObjects["PressStart"]);
            SceneRoot.AddChild(GameObjects["ScalingText"]); //intentional back ground has to come after
            SceneRoot.AddChild(GameObjects["PressStartBack"]);
            SceneRoot.AddChild(GameObjects["MainMenuBackDrop"]); //again backdrop has to come after

            // Set before CreateAllLevels so the screen state is correct while level data loads.
            GameState = PlayState.PressStart;

            // Level data loads on the first visit only; GrassLevels is still empty until
            // CreateAllLevels has run.
            if (GrassLevels.Count == 0)
            {
                CreateAllLevels();
            }
            // Set again after loading, leaving the game at the press-start screen.
            GameState = PlayState.PressStart;

        }

        /// <summary>
        /// Returns to the main menu from anywhere, discarding the level and everything attached to
        /// the scene.
        /// </summary>
        public void QuitToMenu()
        {
            // The avatar is detached before the level that holds it is destroyed.
            if (CurrentAvatar != null)
            {
                CurrentAvatar.RemoveFromParent();
            }
            if (ActiveLevel != null)
            {
                ActiveLevel.destroyLevel();
            }
            // Clearing children and actions on both roots removes stars, tracers and timed
            // callbacks that could otherwise fire after leaving.
            if (LevelRoot != null)
            {
                LevelRoot.Children.Clear();
                LevelRoot.KillAllActions();
            }
            if (SceneRoot != null)
            {
                SceneRoot.Children.Clear();
            }
            // Every named object loses its actions and parent, so pending pop-ins or callbacks
            // from the old screen cannot run.
            foreach (KeyValuePair<string, GameObject> pair in GameObjects)
            {
                pair.Value.KillAllActions();
                pair.Value.RemoveFromParent();
            }
            // Editor flag reset; EditorModeLevelSelected is cleared separately by the editor's
            // Back button.
            EditorMode = false;
            SetUpForMenu();
        }

        /// <summary>
        /// Detaches the menu pieces that StartLevel must not show during play.
        /// </summary>
        public void HideMenu()
        {
            GameObjects["Logo"].RemoveFromParent();
            GameObjects["MainMenu"].RemoveFromParent();
            GameObjects["PressStart"].RemoveFromParent();
            GameObjects["ScalingText"].RemoveFromParent();

        }

        /// <summary>
        /// Callback queued by the press-start scroll; builds the menu once the 1.5-second scroll
        /// ends.
        /// </summary>
        public void MenuDoneScrolling()
        {
            SetUpForMenu();
            

        }
        /// <summary>
        /// Builds the main menu scene: menu dialog, logo drop, backdrops and the chosen player's
        /// avatar running in.
        /// </summary>
        public void SetUpForMenu()
        {
            (GameObjects["MainMenu"] as MenuObject).PopIn(SceneRoot);

            // Remove before add so repeated calls never attach the same object twice.
            GameObjects["GiveAway"].RemoveFromParent();
            GameObjects["Upsell"].RemoveFromParent();
            GameObjects["MainMenuLogo"].RemoveFromParent();
            GameObjects["PressStartBack"].RemoveFromParent();
            GameObjects["MainMenuBackDrop"].RemoveFromParent();

            
            // Add order sets draw order, as the trailing comments note.
            SceneRoot.AddChild(GameObjects["MainMenuLogo"]);
            SceneRoot.AddChild(GameObjects["PressStartBack"]); //intentional back ground has to come after
            SceneRoot.AddChild(GameObjects["MainMenuBackDrop"]); //again backdrop has to come after

            // Press-start panel parked 1080 units above, with the menu backdrop in view.
            GameObjects["PressStartBack"].Position = new Vector3(0, 1080, -1010);
            GameObjects["MainMenuBackDrop"].Position = new Vector3(0, 0, -1050);

            // Old actions are killed so a second call does not stack another drop animation.
            GameObjects["MainMenuLogo"].KillAllActions();
            GameObjects["MainMenuLogo"].Position = new Vector3(70, 300, DepthMenu);
            // Logo starts at Y 300 and is given MoveTo steps to -110, -90 and -100 over 0.3, 0.1
            // and 0.1 seconds, ending at -100.
            GameObjects["MainMenuLogo"].RunAction(MoveTo.Create(new Vector3(70, -110, DepthMenu), TimeSpan.FromSeconds(0.3)));
            GameObjects["MainMenuLogo"].RunAction(MoveTo.Create(new Vector3(70, -90, DepthMenu), TimeSpan.FromSeconds(0.1)));
            GameObjects["MainMenuLogo"].RunAction(MoveTo.Create(new Vector3(70, -100, DepthMenu), TimeSpan.FromSeconds(0.1)));
            GameObjects["MainMenuLogo"].Visible = true;

            // The meter belongs to the level, not the menu.
            JumpMeter.RemoveFromParent();

            // The chosen player's avatar must exist, which PlayerSignedIn ensures for any player
            // who pressed Start while signed in.
            GoAvatar Avatar = _goAvatars[(int)ChosenPlayer];
            Avatar.RemoveFromParent();
            SceneRoot.AddChild(Avatar);
            // Menu scale is 175 against 100 in play; she runs in from X 2100 to 1540.
            Avatar.Scale = new Vector3(175, 175, 175);
            Avatar.Position = new Vector3(2100, -650, DepthMenu);
            Avatar.RunTo(new Vector3(1540, -650, DepthMenu));
            Avatar.Visible = true;
            GameState = PlayState.BasicMenu;

            // Resumes music left paused by a pause during play.
            if (MediaPlayer.State == MediaState.Paused)
            {
                MediaPlayer.Resume();
            }
        }


        /// <summary>
        /// Refreshes the HUD every frame after the game update.
        /// </summary>
        public void UpdateHud(TimeSpan dt)
        {
            // Turns raw progress into points, 5 per whole 500: a PartialScore of 1210 adds 10
            // points and leaves 210. A value of exactly 500 stays partial until it passes 500.
            while (PartialScore > 500)
            {
                Score += 5;
                PartialScore -= 500;
            }
            // The attempts text is rebuilt only when the count changes, or on the first call.
            if ((LastAttempts == -1) || (LastAttempts != Attempts))
            {
                // Counts of 499 and up map to 500, whose slot 499 holds the fixed text; 498 gives
                // slot 497.
                int attempt = Attempts;
                if (attempt >= 499)
                {
                    attempt = 500;
                }
                ScoreSprite.Text = ScoreStringLookUp[attempt - 1];
                LastAttempts = Attempts;
                // Right-aligned so its right edge sits at X 1900 whatever the text width.
                ScoreSprite.Position = new Vector3(1900 - ScoreSprite.Width, 5, 0);
            }

            // Level text reads slot CurrentLevel directly, so CurrentLevel must stay under 50.
            if ((LastLevelText == -1) || (LastLevelText != CurrentLevel))
            {
                LevelSprite.Text = LevelStringLookUp[CurrentLevel];
                LevelSprite.Position = new Vector3(20 , 5, 0);
                LastLevelText = CurrentLevel;
            }

            // Black HUD text on ice stages, white everywhere else.
            if (CurrentStage == GameConstants.StageType.Ice)
            {
                LevelSprite.Color = Color.Black;
                ScoreSprite.Color = Color.Black;
            }
            else
            {
                LevelSprite.Color = Color.White;
                ScoreSprite.Color = Color.White;
            }

            // Dialogs and PunchOut are placed every frame relative to SceneRoot's X.
            GameObject LevelComplete = GameObjects["LevelComplete"];
            // With SceneRoot at -960 the complete dialog sits at X 960 + 960 - 1000 = 920.
            LevelComplete.Position = new Vector3(960 - SceneRoot.Position.X - 1000, -535, -10);

            GameObject PauseMenu = GameObjects["PauseMenu"];
            // With SceneRoot at -960 the pause menu sits at X 960.
            PauseMenu.Position = new Vector3(0 - SceneRoot.Position.X, -535, -10);

            // PunchOut lands at X 0, a little in front of the dialogs' Z of -100.
            PunchOut.Position = new Vector3(0 - SceneRoot.Position.X - 960, 0, -110);

        }

        /// <summary>
        /// Checks collision with the blocks
        /// </summary>
        /// <param name="dt"></param>
        public void CheckBlocks(TimeSpan dt)
        {
            // Treats the avatar as a vertical line at her X, from the feet (pp.Y) to the head
            // (pp.Y + Scale.Y, 100 at play scale). A hit needs her X strictly inside the block and
            // either end strictly inside its height; a block lying wholly between feet and head,
            // with neither end inside it, is not counted. The first hit plays a sound, calls
            // GameOver and stops.
            Vector3 pp = CurrentAvatar.Position;
            for (int i = 0; i < ActiveLevel.ActiveBlocks.Count; i++)
            {
                SpriteObject sprite = ActiveLevel.ActiveBlocks[i];
                float x0 = pp.X;
                float x1 = pp.X;

                // Head height halves while crawling, 50 instead of 100, which is how ducking
                // clears low blocks.
                float y0 = pp.Y + CurrentAvatar.Scale.Y;
                if (CurrentAvatar.CurrentAction == GoAvatar.AvatarState.Crawling)
                {
                    y0 = pp.Y + CurrentAvatar.Scale.Y / 2;
                }
                float y1 = pp.Y;
                
                // Blocks hang down from Position.Y by Height, since Y grows upward.
                float bx0 = sprite.Position.X;
                float bx1 = sprite.Position.X + sprite.Width;
                float by1 = sprite.Position.Y;
                float by0 = sprite.Position.Y - sprite.Height;
                // Both X tests use the same avatar X, so width plays no part.
                if ((x0 > bx0 && x0 < bx1) || (x1 > bx0 && x1 < bx1))
                {
                    if ((y0 < by1 && y0 > by0) || (y1 < by1 && y1 > by0))
                    {

                        // A fresh cue per hit.
                        Cue c = XnaGame.XnaGame.GameSoundBank.GetCue("HitBlock");
                        c.Play();
                        GameOver();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Check our collision with bonus balls
        /// </summary>
        /// <param name="dt"></param>
        public void CheckBalls(TimeSpan dt)
        {
            // Collects every visible bonus ball the avatar overlaps this frame.
            Vector3 pp = CurrentAvatar.Position;

            // Avatar box: starting half her scale left of her X and at her head height, 90 wide
            // and 80 tall at scale 100. For X 1000 it starts at X 950.
            Rectangle CurrentAvatarRectangle = new Rectangle((int)pp.X - (int)(CurrentAvatar.Scale.X) / 2, (int)pp.Y + (int)(CurrentAvatar.Scale.Y), (int)(CurrentAvatar.Scale.X)-10, (int)(CurrentAvatar.Scale.Y)-20);
            
            for (int i = 0; i < ActiveLevel.ActiveBonusBalls.Count; i++)
            {
                SpriteObject sprite = ActiveLevel.ActiveBonusBalls[i];
                // Only balls still visible and attached to the current level; a collected ball is
                // hidden so it cannot count twice.
                if (sprite.Visible && sprite.Parent == LevelRoot)
                {
                    // Ball size multiplies width and height by the scale truncated to int, so a
                    // scale of 1.5 counts as 1.
                    Rectangle BallRectangle = new Rectangle((int)sprite.Position.X, (int)sprite.Position.Y, sprite.Width * (int)sprite.Scale.X, sprite.Height * (int)sprite.Scale.Y);
                    if (CurrentAvatarRectangle.Intersects(BallRectangle))
                    {
                        Cue c = XnaGame.XnaGame.GameSoundBank.GetCue("CollectBall");
                        c.Play();
                        // Passes the ball itself; SpawnStarBurst hides it and adds to the score
                        // and ball count.
                        SpawnStarBurst(ActiveLevel.ActiveBonusBalls[i]);

                    }
                }
            }


            

            
        }

        /// <summary>
        /// finds an unused sprite in a list
        /// </summary>
        /// <param name="sprites"></param>
        /// <returns></returns>
        public SpriteObject GetAvailableSprite(List<SpriteObject> sprites)
        {
            // Returns the first sprite with no parent, or null when all are in use; callers skip
            // the effect on null.
            for (int i = 0; i < sprites.Count; i++)
            {
                if (sprites[i].Parent == null)
                {
                    return sprites[i];
                }
            }
            // With the pool exhausted, effects simply show fewer stars.
            return null;

        }

        /// <summary>
        /// World-space burst on SceneRoot at (x, y), used for the level-complete fireworks.
        /// </summary>
        public void SpawnStarBurst(float x, float y)
        {
            // Up to six stars, fewer if the pool runs short.
            for (int i = 0; i < 6; i++)
            {
                SpriteObject sprite = GetAvailableSprite(BurstStars);

                if (sprite != null)
                {
                    
                    // Offset (15, -10) from the given point, at Z -20.
                    sprite.Position = new Vector3(x, y, -20) + new Vector3(15, -10, 0);
                    // Detached first; also resets color and rotation left over from an earlier
                    // burst.
                    sprite.RemoveFromParent();
                    sprite.Color = Color.White;
                    sprite.Rotation = Quaternion.Identity;
                    SceneRoot.AddChild(sprite);

                    // Random throw: X speed -200 to 200, Y speed 100 to 400, gravity -900, spin up
                    // to ±3.14 radians, fading to transparent over 2 seconds.
                    float xd = -200 + 400 * (float)XnaGame.XnaGame.Random.NextDouble();
                    float yd = 100 + 300 * (float)XnaGame.XnaGame.Random.NextDouble();
                    float rot = -3.14f + 3.14f * 2 * (float)XnaGame.XnaGame.Random.NextDouble();
                    BallisticsAction ball = XnaGame.Actions.BallisticsAction.Create(new Vector3(xd, yd, 0), new Vector3(0, -900, 0), TimeSpan.FromSeconds(2));
                    RotateBy spin = XnaGame.Actions.RotateBy.Create(rot, TimeSpan.FromSeconds(2));
                    ColorTo dim = XnaGame.Actions.ColorTo.Create(new Color(255, 255, 255, 0), TimeSpan.FromSeconds(2));

                    GameAction[] actions = new GameAction[3]
                    {
                        ball,
                        spin,
                        dim
                    };

                    MultiAction multiAction = MultiAction.Create(actions);
                    sprite.RunAction(multiAction);
                    // KillAction after the effect frees the star for reuse.
                    sprite.RunAction(XnaGame.Actions.KillAction.Create());
                }
            }
        }

        /// <summary>
        /// Collect a ball: hide it, add 10 to PartialScore and one to CollectedBalls, then burst
        /// from the ball's spot.
        /// </summary>
        public void SpawnStarBurst(SpriteObject ball)
        {
            // Hiding is what keeps CheckBalls from collecting it again.
            ball.Visible = false;
            PartialScore += 10;
            CollectedBalls++;
            for (int i = 0; i < 6; i++)
            {
                SpriteObject sprite = GetAvailableSprite(BurstStars);

                if (sprite != null)
                {

                    sprite.Position = ball.Position + new Vector3(15, -10, 0);
                    sprite.RemoveFromParent();
                    sprite.Color = Color.White;
                    sprite.Rotation = Quaternion.Identity;
                    // Stars go on LevelRoot, so they scroll with the level, unlike the SceneRoot
                    // overload.
                    LevelRoot.AddChild(sprite);

                    float xd = -200 + 400 * (float)XnaGame.XnaGame.Random.NextDouble();
                    float yd = 100 + 300 * (float)XnaGame.XnaGame.Random.NextDouble();
                    float rot = -3.14f + 3.14f * 2 * (float)XnaGame.XnaGame.Random.NextDouble();
                    BallisticsAction ballistic = XnaGame.Actions.BallisticsAction.Create(new Vector3(xd, yd, 0), new Vector3(0, -900, 0), TimeSpan.FromSeconds(2));
                    RotateBy spin = XnaGame.Actions.RotateBy.Create(rot, TimeSpan.FromSeconds(2));
                    ColorTo dim = XnaGame.Actions.ColorTo.Create(new Color(255, 255, 255, 0), TimeSpan.FromSeconds(2));

                    GameAction[] actions = new GameAction[3]
                    {
                        ballistic,
                        spin,
                        dim
                    };

                    MultiAction multiAction = MultiAction.Create(actions);
                    sprite.RunAction(multiAction);
                    sprite.RunAction(XnaGame.Actions.KillAction.Create());
                }
            }

            
        }

        /// <summary>
        /// Called by CheckRidablePlatforms on the first frame of contact only.
        /// </summary>
        public Vector3 LandedOnPlatform(Vector3 newp, RidablePlatform spr)
        {
            // On MeterJump levels the avatar snaps to the platform's centre minus 10 and stops
            // completely.
            if (CurrentLevelType == GameConstants.ArcheType.MeterJump)
            {
                newp.X = spr.Position.X + spr.Width / 2 - 10;
                AvatarVelocity = new Vector3(0, 0, 0);
            }
            else if (spr.TypeOfPlatform == RidablePlatform.PlatformType.Ridable)
            {
                // A Ridable platform still in Default state snaps her the same way and starts the
                // ride RiderUpdate then drives. Other platform types leave her position as it is.
                if (spr.RidingState == RidablePlatform.RideState.Default)
                {
                    newp.X = spr.Position.X + spr.Width / 2 - 10;
                    spr.RidingState = RidablePlatform.RideState.Started;
                }
            }

            return newp;
        }

        /// <summary>
        /// need to know we are riding a platform, also need to know we are on it
        /// </summary>
        /// <param name="oldp"></param>
        /// <param name="newp"></param>
        /// <returns></returns>
        public Vector3 CheckRidablePlatforms(Vector3 oldp, Vector3 newp)
        {
            // Riding carries her by the platform's movement since its last frame before any
            // landing test.
            if (CurrentlyRiding != null)
            {
                newp += CurrentlyRiding.PositionChange;
            }
            // Tracks whether any platform caught her this frame; none clears CurrentlyRiding.
            bool hit = false;
            for (int i = 0; i < ActiveLevel.ActiveFloatingPlatforms.Count; i++)
            {
                RidablePlatform sprite = ActiveLevel.ActiveFloatingPlatforms[i];

                // Landing band: X within the platform and feet at or below its top by at most 66
                // units. Feet 50 below a top at -400 snap up to -400.
                if ((newp.X >= sprite.Position.X)
                    && (newp.X <= sprite.Position.X + sprite.Width)
                    && (newp.Y <= sprite.Position.Y)
                    && (newp.Y >= sprite.Position.Y - 66))
                {
                    newp.Y = sprite.Position.Y;
                    // Vertical speed takes the platform's last change in Y, so on a still platform
                    // it becomes 0 and the grounded checks pass.
                    AvatarVelocity.Y = sprite.PositionChange.Y;
                    // First contact only; later frames keep the ride state LandedOnPlatform set.
                    if (CurrentlyRiding == null)
                    {
                        newp = LandedOnPlatform(newp, sprite);    
                    }
                    CurrentlyRiding = sprite;
                    hit = true;
                }


            }
            // Off every ridable platform: no longer riding.
            if (!hit)
            {
                CurrentlyRiding = null;
            }
            return newp;
        }

        /// <summary>
        /// check if we landed on the platform and clamp the position to it
        /// </summary>
        /// <param name="oldp"></param>
        /// <param name="newp"></param>
        /// <returns></returns>
        public Vector3 CheckPlatforms(Vector3 oldp, Vector3 newp)
        {
            
            // Ridable platforms first, so a static platform checked afterwards can still clamp
            // her.
            newp = CheckRidablePlatforms(oldp, newp);

            

            // Static platforms: land when X is within and the feet are at most 84 below the top.
            for (int i = 0; i < ActiveLevel.ActivePlatforms.Count; i++)
            {
                SpriteObject sprite = ActiveLevel.ActivePlatforms[i];

                
                // Platforms dropped on Fall levels are skipped.
                bool ignore = false;
                for (int j = 0; j < IgnoreCollisions.Count; j++)
                {
                    if (sprite == IgnoreCollisions[j])
                    {
                        ignore = true;
                        break;
                    }
                }
                if (!ignore)
                {
                    // When platforms overlap, the last matching one in the list sets her height.
                    if ((newp.X >= sprite.Position.X)
                        && (newp.X <= sprite.Position.X + sprite.Width)
                        && (newp.Y <= sprite.Position.Y)
                        && (newp.Y >= sprite.Position.Y - 84))
                    {
                        newp.Y = sprite.Position.Y;
                        // Zero Y speed marks her as grounded; every press handler that tests
                        // AvatarVelocity.Y == 0 depends on this.
                        AvatarVelocity.Y = 0;
                    }
                }
            }
            return newp;
        }

        /// <summary>
        /// Kills the avatar when her feet are inside any ground spike's zone.
        /// </summary>
        public void CheckGroundSpikes(TimeSpan dt)
        {
            Vector3 pp = CurrentAvatar.Position;
            for (int i = 0; i < ActiveLevel.ActiveGroundSpikes.Count; i++)
            {
                SpriteObject sprite = ActiveLevel.ActiveGroundSpikes[i];

                // X strictly more than 10 inside the left edge and up to 10 inside the right, so
                // brushing an edge is safe.
                if ((pp.X > sprite.Position.X + 10) && (pp.X <= sprite.Position.X + sprite.Width -10))
                {
                    // Vertical zone runs from the spike top down 1.5 heights: a 40-tall spike
                    // counts from its top to 60 below.
                    if ((pp.Y < sprite.Position.Y) && (pp.Y > sprite.Position.Y - 1.5f*sprite.Height))
                    {
                        GameOver();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Launches the avatar from the first springboard under her.
        /// </summary>
        public void CheckSpringBoards(TimeSpan dt)
        {
            Vector3 pp = CurrentAvatar.Position;
            // Normal margin is 25 inside each edge; on Spring levels -5 widens the board by 5 on
            // each side, which makes a pressed bounce easier to hit.
            int inset = 25;
            if ((CurrentLevelType == GameConstants.ArcheType.Spring))
            {
                inset = -5;
            }

            // Boards are found through the level's own active list.
            List<SpriteObject> boardCollection = ActiveLevel.ActiveSpringBoards;
            

            for (int i = 0; i < boardCollection.Count; i++)
            {
                SpriteObject sprite = boardCollection[i];

                // Same zone shape as the ground spikes: inset in X, 1.5 heights below the top.
                if ((pp.X > sprite.Position.X + inset) && (pp.X <= sprite.Position.X + sprite.Width - inset))
                {
                    if ((pp.Y < sprite.Position.Y) && (pp.Y > sprite.Position.Y - 1.5f*sprite.Height))
                    {
                        // Sets Y speed to SpringBoardHeight and keeps X speed: 1000 by default,
                        // 1200 on Spring levels, 1400 on Joust and Fall.
                        AvatarVelocity = new Vector3(AvatarVelocity.X, SpringBoardHeight, 0);

                        Cue c = XnaGame.XnaGame.GameSoundBank.GetCue("Jump");
                        c.Play();

                        // Only the first board fires in one call.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Lets nearby drop spikes run their own update against the avatar.
        /// </summary>
        public void CheckDropSpikes(TimeSpan dt)
        {
            Vector3 pp = CurrentAvatar.Position;
            List<SpriteObject> dropCollection = ActiveLevel.ActiveDropSpikes;
            for (int i = 0; i < dropCollection.Count; i++)
            {
                DropSpike sprite = (DropSpike)dropCollection[i];
                // xDiff is the spike's distance ahead of her: with a trigger range of 300, a spike
                // at 1000 starts updating once she passes 700, and every spike behind her keeps
                // updating.
                float xDiff = sprite.Position.X - pp.X;
                if (xDiff < sprite.xTriggerRange)
                {
                    sprite.updateTheSpike(dt, CurrentAvatar);
                }
            }
        }

        /// <summary>
        /// Every spike wall updates each frame against the avatar.
        /// </summary>
        public void CheckWallsOfDeath(TimeSpan dt)
        {
            Vector3 pp = CurrentAvatar.Position;
            List<SpriteObject> wallCollection = ActiveLevel.ActiveWallsOfDeath;
            // The level's walls are cast to WallOfDeath, so the list may hold nothing else.
            for (int i = 0; i < wallCollection.Count; i++)
            {
                WallOfDeath sprite = (WallOfDeath)wallCollection[i];
                sprite.updateWall(dt, CurrentAvatar);

            }
        }

        /// <summary>
        /// shows the marker at the furthest distance reached
        /// </summary>
        public void PlaceMarker()
        {
            // Moves the flag only forward, to the furthest X reached so far this level.
            if (FurthestFlag.Position.X < FurthestDistance)
            {
                FurthestFlag.Visible = true;
                FurthestFlag.RemoveFromParent();
                LevelRoot.AddChild(FurthestFlag);
                // Placed near the bottom of the screen: -1080 plus its height plus 5.
                FurthestFlag.Position = new Vector3(FurthestDistance, -1080 + FurthestFlag.Height + 5, 0);
                // Starts transparent and fades in over 0.4 seconds; AllLevelTypesUpdate fades it
                // out once she passes it again.
                FurthestFlag.Color = new Color(255, 255, 255, 0);
                FurthestFlag.KillAllActions();
                FurthestFlag.RunAction(ColorTo.Create(Color.White, TimeSpan.FromSeconds(0.4)));
            }
        }

        /// <summary>
        /// Builds and starts the level at global number `level`, resetting per-level counters and
        /// physics.
        /// </summary>
        public void StartLevel(int level)
        {
            // Enables the pause hooks.
            Loaded = true;
            if (ActiveLevel != null)
            {
                ActiveLevel.destroyLevel();
            }
            // Meter hidden and detached; it is added to the new LevelRoot further down.
            JumpMeter.Visible = false;
            JumpMeter.RemoveFromParent();
            // Fresh counters for this level; Score is kept across levels.
            Attempts = 1;
            CollectedBalls = 0;
            // Dropped platforms from the previous level no longer apply.
            IgnoreCollisions.Clear();

            //need to keep our face turned off in the temp level
            TurnOffScores();

            // HUD texts turned on for play; the complete dialog hides them again.
            ScoreSprite.Visible = true;
            LevelSprite.Visible = true;


            GameObjects["Logo"].RemoveFromParent();



            CollectedBalls = 0;
            // Score resets only for level 1 or below, so it builds up over a run.
            if (level <= 1)
            {
                Score = 0;
            }
            // Progress and marker distance start over for every level.
            FurthestDistance = 0;

            Trace.Write("starting level " + level + "," + level.ToString() + "\n");
            GameState = PlayState.Playing;
            CurrentLevel = level;
            CurrentLevelState = GameConstants.LevelState.Playing;

            // The chosen player's avatar becomes the one that plays.
            CurrentAvatar = _goAvatars[(int)ChosenPlayer];
            CurrentAvatar.RemoveFromParent();
            // Both roots are emptied so nothing from the menu or the last level remains.
            LevelRoot.Children.Clear();
            SceneRoot.Children.Clear();
            
            HideMenu();

            int tempLevel = 0;
            bool skip = false;

            // Maps global CurrentLevel to a stage and an index. Grass uses it directly; past the
            // grass count the stage moves on and the index becomes CurrentLevel minus the earlier
            // stages' counts. With 10 grass and 12 cave levels, 14 picks cave index 4 and 22 picks
            // ice index 0.
            switch (CurrentStage)
            {
                case GameConstants.StageType.Grass:
                    tempLevel = GrassLevels.Count;
                    Trace.WriteLine("loading a grass level " + tempLevel);
                    // Grass index equals CurrentLevel, so the menu's Play choice (level 1) starts
                    // at grass index 1 and the editor's StartLevel(0) at index 0.
                    if (CurrentLevel < tempLevel)
                    {
                        ActiveLevel = GrassLevels[level];
                    }
                    else
                    {
                        // The stage change is stored, so later calls start straight at the Cave
                        // case.
                        CurrentStage = (GameConstants.StageType)((int)CurrentStage + 1);
                        level = 0;
                        goto case GameConstants.StageType.Cave;
                    }
                    break;
                case GameConstants.StageType.Cave:
                    tempLevel = CaveLevels.Count;
                    // Cave index is CurrentLevel minus the grass count.
                    level = CurrentLevel - GrassLevels.Count;
                    if (level < tempLevel)
                    {
                        ActiveLevel = CaveLevels[level];
                    }
                    else
                    {
                        // The stage change to Ice is stored as well.
                        CurrentStage = (GameConstants.StageType)((int)CurrentStage + 1);
                        goto case GameConstants.StageType.Ice;
                    }
                    break;
                case GameConstants.StageType.Ice:
                    tempLevel = IceLevels.Count;
                    // Ice index subtracts both earlier stage counts.
                    level = CurrentLevel - GrassLevels.Count - CaveLevels.Count;
                    if (level < tempLevel)
                    {
                        ActiveLevel = IceLevels[level];
                    }
                    else
                    {
                        // Past the last ice level: back to level 1 on grass and to the menu, and
                        // the build below is skipped.
                        CurrentLevel = 1;
                        CurrentStage = GameConstants.StageType.Grass;
                        QuitToMenu();
                        // Skips the build even though ActiveLevel still holds the previous level.
                        skip = true;
                        
                    }
                        break;
                default:
                    ActiveLevel = null;
                    break;
            }

            // Builds the chosen level and places the avatar in it.
            if ((ActiveLevel != null) && (!skip))
            {

                CurrentLevelType = ActiveLevel.ArcheType;
                // The level makes its own roots; LevelRoot is taken from it, so everything added
                // afterwards scrolls with this level.
                ActiveLevel.createLevel();
                // From here on, camera scrolling, stars and the meter use this level's root.
                LevelRoot = ActiveLevel.LevelRoot;
                ActiveLevel.LevelRoot.AddChild(CurrentAvatar);
                SceneRoot.AddChild(ActiveLevel.SceneRoot);
                CurrentAvatar.KillAllActions();
                // Play scale 100, turned -π/2 about the up axis.
                CurrentAvatar.Scale = new Vector3(DepthAvatar, DepthAvatar, DepthAvatar);
                CurrentAvatar.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, -(float)Math.PI / 2);
                CurrentAvatar.Visible = true;
                // Spawn at the middle of the entrance, one entrance height below its top;
                // DelayedReset uses the same spot.
                CurrentAvatar.Position = new Vector3(ActiveLevel.Entrance.Position.X + ActiveLevel.Entrance.Width / 2,
                    ActiveLevel.Entrance.Position.Y - ActiveLevel.Entrance.Height, DepthAvatar);
                AvatarPosition = CurrentAvatar.Position;
                CurrentAvatar.CurrentAction = GoAvatar.AvatarState.Idle;
                // Default physics: run at ScrollSpeed with gravity -1800.
                AvatarVelocity = new Vector3(ScrollSpeed, 0, 0);
                AvatarAcceleration = new Vector3(0, -1800, 0);

                // Random track; another random pick follows in StartRunningAgain.
                MediaPlayer.Stop();
                Random ramblin = new Random();
                int m = ramblin.Next(BackGroundMusic.Count);
                MediaPlayer.Play(BackGroundMusic[m]);
                // Level starts shifted 200 right; AllLevelTypesUpdate takes over once she passes X
                // 200.
                LevelRoot.Position = new Vector3(200, 0, DepthLevel);

                // The meter is a child of the level, so it scrolls with her.
                LevelRoot.AddChild(JumpMeter);

                // Speed-pump levels start standing with a -100 X drag and gravity -1300.
                if (CurrentLevelType == GameConstants.ArcheType.SpeedPump)
                {
                    AvatarVelocity = new Vector3(0, 0, 0);
                    AvatarAcceleration = new Vector3(-100, -1300, 0);
                }


                // Starting state holds physics for 0.8 seconds, after which StartRunningAgain
                // switches to Playing.
                CurrentLevelState = GameConstants.LevelState.Starting;
                LevelRoot.KillAllActions();
                // Old actions on the root are killed first so a callback left from the previous
                // level cannot fire.
                LevelRoot.RunAction(XnaGame.Actions.IntervalAction.Create(TimeSpan.FromSeconds(0.8f)));
                LevelRoot.RunAction(XnaGame.Actions.CallBackAction.Create(StartRunningAgain));

                // Tuning needs CurrentLevelType, ActiveLevel and LevelRoot as set above: it reads
                // the archetype and may attach the trial wall to LevelRoot.
                SetLevelSpecifics();
                ResetPlatforms();

                // Hazards are reset after tuning, to their starting states.
                ResetDropSpikes();
                ResetGroundSpikes();
                ResetWallsOfDeath();
            }
            else
            {
                Trace.WriteLine("no level loaded for level " + CurrentLevel + " stage " + CurrentStage);
            }
        }

        /// <summary>
        /// Baseline tuning for the active level, applied before any per-level overrides.
        /// </summary>
        public void SetDefaultValues()
        {
            // Springboards launch at 1000 unless the archetype changes it: 1400 on Joust and Fall,
            // 1200 on Spring, 800 on SpeedPump.
            SpringBoardHeight = 1000;
            MeterJumpHeight = 1100;
            if ((CurrentLevelType == GameConstants.ArcheType.Joust) ||
                (CurrentLevelType == GameConstants.ArcheType.Fall))
            {
                SpringBoardHeight = 1400;
            }
            else if (CurrentLevelType == GameConstants.ArcheType.Spring)
            {
                SpringBoardHeight = 1200;
            }
            else if (CurrentLevelType == GameConstants.ArcheType.SpeedPump)
            {
                SpringBoardHeight = 800;
            }
            // Floating platforms wait 3 seconds, move for 1 second and travel 400 units, or -400
            // for left-cycling ones.
            for (int i = 0; i < ActiveLevel.ActiveFloatingPlatforms.Count; i++)
            {
                ActiveLevel.ActiveFloatingPlatforms[i].InitialWait = 3.0f;
                ActiveLevel.ActiveFloatingPlatforms[i].MoveTime = 1.0f;
                if (ActiveLevel.ActiveFloatingPlatforms[i].TypeOfPlatform == RidablePlatform.PlatformType.CycleLeft)
                {
                    ActiveLevel.ActiveFloatingPlatforms[i].MoveDistance = -400;
                }
                else
                {
                    ActiveLevel.ActiveFloatingPlatforms[i].MoveDistance = 400;
                }
            }
            // Ground spikes cycle every 1.5 seconds.
            for (int i = 0; i < ActiveLevel.ActiveGroundSpikes.Count; i++)
            {
                ActiveLevel.ActiveGroundSpikes[i].CycleTime = 1.5f;
            }
            // Spike walls move right at 250 units per second.
            for (int i = 0; i < ActiveLevel.ActiveWallsOfDeath.Count; i++)
            {
                ((WallOfDeath)ActiveLevel.ActiveWallsOfDeath[i]).Velocity = new Vector3(250, 0, 0);
            }
            // Drop spikes fall at speed 2.8.
            for (int i = 0; i < ActiveLevel.ActiveDropSpikes.Count; i++)
            {
                ((DropSpike)ActiveLevel.ActiveDropSpikes[i]).FallSpeed = 2.8f;
            }
        }

        /// <summary>
        /// Applies defaults, then the overrides for particular levels, keyed by stage and
        /// TestLevelId.
        /// </summary>
        public void SetLevelSpecifics()
        {
            // Defaults first, so only the overrides below differ from the baseline.
            SetDefaultValues();

            // Trial wall off unless one of the cases below sets its X.
            CheckTrialWall = -1;
            if (CurrentStage == GameConstants.StageType.Grass)
            {
                // In trial mode three grass levels get a wall at X 2000, 1800 or 4000; reaching it
                // opens the upsell dialog.
                if (IsTrialMode && (ActiveLevel.TestLevelId == 3))
                {
                    CheckTrialWall = 2000;
                    TrialWall.RemoveFromParent();
                    LevelRoot.AddChild(TrialWall);
                    TrialWall.Position = new Vector3(CheckTrialWall,0,DepthTrial);
                    TrialWall.Color = new Color(255, 255, 255, 220);
                    TrialWall.Visible = true;
                }
                if (IsTrialMode && (ActiveLevel.TestLevelId == 8))
                {
                    CheckTrialWall = 1800;
                    TrialWall.RemoveFromParent();
                    LevelRoot.AddChild(TrialWall);
                    TrialWall.Position = new Vector3(CheckTrialWall, 0, DepthTrial);
                    TrialWall.Color = new Color(255, 255, 255, 220);
                    TrialWall.Visible = true;
                }
                // This wall sits at Z 200 and keeps whatever color it was last given.
                if (IsTrialMode && (ActiveLevel.TestLevelId == 10))
                {
                    CheckTrialWall = 4000;
                    TrialWall.RemoveFromParent();
                    LevelRoot.AddChild(TrialWall);
                    TrialWall.Position = new Vector3(CheckTrialWall, 0, 200);

                    TrialWall.Visible = true;
                }

                // Grass level 7: platforms wait 3.08 seconds instead of 3.
                if (ActiveLevel.TestLevelId == 7)
                {
                    for (int i = 0; i < ActiveLevel.ActiveFloatingPlatforms.Count; i++)
                    {
                        ActiveLevel.ActiveFloatingPlatforms[i].InitialWait = 3.08f;
                    }
                }

                // Grass level 9: meter jumps launch up to 1250.
                if (ActiveLevel.TestLevelId == 9)
                {

                    MeterJumpHeight = 1250;
                }

                // Grass level 2: rides stop after 3524 units.
                if (ActiveLevel.TestLevelId == 2)
                {
                    PlatFormRiderStop = 3524;
                }
                
            }
            else if (CurrentStage == GameConstants.StageType.Cave)
            {
                // Cave level 12: springboards launch at 2200.
                if (ActiveLevel.TestLevelId == 12)
                {

                    SpringBoardHeight = 2200;
                }

                // Cave level 10: drop spikes fall at 10.
                if (ActiveLevel.TestLevelId == 10)
                {
                    for (int i = 0; i < ActiveLevel.ActiveDropSpikes.Count; i++)
                    {
                        ((DropSpike)ActiveLevel.ActiveDropSpikes[i]).FallSpeed = 10.0f;
                    }
                }

                // Cave level 2: rides stop after 4600 units and spikes fall at 7.
                if (ActiveLevel.TestLevelId == 2)
                {
                    PlatFormRiderStop = 4600;
                    for (int i = 0; i < ActiveLevel.ActiveDropSpikes.Count; i++)
                    {
                        ((DropSpike)ActiveLevel.ActiveDropSpikes[i]).FallSpeed = 7.0f;
                    }
                }

                // Cave level 5: crawls last 1.4 seconds and walls move left at 150.
                if (ActiveLevel.TestLevelId == 5)
                {
                    DuckTime = 1.4f;
                    for (int i = 0; i < ActiveLevel.ActiveWallsOfDeath.Count; i++)
                    {
                        ((WallOfDeath)ActiveLevel.ActiveWallsOfDeath[i]).Velocity = new Vector3(-150, 0, 0);
                    }
                }
                // Cave level 9: right-moving platforms travel 1200 over 4 seconds; left-moving
                // ones get a move time of 300. Walls move right at 150.
                if (ActiveLevel.TestLevelId == 9)
                {
                    for (int i = 0; i < ActiveLevel.ActiveFloatingPlatforms.Count; i++)
                    {
                        // Direction is read from the sign SetDefaultValues just set.
                        if (ActiveLevel.ActiveFloatingPlatforms[i].MoveDistance > 0)
                        {
                            ActiveLevel.ActiveFloatingPlatforms[i].MoveDistance = 1200;
                            ActiveLevel.ActiveFloatingPlatforms[i].MoveTime = 4;
                        }
                        else
                        {
                            ActiveLevel.ActiveFloatingPlatforms[i].MoveTime = 300;
                        }
                    }
                    for (int i = 0; i < ActiveLevel.ActiveWallsOfDeath.Count; i++)
                    {
                        ((WallOfDeath)ActiveLevel.ActiveWallsOfDeath[i]).Velocity = new Vector3(150, 0, 0);
                    }
                }    
            }
            else if (CurrentStage == GameConstants.StageType.Ice)
            {
                // Ice level 6: springboards launch at 700 and ground spikes cycle every 4 seconds.
                if (ActiveLevel.TestLevelId == 6)
                {

                    SpringBoardHeight = 700;
                    for (int i = 0; i < ActiveLevel.ActiveGroundSpikes.Count; i++)
                    {
                        ActiveLevel.ActiveGroundSpikes[i].CycleTime = 4.0f;
                    }
                }
                // Ice level 7: platforms wait 2.92 seconds.
                if (ActiveLevel.TestLevelId == 7)
                {
                    for (int i = 0; i < ActiveLevel.ActiveFloatingPlatforms.Count; i++)
                    {
                        ActiveLevel.ActiveFloatingPlatforms[i].InitialWait = 2.92f;
                    }
                }
                // Ice level 8: rides stop after 730 units.
                if (ActiveLevel.TestLevelId == 8)
                {
                    PlatFormRiderStop = 730;
                }   

                // Ice level 2: rides stop after 3000 units and walls move left at 150.
                if (ActiveLevel.TestLevelId == 2)
                {
                    PlatFormRiderStop = 3000;
                    for (int i = 0; i < ActiveLevel.ActiveWallsOfDeath.Count; i++)
                    {
                        ((WallOfDeath)ActiveLevel.ActiveWallsOfDeath[i]).Velocity = new Vector3(-150, 0, 0);
                    }
                }
            }
            
        }

        /// <summary>
        /// Second completion stage, run once LevelFinish2 runs out: hides the HUD and pops in the
        /// complete dialog.
        /// </summary>
        public void DoLevelCompleteSecond()
        {
            PunchOut.RemoveFromParent();
            SceneRoot.AddChild(PunchOut);
            PunchOut.Visible = true;
            ScoreSprite.Visible = false;
            LevelSprite.Visible = false;
            (GameObjects["LevelComplete"] as LevelCompleteDialog).RemoveFromParent();
            (GameObjects["LevelComplete"] as LevelCompleteDialog).PopIn(SceneRoot);
            // Results are shown and saved through TurnOnScores once the pop-in finishes.
            GameObjects["LevelComplete"].RunAction(CallBackAction.Create(TurnOnScores));
        }

        /// <summary>
        /// First completion stage, run once LevelFinish runs out.
        /// </summary>
        public void DoLevelCompleteFirst()
        {
            
            // Advanced here, so the next level and InsertScore's slot both read the new value.
            CurrentLevel++;
            CurrentLevelState = GameConstants.LevelState.Complete;
            // Starts the 1.5-second wait before the dialog, counted down in Update.
            LevelFinish2 = TimeSpan.FromSeconds(1.5);
            CurrentAvatar.KillAllActions();
            CurrentAvatar.CurrentAction = GoAvatar.AvatarState.Cheering;
            // Cheering, and turned to a yaw of π over 0.25 seconds.
            RotateTo rot = RotateTo.Create(Quaternion.CreateFromAxisAngle(Vector3.Up, (float)Math.PI), TimeSpan.FromSeconds(0.25));
            CurrentAvatar.RunAction(rot);
        }

        /// <summary>
        /// Reached when the avatar passes the exit; starts the one-second wind-down.
        /// </summary>
        public void LevelComplete()
        {
            // Flag moved back to X 0, so PlaceMarker in the next level starts from zero.
            FurthestFlag.RemoveFromParent();
            FurthestFlag.Position = new Vector3(0,0,0);
            // Forward speed drops to a quarter, 400 to 100, while she runs out the last second.
            AvatarVelocity = new Vector3(AvatarVelocity.X / 4, AvatarVelocity.Y, AvatarVelocity.Z);
            LevelFinish = TimeSpan.FromSeconds(1);

            // Five bursts of up to six stars around the exit, within about ±100 units; adding
            // LevelRoot's X converts the exit's level coordinate into SceneRoot space.
            for (int i = 0; i < 5; i++)
            {
                SpawnStarBurst((LevelRoot.Position.X + ActiveLevel.Exit.Position.X) + XnaGame.XnaGame.Random.Next(-100,100),(ActiveLevel.Exit.Position.Y + XnaGame.XnaGame.Random.Next(-100,100)));
            }

            
        }

        /// <summary>
        /// Fills and shows page 0 of the score table; queued by DisplayHighScores after the dialog
        /// pops in.
        /// </summary>
        public void TurnOnHighScoreNames()
        {
            // First page change after 4 seconds; Update uses 5 for the rest.
            ScoresTimer = TimeSpan.FromSeconds(4);
            ScoresPage = 0;
            for (int i = 0; i < 10; i++)
            {
                
                // ScoresPage is 0 here, so row i shows entry i.
                HighScoresPlayerNames[i].Text = HighScoresList.PlayerName[ScoresPage + i];
                HighScoresPlayerScores[i].Text = HighScoresList.Score[ScoresPage + i].ToString();
                HighScoresBalls[i].Text = HighScoresList.CustomData[ScoresPage + i].ToString();
                HighScoresLevels[i].Text = (ScoresPage + i + 1).ToString();

                // Rows are 55 apart from Y 370, so row 9 is at 865. The level number starts at X
                // 455; the other columns are centred on 732, 989 and 1362.
                HighScoresLevels[i].Position = new Vector3(455, 370 + (55 * i), 0);
                HighScoresPlayerScores[i].Position = new Vector3(1362 - HighScoresPlayerScores[i].Width / 2, 370 + (55 * i), 0);
                HighScoresPlayerNames[i].Position = new Vector3(732 - HighScoresPlayerNames[i].Width / 2, 370 + (55 * i), 0);
                HighScoresBalls[i].Position = new Vector3(989 - HighScoresBalls[i].Width / 2, 370 + (55 * i), 0);



                HighScoresBalls[i].Visible = true;
                HighScoresLevels[i].Visible = true;
                HighScoresPlayerNames[i].Visible = true;
                HighScoresPlayerScores[i].Visible = true;
                HighScoresPlayerScores[i].Color = Color.White;
                HighScoresPlayerNames[i].Color = Color.White;
                HighScoresBalls[i].Color = Color.White;
                HighScoresLevels[i].Color = Color.White;

            }
        }

        /// <summary>
        /// Refills the rows for the current page; entries 10p to 10p + 9, so page 2 shows entries
        /// 20 to 29.
        /// </summary>
        public void SetDisplayHighScores()
        {
            for (int i = 0; i < 10; i++)
            {

                // Same layout as TurnOnHighScoreNames, but offset by whole pages.
                HighScoresPlayerNames[i].Text = HighScoresList.PlayerName[(ScoresPage*10) + i];
                HighScoresPlayerScores[i].Text = HighScoresList.Score[(ScoresPage * 10) + i].ToString();
                HighScoresBalls[i].Text = HighScoresList.CustomData[(ScoresPage * 10) + i].ToString();
                HighScoresLevels[i].Text = ((ScoresPage * 10) + i + 1).ToString();

                HighScoresLevels[i].Position = new Vector3(455, 370 + (55 * i), 0);
                HighScoresPlayerScores[i].Position = new Vector3(1362 - HighScoresPlayerScores[i].Width / 2, 370 + (55 * i), 0);
                HighScoresPlayerNames[i].Position = new Vector3(732 - HighScoresPlayerNames[i].Width / 2, 370 + (55 * i), 0);
                HighScoresBalls[i].Position = new Vector3(989 - HighScoresBalls[i].Width / 2, 370 + (55 * i), 0);


            }
        }
        /// <summary>
        /// Hides all ten rows when the score dialog closes.
        /// </summary>
        public void TurnOffHighScoreNames()
        {
            for (int i = 0; i < 10; i++)
            {
                HighScoresPlayerNames[i].Visible = false;
                HighScoresPlayerScores[i].Visible = false;
                HighScoresBalls[i].Visible = false;
                HighScoresLevels[i].Visible = false;
            }

        }

        /// <summary>
        /// Hides the complete-dialog texts; StartLevel calls it so they never show during play.
        /// </summary>
        public void TurnOffScores()
        {
            LevelCompleteLevel.Visible = false;
            LevelCompleteScore.Visible = false;
            LevelCompleteAttempts.Visible = false;
            LevelCompleteBalls.Visible = false;
            LevelCompletePar.Visible = false;

        }
        /// <summary>
        /// Shows this level's attempts and balls on the complete dialog, then records the score.
        /// </summary>
        public void TurnOnScores()
        {
            LevelCompleteLevel.Color = Color.Yellow;
            LevelCompleteScore.Color = Color.Yellow;
            LevelCompleteAttempts.Color = Color.Yellow;
            LevelCompleteBalls.Color = Color.Yellow;
            LevelCompletePar.Color = Color.Yellow;

            // Fixed screen positions over the dialog art.
            LevelCompleteLevel.Position = new Vector3(726, 509, 0);
            LevelCompleteScore.Position = new Vector3(754, 598, 0);
            LevelCompleteAttempts.Position = new Vector3(680, 700, 0);
            LevelCompleteBalls.Position = new Vector3(1086, 700, 0);
            LevelCompletePar.Position = new Vector3(1108, 512, 0);

            // Only attempts and balls are made visible; the other three stay hidden.
            LevelCompleteLevel.Visible = false;
            LevelCompleteScore.Visible = false;
            LevelCompleteAttempts.Visible = true;
            LevelCompleteBalls.Visible = true;
            LevelCompletePar.Visible = false;

            LevelCompleteAttempts.Text = Attempts.ToString();
            LevelCompleteBalls.Text = CollectedBalls.ToString();
            LevelCompleteAttempts.Scale = new Vector3(1.5f, 1.5f, 1);
            LevelCompleteBalls.Scale = new Vector3(1.5f, 1.5f, 1);

            
                // Without a device, a picker is requested and the save happens later in
                // OnMemoryUnitSelected; with one, the save happens now.
                if (!StorageManager.MemoryUnitValid)
                {
                    StorageManager.RequestMemoryUnit();
                }
                else
                {
                    LoadGameData();
                    SaveGameData();
                    if (LastScoreInsert == 0)
                    {
                        ((LevelCompleteDialog)GameObjects["LevelComplete"]).HasNewScore = true;
                        (GameObjects["LevelComplete"] as LevelCompleteDialog).NewScore();
                    }
                }

            
            

        }

        /// <summary>
        /// callback for when the level intro is done and we want to start running again
        /// </summary>
        public void StartRunningAgain()
        {
            // Resumes play after a level intro or a death.
            CurrentLevelState = GameConstants.LevelState.Playing;
            // A new Random per call picks a track.
            Random ramblin = new Random();
            int m = ramblin.Next(BackGroundMusic.Count);
            MediaPlayer.Play(BackGroundMusic[m]);
        }

        /// <summary>
        /// Handles a death: stops music, clears ride, drop and meter state, and queues the respawn.
        /// </summary>
        public void GameOver()
        {
            MediaPlayer.Stop();
            // Riding, dropped platforms and meter charge are cleared so the next attempt starts
            // clean.
            CurrentlyRiding = null;
            IgnoreCollisions.Clear();
            JumpPower = 0;
            JumpMeter.Visible = false;
            JumpMeter.Total = 100;
            JumpMeter.Current = 0;
            Cue c = XnaGame.XnaGame.GameSoundBank.GetCue("ded");
            c.Play();

            // Speed-pump levels restart standing with drag.
            if (CurrentLevelType == GameConstants.ArcheType.SpeedPump)
            {
                AvatarVelocity = new Vector3(0, 0, 0);
                AvatarAcceleration = new Vector3(-100, -1300, 0);
            }


            // Dead stops physics and collision in Update and keeps the pause button from working.
            CurrentLevelState = GameConstants.LevelState.Dead;
            // Action order handed to LevelRoot: wait 0.3 seconds, DelayedReset, move back to X 200
            // over 1 second, wait 0.3 seconds, StartRunningAgain.
            LevelRoot.RunAction(XnaGame.Actions.IntervalAction.Create(TimeSpan.FromSeconds(0.3f)));
            LevelRoot.RunAction(XnaGame.Actions.CallBackAction.Create(DelayedReset));
            LevelRoot.RunAction(XnaGame.Actions.MoveTo.Create(new Vector3(200,0,LevelRoot.Position.Z), TimeSpan.FromSeconds(1)));
            LevelRoot.RunAction(XnaGame.Actions.IntervalAction.Create(TimeSpan.FromSeconds(0.3f)));
            LevelRoot.RunAction(XnaGame.Actions.CallBackAction.Create(StartRunningAgain));
            
        }

        /// <summary>
        /// will be reset after the gameover music
        /// </summary>
        public void DelayedReset()
        {
            // Back to the entrance spawn point, matching StartLevel.
            CurrentAvatar.Position = new Vector3(ActiveLevel.Entrance.Position.X + ActiveLevel.Entrance.Width / 2,
                    ActiveLevel.Entrance.Position.Y - ActiveLevel.Entrance.Height, DepthAvatar);
            // Hidden, then shown again after 1.25 seconds; StopAndGoUpdate does not move her while
            // hidden.
            CurrentAvatar.Visible = false;
            CurrentAvatar.RunAction(XnaGame.Actions.IntervalAction.Create(TimeSpan.FromSeconds(1.25f)));
            CurrentAvatar.RunAction(XnaGame.Actions.VisibleAction.Create(true));
            AvatarPosition = CurrentAvatar.Position;
            // Vertical speed cleared, forward speed kept.
            AvatarVelocity += new Vector3(0, -AvatarVelocity.Y, 0);
            // Moves the flag to the furthest point reached on this attempt.
            PlaceMarker();
            ResetDropSpikes();
            ResetPlatforms();
            ResetGroundSpikes();
            ResetWallsOfDeath();
            // Every death counts as one more attempt, including a restart from the pause menu.
            Attempts++;

        }

        /// <summary>
        /// Sends every floating platform back to its start state.
        /// </summary>
        public void ResetPlatforms()
        {
            for (int i = 0; i < ActiveLevel.ActiveFloatingPlatforms.Count; i++)
            {
                ActiveLevel.ActiveFloatingPlatforms[i].resetPlatform();
            }
        }

        /// <summary>
        /// Sends every ground spike back to its start state.
        /// </summary>
        public void ResetGroundSpikes()
        {
            for (int i = 0; i < ActiveLevel.ActiveGroundSpikes.Count; i++)
            {
                ActiveLevel.ActiveGroundSpikes[i].resetPlatform();
            }
        }

        /// <summary>
        /// Sends every drop spike back to its start state.
        /// </summary>
        public void ResetDropSpikes()
        {
            for (int i = 0; i < ActiveLevel.ActiveDropSpikes.Count; i++)
            {
                ((DropSpike)ActiveLevel.ActiveDropSpikes[i]).resetSpike();
            }
        }

        /// <summary>
        /// Sends every spike wall back to its start state.
        /// </summary>
        public void ResetWallsOfDeath()
        {
            for (int i = 0; i < ActiveLevel.ActiveWallsOfDeath.Count; i++)
            {
                ((WallOfDeath)ActiveLevel.ActiveWallsOfDeath[i]).resetWall();
            }
        }

        /// <summary>
        /// easy to encapsulate
        /// </summary>
        public void PauseAllSound()
        {
            // Pauses music only if it is playing, so a stopped track stays stopped.
            if(MediaPlayer.State == MediaState.Playing)
            {
                MediaPlayer.Pause();
            }
            // Also pauses the cue sounds.
            Sound.PauseAllSounds();

        }

        /// <summary>
        /// easy to encapsulate
        /// </summary>
        public void ResumeAllSound()
        {
            // Resumes music only if it was paused.
            if(MediaPlayer.State == MediaState.Paused)
            {
                MediaPlayer.Resume();
            }
            Sound.ResumeAllSounds();
        }

        /// <summary>
        /// Paused if either the game or the level is in its paused state, otherwise whatever the
        /// base class reports.
        /// </summary>
        public bool IsGamePaused()
        {
            if (GameState == PlayState.Paused || CurrentLevelState == GameConstants.LevelState.Paused)
            {
                return true;
            }
            return GamePaused;
        }

        /// <summary>
        /// overrides the base game class so we can turn the sound off
        /// </summary>
        protected override void GameWasPaused()
        {
            // Ignored until a level has been started.
            if (Loaded)
            {
                PauseAllSound();
                base.GameWasPaused();

                // Saved so GameWasUnPaused can tell whether the trial ended during the pause.
                PriorTrialMode = IsTrialMode;

                // A finished level, a death in progress or the start hold is never put into the
                // paused state, so its timed actions keep running.
                if ((GameState == PlayState.Playing) && (CurrentLevelState != GameConstants.LevelState.Complete) && (CurrentLevelState != GameConstants.LevelState.Dead) && (CurrentLevelState != GameConstants.LevelState.Starting))
                {
                    

                    // Shows the pause menu over PunchOut and hides the HUD.
                    CurrentLevelState = GameConstants.LevelState.Paused;
                    PunchOut.RemoveFromParent();
                    SceneRoot.AddChild(PunchOut);
                    PunchOut.Visible = true;
                    LevelSprite.Visible = false;
                    ScoreSprite.Visible = false;
                    // Detached first so the instant pop-in starts clean.
                    GameObjects["PauseMenu"].RemoveFromParent();
                    (GameObjects["PauseMenu"] as PauseDialog).InstantPopIn(SceneRoot);
                }
            }
        }

        /// <summary>
        /// overrides base class for when we unpause
        /// </summary>
        protected override void GameWasUnPaused()
        {
            // Ignored until a level has been started.
            if (Loaded)
            {
                // A purchase during the pause drops the trial wall and upsell and puts play back
                // on.
                if (PriorTrialMode && !IsTrialMode) //need to go back to level and dismiss it
                {
                    CheckTrialWall = -1;
                    TrialWall.RemoveFromParent();
                    GameState = PlayState.Playing;
                    GameObjects["Upsell"].RemoveFromParent();
                    PunchOut.RemoveFromParent();
                }
                if (MediaPlayer.State == MediaState.Paused)
                {
                    MediaPlayer.Resume();
                }
                Sound.ResumeAllSounds();
            }
            // Base handling runs even before a level is loaded.
            base.GameWasUnPaused();
        }


        /// <summary>
        /// button handler
        /// </summary>
        /// <param name="player"></param>
        /// <param name="b"></param>
        public override void ButtonPushed(PlayerIndex player, Buttons b)
        {
            // Press-start screen: Start chooses the player and scrolls into the menu.
            if (GameState == PlayState.PressStart)
            {
                if (b == Buttons.Start)
                {
                    // The pressing controller is kept even if nobody is signed in on it.
                    SignedInGamer Sg = SignedInGamer.SignedInGamers[player];
                    ChosenPlayer = player;
                    if (Sg != null)
                    {
                        // Signed in: the gamer's own index is used.
                        ChosenPlayer = Sg.PlayerIndex;
                        GameObjects["MainMenuBackDrop"].RemoveFromParent();
                        SceneRoot.AddChild(GameObjects["MainMenuBackDrop"]); //again backdrop has to come after
                        GameObjects["MainMenuLogo"].RemoveFromParent();
                        SceneRoot.AddChild(GameObjects["MainMenuLogo"]);

                        // Menu logo hidden off screen; the backdrop is placed 1080 below, ready to
                        // scroll up.
                        GameObjects["MainMenuLogo"].Position = new Vector3(0, -1080, DepthMenu);
                        GameObjects["MainMenuBackDrop"].Position = new Vector3(0, -1080, -1001);

                        GameObjects["MainMenuLogo"].Visible = false;
                        GameObjects["MainMenuLogo"].KillAllActions();
                        GameObjects["MainMenuBackDrop"].KillAllActions();

                        GameObjects["PressStart"].RemoveFromParent();
                        GameObjects["ScalingText"].RemoveFromParent();

                        // Logo, backdrop and top panel all move up by 1080 over 1.5 seconds.
                        GameObjects["Logo"].RunAction(XnaGame.Actions.MoveTo.Create(GameObjects["Logo"].Position + new Vector3(0, 1080, 0), TimeSpan.FromSeconds(1.5)));
                        GameObjects["MainMenuBackDrop"].RunAction(XnaGame.Actions.MoveTo.Create(new Vector3(0, 0,-1010), TimeSpan.FromSeconds(1.5)));
                        GameObjects["PressStartBack"].RunAction(XnaGame.Actions.MoveTo.Create(GameObjects["PressStartBack"].Position + new Vector3(0, 1080, 0), TimeSpan.FromSeconds(1.5)));
                        
                        // Menu built once the backdrop's scroll ends.
                        GameObjects["MainMenuBackDrop"].RunAction(XnaGame.Actions.CallBackAction.Create(MenuDoneScrolling));
                        GameState = PlayState.BasicMenu;
                    }
                    else
                    {
                        // Not signed in: open the sign-in for one player; any error is ignored.
                        try
                        {
                            Guide.ShowSignIn(1, true);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            else if (GameState == PlayState.BasicMenu)
            {

                // Menu input is taken only while the menu reports itself enabled.
                if ((GameObjects["MainMenu"] as MenuObject).IsEnabled)
                {
                    Dialog.Selection s = (GameObjects["MainMenu"] as MenuObject).ButtonPushed(b);
                    if (s == Dialog.Selection.Quit)
                    {
                        Exit();
                    }
                    else if (s == Dialog.Selection.Editor)
                    {
                        // Editor: clears the scene and shows the level list.
                        GameState = PlayState.EditorLevelSelect;
                        LevelRoot.Children.Clear();
                        SceneRoot.Children.Clear();

                        // Coordinate readouts are added to the HUD only on the first visit.
                        if (!RenderManager.HudList.Contains(EditorWorldX))
                        {
                            RenderManager.HudList.Add(EditorWorldX);
                            RenderManager.HudList.Add(EditorWorldY);
                            EditorWorldY.Position = new Vector3(400, 50, 0);
                            EditorWorldX.Position = new Vector3(700, 50, 0);
                            EditorWorldX.Text = "";
                            EditorWorldY.Text = "";
                        }

                        // List filled before it pops in.
                        EditorLevelSelect dialog = (EditorLevelSelect)GameObjects["EditorLevelSelect"];
                        dialog.ListLevels();
                        dialog.PopIn(SceneRoot);
                    }
                    else if(s == Dialog.Selection.GiveAway)
                    {
                        // Give-away screen over PunchOut, with the menu popped out.
                        PunchOut.RemoveFromParent();
                        SceneRoot.AddChild(PunchOut);
                        PunchOut.Visible = true;
                        (GameObjects["MainMenu"] as MenuObject).PopOut();
                        GiveAwayDialog dialog = (GameObjects["GiveAway"] as GiveAwayDialog);
                        dialog.PopIn(SceneRoot);
                        GameState = PlayState.AskForGiveAway;

                    }
                    else if (s == Dialog.Selection.Play)
                    {
                        // Play always starts from grass level 1.
                        CurrentStage = GameConstants.StageType.Grass;
                        StartLevel(1);

                    }
                    else if (s == Dialog.Selection.HighScores)
                    {
                        // Scores need a storage device; the picker's result arrives in
                        // OnMemoryUnitSelected.
                        if (!StorageManager.MemoryUnitValid)
                        {
                            StorageManager.RequestMemoryUnit();
                        }
                        else
                        {
                            DisplayHighScores();
                        }
                    }
                    else if (s == Dialog.Selection.HowToPlay)
                    {
                        // Instructions over PunchOut, with the menu popped out.
                        PunchOut.RemoveFromParent();
                        SceneRoot.AddChild(PunchOut);
                        PunchOut.Visible = true;
                        (GameObjects["MainMenu"] as MenuObject).PopOut();
                        InstructionsDialog dialog = (GameObjects["InstructionsDialog"] as InstructionsDialog);
                        dialog.PopIn(SceneRoot);
                        GameState = PlayState.Instructions;
                    }
                }
            }
            else if (GameState == PlayState.AskForGiveAway)
            {
                // Any face button closes the give-away screen back to the menu, once it is
                // enabled.
                switch (b)
                {
                    case Buttons.A:
                    case Buttons.B:
                    case Buttons.X:
                    case Buttons.Y:
                        GiveAwayDialog dialog = (GameObjects["GiveAway"] as GiveAwayDialog);
                        if (dialog.IsEnabled)
                        {
                            QuitToMenu();
                        }
                        break;
                }
            }
            else if (GameState == PlayState.AskForUpsell)
            {
                switch (b)
                {
                    case Buttons.A:
                    case Buttons.B:
                    case Buttons.X:
                    case Buttons.Y:
                        UpsellDialog dialog = (GameObjects["Upsell"] as UpsellDialog);
                        if (dialog.IsEnabled)
                        {
                            // Upsell: A opens the purchase screen; B, X or Y closes it and turns
                            // the trial wall off.
                            if (b == Buttons.A)
                            {
                                ShowPurchaseScreen(ChosenPlayer);
                            }
                            else
                            {
                                // Closing the dialog lets the level carry on past the wall.
                                dialog.RemoveFromParent();
                                PunchOut.RemoveFromParent();
                                CheckTrialWall = -1;

                                // CurrentLevel 5 returns to the menu instead of continuing.
                                if (CurrentLevel == 5)
                                {
                                    GameState = PlayState.Playing;
                                    QuitToMenu();
                                }
                                else
                                {
                                    GameState = PlayState.Playing;
                                }
                            }
                        }
                        break;
                    
                }
            }
            else if (GameState == PlayState.EditorLevelSelect)
            {
                // Once a level is picked, every button goes to the editor controls.
                if (EditorModeLevelSelected)
                {
                    EditorButtonPushed(player, b);
                }
                else
                {
                    // The list returns a single pair of level number and stage.
                    Dictionary<int, GameConstants.StageType> level = (GameObjects["EditorLevelSelect"] as EditorLevelSelect).ButtonPushed(b);
                    Trace.Write("level select, taking input " + level.ToString() + "\n");
                    // A key of -1 means no level was chosen yet.
                    if (!level.ContainsKey(-1))
                    {
                        EditorLevelSelect dialog = (EditorLevelSelect)GameObjects["EditorLevelSelect"];
                        dialog.PopOut();
                        EditorModeLevelSelected = true;
                        int levelSelection = 0;
                        GameConstants.StageType stageSelection = GameConstants.StageType.Grass;

                        // The last pair in the dictionary wins.
                        foreach (KeyValuePair<int, GameConstants.StageType> keyval in level)
                        {
                            levelSelection = (int)keyval.Key;
                            stageSelection = (GameConstants.StageType)keyval.Value;
                        }

                        // Grass level 0 is built as the editing scene.
                        CurrentStage = GameConstants.StageType.Grass;
                        StartLevel(0);
                        // Put back after StartLevel set Playing; Update still takes the editor
                        // path because EditorModeLevelSelected is checked first.
                        GameState = PlayState.EditorLevelSelect;

                        // The chosen level's objects are laid out as editable sprites.
                        AddExistingObjects(levelSelection, stageSelection);

                        // Cursor sprite for the current palette index.
                        ObjectToPlace = new SpriteObject(Textures[WorldObjects[PlaceIndex].TexturePath]);
                        CurrentAvatar.RemoveFromParent();
                        LevelRoot.AddChild(ObjectToPlace);
                        // The avatar is removed and the level sits at X 0 while editing.
                        LevelRoot.Position = new Vector3(0, 0, LevelRoot.Position.Z);
                    }
                }
            }
            else if (GameState == PlayState.Playing)
            {
                // Only the chosen player's controller plays.
                if (ChosenPlayer == player)
                {
                    // Start or Back pauses, but not while either completion timer is running.
                    if (((b == Buttons.Start) || (b == Buttons.Back)) && (CurrentLevelState == GameConstants.LevelState.Playing))
                    {
                        if ((LevelFinish <= TimeSpan.Zero) && (LevelFinish2 <= TimeSpan.Zero))
                        {
                            GameWasPaused();
                        }
                    }
                    else if (CurrentLevelState == GameConstants.LevelState.Paused)
                    {
                        // The pause menu reports the chosen option.
                        PauseDialog.Selection s = (GameObjects["PauseMenu"] as PauseDialog).ButtonPushed(b);
                        if (s == PauseDialog.Selection.Quit)
                        {
                            QuitToMenu();
                        }
                        else if (s == PauseDialog.Selection.Restart)
                        {
                            // Restart counts as a death, so the attempt counter goes up.
                            GameOver();
                            GameWasUnPaused();
                            (GameObjects["PauseMenu"] as PauseDialog).PopOut();
                            LevelSprite.Visible = true;
                            ScoreSprite.Visible = true;
                            PunchOut.RemoveFromParent();
                        }
                        else if (s == PauseDialog.Selection.Resume)
                        {
                            // Resume: Playing again, dialog closed, HUD shown.
                            CurrentLevelState = GameConstants.LevelState.Playing;
                            (GameObjects["PauseMenu"] as PauseDialog).PopOut();
                            LevelSprite.Visible = true;
                            ScoreSprite.Visible = true;
                            PunchOut.RemoveFromParent();
                            GameWasUnPaused();
                        }
                    }
                    else if (CurrentLevelState == GameConstants.LevelState.Complete)
                    {
                        // Next level only after both completion timers have run out.
                        LevelCompleteDialog.Selection s = (GameObjects["LevelComplete"] as LevelCompleteDialog).ButtonPushed(b);
                        if ((LevelFinish <= TimeSpan.Zero) && (LevelFinish2 <= TimeSpan.Zero))
                        {
                            if (s == LevelCompleteDialog.Selection.NextLevel)
                            {
                                (GameObjects["LevelComplete"] as LevelCompleteDialog).PopOut();
                                StartLevel(CurrentLevel);
                            }
                        }
                    }
                    else if (CurrentLevelState == GameConstants.LevelState.Playing)
                    {
                        // Routes the press to the handler for this level's archetype.
                        if (CurrentLevelType == GameConstants.ArcheType.Jump)
                        {
                            JumpPushed(b);
                        }
                        else if (CurrentLevelType == GameConstants.ArcheType.SpeedPump)
                        {
                            SpeedPumpPushed(b);
                        }
                        else if (CurrentLevelType == GameConstants.ArcheType.Fall)
                        {
                            FallPushed(b);
                        }
                        else if (CurrentLevelType == GameConstants.ArcheType.Duck)
                        {
                            DuckPushed(b);
                        }
                        else if (CurrentLevelType == GameConstants.ArcheType.PlatformRider)
                        {
                            RiderPushed(b);
                        }
                        else if (CurrentLevelType == GameConstants.ArcheType.Joust)
                        {
                            JoustPushed(b);
                        }
                        else if (CurrentLevelType == GameConstants.ArcheType.Spring)
                        {
                            SpringPushed(b);
                        }
                        else if (CurrentLevelType == GameConstants.ArcheType.StopGo)
                        {
                            StopAndGoPushed(b);
                        }
                        else if (CurrentLevelType == GameConstants.ArcheType.MeterNoRun)
                        {
                            MeterNoRunPushed(b);
                        }
                        else if (CurrentLevelType == GameConstants.ArcheType.MeterJump)
                        {
                            MeterJumpPushed(b);
                        }
                    }
                }
            }
            else if (GameState == PlayState.Instructions)
            {
                // Instructions dialog returns 1 when it should close; that reopens the main menu.
                InstructionsDialog dialog = (GameObjects["InstructionsDialog"] as InstructionsDialog);
                int pressed = dialog.ButtonPushed(b);
                if (pressed == 1)
                {
                    dialog.RemoveFromParent();
                    PunchOut.RemoveFromParent();
                    GameState = PlayState.BasicMenu;
                    GameObjects["MainMenu"].RemoveFromParent();
                    (GameObjects["MainMenu"] as MenuObject).PopIn(this.SceneRoot);
                }

            }
            else if (GameState == PlayState.HighScore)
            {
                // Score dialog returns 1 when it should close; that hides the rows and reopens the
                // main menu.
                HighScoresDialog dialog = GameObjects["HighScoresDialog"] as HighScoresDialog;
                int pressed = dialog.ButtonPushed(b);
                if (pressed == 1)
                {
                    TurnOffHighScoreNames();
                    dialog.RemoveFromParent();
                    PunchOut.RemoveFromParent();
                    GameState = PlayState.BasicMenu;
                    GameObjects["MainMenu"].RemoveFromParent();
                    (GameObjects["MainMenu"] as MenuObject).PopIn(this.SceneRoot);
                }
            }
            // Base handling runs after every state's own handling.
            base.ButtonPushed(player, b);
        }

        /// <summary>
        /// Only the meter and rider archetypes act on release.
        /// </summary>
        public override void ButtonReleased(PlayerIndex player, Buttons b)
        {
            // Releases count only while actually playing.
            if (GameState == PlayState.Playing)
            {
                if (CurrentLevelState == GameConstants.LevelState.Playing)
                {
                    if (CurrentLevelType == GameConstants.ArcheType.MeterJump)
                    {
                        MeterJumpReleased(b);
                    }
                    else if (CurrentLevelType == GameConstants.ArcheType.MeterNoRun)
                    {
                        MeterNoRunReleased(b);
                    }
                    else if (CurrentLevelType == GameConstants.ArcheType.PlatformRider)
                    {
                        RiderReleased(b);
                    }
                }
            }
            base.ButtonReleased(player, b);
        }

        /// <summary>
        /// Leaves a four-second snapshot of the flying tracer pair, plus yellow dots 50 units ahead
        /// and behind each, to trace the jump arc.
        /// </summary>
        public void SpawnTracer()
        {
            SpriteObject TracerTopClone = new SpriteObject(Textures["Art/tracer"]);
            SpriteObject TracerBottomClone = new SpriteObject(Textures["Art/tracer"]);
            SpriteObject RunTop = new SpriteObject(Textures["Art/white_pixel"]);
            SpriteObject RunBottom = new SpriteObject(Textures["Art/white_pixel"]);
            SpriteObject RunTopL = new SpriteObject(Textures["Art/white_pixel"]);
            SpriteObject RunBottomL = new SpriteObject(Textures["Art/white_pixel"]);
            RunTop.Color = Color.Yellow;
            RunBottom.Color = Color.Yellow;
            RunTopL.Color = Color.Yellow;
            RunBottomL.Color = Color.Yellow;

            // Copies take the tracers' current positions.
            TracerTopClone.Position = TracerTop.Position;
            TracerBottomClone.Position = TracerBottom.Position;
            RunTop.Position = TracerTop.Position + new Vector3(50, 0, 0);
            RunBottom.Position = TracerBottom.Position + new Vector3(50, 0, 0);

            RunTopL.Position = TracerTop.Position + new Vector3(-50, 0, 0);
            RunBottomL.Position = TracerBottom.Position + new Vector3(-50, 0, 0);
            // Each copy waits 4 seconds and is then killed.
            TracerTopClone.RunAction(XnaGame.Actions.IntervalAction.Create(TimeSpan.FromSeconds(4)));
            TracerBottomClone.RunAction(XnaGame.Actions.IntervalAction.Create(TimeSpan.FromSeconds(4)));
            RunTop.RunAction(XnaGame.Actions.IntervalAction.Create(TimeSpan.FromSeconds(4)));
            RunBottom.RunAction(XnaGame.Actions.IntervalAction.Create(TimeSpan.FromSeconds(4)));
            RunTopL.RunAction(XnaGame.Actions.IntervalAction.Create(TimeSpan.FromSeconds(4)));
            RunBottomL.RunAction(XnaGame.Actions.IntervalAction.Create(TimeSpan.FromSeconds(4)));

            TracerTopClone.RunAction(XnaGame.Actions.KillAction.Create());
            TracerBottomClone.RunAction(XnaGame.Actions.KillAction.Create());
            RunTop.RunAction(XnaGame.Actions.KillAction.Create());
            RunBottom.RunAction(XnaGame.Actions.KillAction.Create());
            RunTopL.RunAction(XnaGame.Actions.KillAction.Create());
            RunBottomL.RunAction(XnaGame.Actions.KillAction.Create());

            // Added under LevelRoot so they scroll with the level.
            LevelRoot.AddChild(TracerTopClone); //so it doesnt layer
            LevelRoot.AddChild(TracerBottomClone); //so it doesnt layer
            LevelRoot.AddChild(RunTop); //so it doesnt layer
            LevelRoot.AddChild(RunBottom); //so it doesnt layer
            LevelRoot.AddChild(RunTopL); //so it doesnt layer
            LevelRoot.AddChild(RunBottomL); //so it doesnt layer

            // Next snapshot in 0.06 seconds, counted down by EditorUpdate.
            TracerSpawn = TimeSpan.FromSeconds(0.06f);

        }

        /// <summary>
        /// Progress, camera, trial wall, falling and exit checks shared by every archetype.
        /// </summary>
        public void AllLevelTypesUpdate(TimeSpan dt)
        {
           
            // During the completion wind-down only the timer runs; at zero the first completion
            // stage starts.
            if (LevelFinish > TimeSpan.Zero)
            {
                LevelFinish -= dt;
                if (LevelFinish <= TimeSpan.Zero)
                {
                    DoLevelCompleteFirst();
                }
            }
            else
            {
                // New ground adds its distance to PartialScore: moving from 1000 to 1012 adds 12.
                if (CurrentAvatar.Position.X > FurthestDistance)
                {
                    int diff = (int)(CurrentAvatar.Position.X - FurthestDistance);
                    FurthestDistance = CurrentAvatar.Position.X;
                    PartialScore += diff;
                    // Passing the old marker fades it out, if it is not already animating.
                    if ((FurthestDistance > FurthestFlag.Position.X) && (FurthestFlag.HasNoActions == true))
                    {
                        FurthestFlag.RunAction(ColorTo.Create(new Color(255, 255, 255, 0),TimeSpan.FromSeconds(0.4f)));
                    }
                    
                }

                // Reaching the trial wall opens the upsell and skips the rest of the frame.
                if ((CheckTrialWall > 0) && (CurrentAvatar.Position.X > CheckTrialWall))
                {
                    PunchOut.RemoveFromParent();
                    SceneRoot.AddChild(PunchOut);
                    PunchOut.Visible = true;
                    GameState = PlayState.AskForUpsell;
                    (GameObjects["Upsell"] as UpsellDialog).PopIn(SceneRoot);
                    return;
                }
                // Camera: past X 200, the level is shifted so she stays at screen X 400. At X 1000
                // LevelRoot goes to -600.
                if (CurrentAvatar.Position.X > 200)
                {
                    LevelRoot.Position = new Vector3((int)(-CurrentAvatar.Position.X + 400), 0, DepthLevel);
                    // Scrolling stops at minus twice the exit's X: an exit at 3000 stops it at
                    // -6000.
                    if (LevelRoot.Position.X <= -ActiveLevel.Exit.Position.X * 2)
                    {
                        LevelRoot.Position = new Vector3(-ActiveLevel.Exit.Position.X * 2, 0, LevelRoot.Position.Z);
                    }
                }
                // Falling below -1050 is a death.
                if (CurrentAvatar.Position.Y < -1050)
                {
                    GameOver();
                }
                if (CurrentAvatar.Position.X > ActiveLevel.Exit.Position.X)
                {
                    if (CurrentAvatar.Position.Y > ActiveLevel.Exit.Position.Y - ActiveLevel.Exit.Height - 20)
                    {
                        LevelComplete();
                    }
                }
            }
        }

        /// <summary>
        /// Advances the actions on the ten score rows every frame, whatever screen is up.
        /// </summary>
        public void TickScores(TimeSpan dt)
        {
            for (int i = 0; i < 10;i++ )
            {
                HighScoresPlayerScores[i].Tick(dt);
                HighScoresPlayerNames[i].Tick(dt);
                HighScoresBalls[i].Tick(dt);
                HighScoresLevels[i].Tick(dt);
            }
        }

        /// <summary>
        /// Per-frame dispatch on game state, then the base update and HUD.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            ElapsedTime += gameTime.ElapsedGameTime;
            TickScores(gameTime.ElapsedGameTime);
            // Editor first, whatever GameState says.
            if(EditorModeLevelSelected)
            {
                UpdatePlacer(gameTime.ElapsedGameTime);
                UpdateLevelPlacement(gameTime.ElapsedGameTime);
                EditorUpdate(gameTime.ElapsedGameTime);
            }
            else if (GameState == PlayState.PressStart)
            {
                // Storage manager is only ticked on the press-start screen.
                XnaGame.XnaGame.StorageManager.Update(gameTime.ElapsedGameTime, this);
                UpdateGlobalScale(gameTime.ElapsedGameTime);
            }
            else if (GameState == PlayState.HighScore)
            {
                // Score pages change on a timer: fade out, refill, fade in.
                if (ScoresTimer > TimeSpan.Zero)
                {
                    ScoresTimer -= gameTime.ElapsedGameTime;
                    if (ScoresTimer <= TimeSpan.Zero)
                    {
                        // Pages cycle 0, 1, 2, 0.
                        ScoresPage = (ScoresPage + 1) % 3;
                        for (int j = 0; j < 10; j++)
                        {
                            HighScoresPlayerScores[j].RunAction(ColorTo.Create(new Color(255, 255, 255, 0), TimeSpan.FromSeconds(0.5)));
                            // The refill is queued after the score column's fade-out and before
                            // its fade-in.
                            HighScoresPlayerScores[j].RunAction(CallBackAction.Create(SetDisplayHighScores));
                            HighScoresPlayerScores[j].RunAction(ColorTo.Create(Color.White, TimeSpan.FromSeconds(0.5)));
                            HighScoresPlayerNames[j].RunAction(ColorTo.Create(new Color(255, 255, 255, 0), TimeSpan.FromSeconds(0.5)));
                            HighScoresPlayerNames[j].RunAction(ColorTo.Create(Color.White, TimeSpan.FromSeconds(0.5)));
                            HighScoresBalls[j].RunAction(ColorTo.Create(new Color(255, 255, 255, 0), TimeSpan.FromSeconds(0.5)));
                            HighScoresBalls[j].RunAction(ColorTo.Create(Color.White, TimeSpan.FromSeconds(0.5)));
                            HighScoresLevels[j].RunAction(ColorTo.Create(new Color(255, 255, 255, 0), TimeSpan.FromSeconds(0.5)));
                            HighScoresLevels[j].RunAction(ColorTo.Create(Color.White, TimeSpan.FromSeconds(0.5)));
                        }

                        // Later pages stay up for 5 seconds.
                        ScoresTimer = TimeSpan.FromSeconds(5);
                    }
                }
            }
            else if (GameState == PlayState.Playing)
            {

                // The level's own objects tick in every play sub-state, including starting, dead
                // and complete.
                ActiveLevel.OnTick(gameTime.ElapsedGameTime);

                if (CurrentLevelState == GameConstants.LevelState.Playing)
                {
                    AllLevelTypesUpdate(gameTime.ElapsedGameTime);

                    // Checked again, since AllLevelTypesUpdate can end play by dying or finishing.
                    if (CurrentLevelState == GameConstants.LevelState.Playing)
                    {
                        if (CurrentLevelType == GameConstants.ArcheType.Jump)
                        {
                            JumpUpdate(gameTime.ElapsedGameTime);
                        }
                        else if (CurrentLevelType == GameConstants.ArcheType.SpeedPump)
                        {
                            SpeedPumpUpdate(gameTime.ElapsedGameTime);
                        }
                        else if (CurrentLevelType == GameConstants.ArcheType.Fall)
                        {
                            FallUpdate(gameTime.ElapsedGameTime);
                        }
                        else if (CurrentLevelType == GameConstants.ArcheType.PlatformRider)
                        {
                            RiderUpdate(gameTime.ElapsedGameTime);
                        }
                        else if (CurrentLevelType == GameConstants.ArcheType.Joust)
                        {
                            JoustUpdate(gameTime.ElapsedGameTime);
                        }
                        else if (CurrentLevelType == GameConstants.ArcheType.MeterNoRun)
                        {
                            MeterNoRunUpdate(gameTime.ElapsedGameTime);
                        }
                        else if (CurrentLevelType == GameConstants.ArcheType.Spring)
                        {
                            SpringUpdate(gameTime.ElapsedGameTime);
                        }
                        else if (CurrentLevelType == GameConstants.ArcheType.StopGo)
                        {
                            StopAndGoUpdate(gameTime.ElapsedGameTime);
                        }
                        else if (CurrentLevelType == GameConstants.ArcheType.Duck)
                        {
                            DuckUpdate(gameTime.ElapsedGameTime);
                        }
                        else if (CurrentLevelType == GameConstants.ArcheType.MeterJump)
                        {
                            MeterJumpUpdate(gameTime.ElapsedGameTime);
                        }
                        // Shared hazard checks after the move, in a fixed order.
                        CheckBalls(gameTime.ElapsedGameTime);
                        CheckBlocks(gameTime.ElapsedGameTime);
                        CheckGroundSpikes(gameTime.ElapsedGameTime);
                        CheckDropSpikes(gameTime.ElapsedGameTime);
                        CheckWallsOfDeath(gameTime.ElapsedGameTime);
                        // Spring levels test boards only on a press.
                        if (CurrentLevelType != GameConstants.ArcheType.Spring)
                        {
                            CheckSpringBoards(gameTime.ElapsedGameTime);
                        }
                    }
                }
                else if (CurrentLevelState == GameConstants.LevelState.Complete)
                {
                    // Counts down to the complete dialog.
                    if (LevelFinish2 > TimeSpan.Zero)
                    {
                        LevelFinish2 -= gameTime.ElapsedGameTime;
                        if (LevelFinish2 <= TimeSpan.Zero)
                        {
                            DoLevelCompleteSecond();
                        }
                    }
                    
                }
            }
            // Base update runs actions and input before the HUD refresh.
            base.Update(gameTime);

            // HUD updated in every state.
            UpdateHud(gameTime.ElapsedGameTime);
        }

        /// <summary>
        /// helper method to create items to place
        /// </summary>
        /// <param name="placeIndex"></param>
        /// <returns></returns>
        public SpriteObject CreateObjectToPlace(int placeIndex)
        {
            // Builds the cursor preview for palette entry placeIndex.
            SpriteObject newObjectToPlace = null;
            // Drop spikes get a tracer child marking where they trigger: xTriggerRange to the
            // left, two heights below.
            if (WorldObjects[placeIndex].IsDropSpike)
            {
                // The type is read through the PlaceIndex field, so callers pass PlaceIndex as the
                // argument.
                newObjectToPlace = new DropSpike(Textures[WorldObjects[placeIndex].TexturePath], WorldObjects[PlaceIndex].ObjectType);
                SpriteObject editorTracer = new SpriteObject(Textures["Art/tracer"]);
                editorTracer.Position = new Vector3(-((DropSpike)newObjectToPlace).xTriggerRange, -newObjectToPlace.Height * 2, newObjectToPlace.Position.Z);
                newObjectToPlace.AddChild(editorTracer);
            }
            else if (WorldObjects[placeIndex].ObjectType == GameConstants.LevelObjects.RiseFallPlatform)
            {
                newObjectToPlace = new SpriteObject(Textures[WorldObjects[placeIndex].TexturePath]);
                SpriteObject editorTracer = new SpriteObject(Textures["Art/tracer"]);
                // Rising platforms: a tracer 400 above, matching the default move distance.
                editorTracer.Position = new Vector3(0, 400, -1);
                newObjectToPlace.AddChild(editorTracer);
                
            }
            else if (WorldObjects[placeIndex].ObjectType == GameConstants.LevelObjects.CyclingPlatformLeft)
            {
                newObjectToPlace = new SpriteObject(Textures[WorldObjects[placeIndex].TexturePath]);
                SpriteObject editorTracer = new SpriteObject(Textures["Art/tracer"]);
                // Left-cycling platforms: a tracer 400 to the left.
                editorTracer.Position = new Vector3(-400, 0, -1);
                newObjectToPlace.AddChild(editorTracer);
                
            }
            else if (WorldObjects[placeIndex].ObjectType == GameConstants.LevelObjects.CyclingPlatform)
            {
                newObjectToPlace = new SpriteObject(Textures[WorldObjects[placeIndex].TexturePath]);
                SpriteObject editorTracer = new SpriteObject(Textures["Art/tracer"]);
                // Cycling platforms: a tracer 400 past the right edge.
                editorTracer.Position = new Vector3(newObjectToPlace.Width + 400, 0, -1);
                newObjectToPlace.AddChild(editorTracer);
                
            }
            else 
            {
                // Every other entry is a plain sprite.
                newObjectToPlace = new SpriteObject(Textures[WorldObjects[placeIndex].TexturePath]);
            }
            return newObjectToPlace;
        }

        /// <summary>
        /// Editor controls.
        /// </summary>
        public void EditorButtonPushed(PlayerIndex player, Buttons b)
        {
            Trace.WriteLine("<!-- taking input " + b.ToString());
            // Start prints the placed objects as LevelData XML to the trace output.
            if (b == Buttons.Start)
            {
                Trace.WriteLine("<!-- ******************** level editor output ******************** -->");
                Trace.WriteLine("<LevelData>");
                Trace.WriteLine("<stageType>" + PlacedObjectStageType + "</stageType>");
                Trace.WriteLine("<archeType>" + PlacedObjectArcheType + "</archeType>");
                Trace.WriteLine("<levelObjects>");
                // One LevelObject per placed sprite, paired with its type.
                for (int i = 0; i < PlacedObjects.Count; i++)
                {
                    GameObject go = PlacedObjects[i];
                    GameConstants.LevelObjects currType = PlacedObjectTypes[i];
                    Trace.Write("<LevelObject>");
                    Trace.Write("<objectType>" + currType.ToString() + "</objectType>");
                    Trace.Write("<x>" + go.Position.X + "</x>");
                    Trace.Write("<y>" + go.Position.Y + "</y>");
                    Trace.Write("<z>" + go.Position.Z + "</z>");
                    Trace.WriteLine("</LevelObject>");
                }
                Trace.WriteLine("</levelObjects>");
                Trace.WriteLine("</LevelData>");
                Trace.WriteLine("<!-- ******************** end level editor output ******************** -->");
            }
            else if (b == Buttons.RightShoulder)
            {
                // Next palette entry, stopping at the last.
                PlaceIndex++;

                if (PlaceIndex >= WorldObjects.Count - 1)
                {
                    PlaceIndex = WorldObjects.Count - 1;

                }
                // The new cursor keeps the old one's X and Y.
                float oldx = ObjectToPlace.Position.X;
                float oldy = ObjectToPlace.Position.Y;
                ObjectToPlace.RemoveFromParent();
                ObjectToPlace = CreateObjectToPlace(PlaceIndex);
                ObjectToPlace.Position = new Vector3(oldx, oldy, LevelRoot.Position.Z);
                LevelRoot.AddChild(ObjectToPlace);
            }
            else if (b == Buttons.LeftShoulder)
            {
                PlaceIndex--;

                // Previous palette entry, stopping at 0.
                if (PlaceIndex <= 0)
                {
                    PlaceIndex = 0;

                }
                float oldx = ObjectToPlace.Position.X;
                float oldy = ObjectToPlace.Position.Y;
                ObjectToPlace.RemoveFromParent();
                ObjectToPlace = CreateObjectToPlace(PlaceIndex);
                ObjectToPlace.Position = new Vector3(oldx, oldy, LevelRoot.Position.Z);
                LevelRoot.AddChild(ObjectToPlace);

            }
            else if (b == Buttons.RightTrigger)
            {
                Vector3 newPosition = ObjectToPlace.Position;
                // Tracer slot: fires the tracer pair along the jump arc from the cursor.
                if (PlaceIndex == 8)
                {
                    TracerTop.RemoveFromParent();
                    TracerBottom.RemoveFromParent();

                    TracerTop.KillAllActions();
                    TracerBottom.KillAllActions();

                    TracerBottom.Position = newPosition;
                    TracerBottom.Position = newPosition;
                    // The top tracer flies DepthAvatar (100) above the bottom one.
                    TracerTop.Position = newPosition + new Vector3(0, DepthAvatar, 0);
                    // Launched at (ScrollSpeed, 800) with gravity -1800 for 8 seconds, matching
                    // the default jump.
                    TracerBottom.RunAction(XnaGame.Actions.BallisticsAction.Create(new Vector3(ScrollSpeed, 800, 0), new Vector3(0, -1800, 0), TimeSpan.FromSeconds(8)));
                    TracerBottom.RunAction(XnaGame.Actions.KillAction.Create());
                    TracerTop.RunAction(XnaGame.Actions.BallisticsAction.Create(new Vector3(ScrollSpeed, 800, 0), new Vector3(0, -1800, 0), TimeSpan.FromSeconds(8)));
                    TracerTop.RunAction(XnaGame.Actions.KillAction.Create());

                    LevelRoot.AddChild(TracerTop); //so it doesnt layer
                    LevelRoot.AddChild(TracerBottom); //so it doesnt layer

                    // Starts the snapshot chain that EditorUpdate keeps going.
                    TracerSpawn = TimeSpan.FromSeconds(0.06f);
                }
                else if (PlaceIndex == 7)
                {
                    Trace.WriteLine("cursor x " + ObjectToPlace.Position.X + " y " + ObjectToPlace.Position.Y + " ," + ObjectToPlace.Width);                    
                    // Cursor slot: picks up the first placed object it touches.
                    Vector3 placePosition = ObjectToPlace.Position;
                    // Y is negated because Rectangle's Y grows downward while world Y grows
                    // upward.
                    Rectangle rectCurr = new Rectangle((int)placePosition.X, -((int)placePosition.Y), ObjectToPlace.Width,ObjectToPlace.Height);
                    for (int i = 0; i < PlacedObjects.Count; i++)
                    {
                        SpriteObject intersectTest = (SpriteObject)PlacedObjects[i];
                        Rectangle rectTest = new Rectangle((int)intersectTest.Position.X, -(int)intersectTest.Position.Y, intersectTest.Width, intersectTest.Height);
                        // A hit means overlap, or the cursor's corner inside the object.
                        if ((rectCurr.Intersects(rectTest) || (rectTest.Contains(new Point(rectCurr.X, rectCurr.Y)))))
                        {
                            Trace.WriteLine("hit object " + PlacedObjectTypes[i]);
                            // The object's type becomes the palette index, so the cursor takes its
                            // look.
                            PlaceIndex = (int)PlacedObjectTypes[i];
                            ObjectToPlace.RemoveFromParent();
                            ObjectToPlace = new SpriteObject(Textures[WorldObjects[(int)PlacedObjectTypes[i]].TexturePath]);
                            ObjectToPlace.Position = new Vector3(PlacedObjects[i].Position.X, PlacedObjects[i].Position.Y, LevelRoot.Position.Z);
                            LevelRoot.AddChild(ObjectToPlace);
                            // Removed from both lists at the same index, keeping them paired.
                            PlacedObjects[i].RemoveFromParent();
                            PlacedObjects.RemoveAt(i);
                            PlacedObjectTypes.RemoveAt(i);
                            break;
                        }
                    }
                }

                else
                {
                    //add new item and type to our list of items to place
                    PlacedObjectStageType = WorldObjects[PlaceIndex].StageType;
                    // Archetype reset to Jump on each placement, replacing the value
                    // AddExistingObjects loaded.
                    PlacedObjectArcheType = GameConstants.ArcheType.Jump;

                    // The current cursor becomes the placed object; a fresh cursor replaces it.
                    PlacedObjectTypes.Add(WorldObjects[PlaceIndex].ObjectType);
                    PlacedObjects.Add(ObjectToPlace);

                    // Drop spikes get a new preview with a trigger tracer.
                    if (WorldObjects[PlaceIndex].ObjectType == GameConstants.LevelObjects.DropSpikeShort
                        || WorldObjects[PlaceIndex].ObjectType == GameConstants.LevelObjects.DropSpikeMedium
                        || WorldObjects[PlaceIndex].ObjectType == GameConstants.LevelObjects.DropSpikeLong)
                    {
                        ObjectToPlace = new DropSpike(Textures[WorldObjects[PlaceIndex].TexturePath], WorldObjects[PlaceIndex].ObjectType);
                        SpriteObject editorTracer = new SpriteObject(Textures["Art/tracer"]);
                        editorTracer.Position = new Vector3(-((DropSpike)ObjectToPlace).xTriggerRange, -ObjectToPlace.Height * 2, ObjectToPlace.Position.Z);
                        ObjectToPlace.AddChild(editorTracer);
                    }
                    else
                    {
                        ObjectToPlace = new SpriteObject(Textures[WorldObjects[PlaceIndex].TexturePath]);
                    }
                    //spawn new item
                    ObjectToPlace.Position = newPosition;
                    // New cursor at the spot just placed.
                    LevelRoot.AddChild(ObjectToPlace);

                }


            }
            else if (b == Buttons.DPadRight)
            {
                // D-pad nudges by 1 unit; Y and B move the cursor's Z by ∓15.
                ObjectToPlace.Position += new Vector3(1, 0, 0);
            }
            else if (b == Buttons.DPadLeft)
            {
                ObjectToPlace.Position += new Vector3(-1, 0, 0);
            }
            else if (b == Buttons.DPadUp)
            {
                ObjectToPlace.Position += new Vector3(0, 1, 0);
            }
            else if (b == Buttons.Y)
            {
                ObjectToPlace.Position += new Vector3(0, 0, -15);
            }
            else if (b == Buttons.B)
            {
                ObjectToPlace.Position += new Vector3(0, 0, +15);
            }
            else if (b == Buttons.DPadDown)
            {
                ObjectToPlace.Position += new Vector3(0, -1, 0);
            }
            else if (b == Buttons.Back)
            {
                //leave the editor
                ChosenPlayer = player;
                // Back leaves the editor and returns to the menu.
                EditorModeLevelSelected = false;
                QuitToMenu();

                
            }
        }

        /// <summary>
        /// Keeps spawning tracer snapshots every 0.06 seconds while the tracer is still flying.
        /// </summary>
        public void EditorUpdate(TimeSpan dt)
        {
            // Counts down only after a shot has started.
            if (TracerSpawn > TimeSpan.Zero)
            {
                TracerSpawn -= dt;
                // Stops once TracerTop has no parent.
                if ((TracerSpawn <= TimeSpan.Zero) && (TracerTop.Parent != null))
                {
                    SpawnTracer();

                }
            }
        }



        /// <summary>
        /// Right stick scrolls the level.
        /// </summary>
        public void UpdateLevelPlacement(TimeSpan dt)
        {
            GamePadState State = XnaGame.XnaGame.InputManager.GetGamePadState(ChosenPlayer);
            float Xd = State.ThumbSticks.Right.X;
            float Yd = State.ThumbSticks.Right.Y;

            // Up to 1000 units per second, truncated to whole units: full tilt at 1/60 second
            // moves 16.
            int off = -(int)(Xd * 1000 * (float)dt.TotalSeconds);
            int offr = 0;
            

            // The level moves one way and the cursor the other by the same amount, so the cursor
            // holds its screen spot.
            LevelRoot.Position += new Vector3(off,offr, 0);
            ObjectToPlace.Position += new Vector3(-off, 0, 0);
        }

        /// <summary>
        /// Left stick moves the cursor.
        /// </summary>
        public void UpdatePlacer(TimeSpan dt)
        {
            GamePadState State = XnaGame.XnaGame.InputManager.GetGamePadState(ChosenPlayer);
            float Xd = State.ThumbSticks.Left.X;
            float Yd = State.ThumbSticks.Left.Y;

            // Up to 1000 units per second, truncated per frame: a tilt of 0.05 at 1/60 second
            // gives 0.83, which becomes 0.
            int off = (int)(Xd * 1000 * (float)dt.TotalSeconds);
            int offr = (int)(Yd * 1000 * (float)dt.TotalSeconds);

            ObjectToPlace.Position += new Vector3(off, offr, 0);

            // Cursor coordinates on the HUD.
            EditorWorldX.Text = ObjectToPlace.Position.X.ToString();
            EditorWorldY.Text = ObjectToPlace.Position.Y.ToString();
        }

        /// <summary>
        /// Loads a stored level's objects as editable sprites.
        /// </summary>
        public void AddExistingObjects(int levelSelection, GameConstants.StageType stageSelection)
        {
            
            // The number from the level list indexes the whole collection, not a single stage.
            LevelData level = levelCollection.levels[levelSelection];
            PlacedObjectStageType = levelCollection.levels[levelSelection].stageType;
            PlacedObjectArcheType = levelCollection.levels[levelSelection].archeType;
            // Each object's type and sprite are added at the same index in the two parallel lists.
            for (int i = 0; i < level.levelObjects.Count; i++)
            {
                GameConstants.LevelObjects selectedObjectType = level.levelObjects[i].objectType;
                PlacedObjectTypes.Add(selectedObjectType);
                // The type cast to int picks the palette texture, so palette order must match the
                // enum.
                SpriteObject newObject = new SpriteObject(Textures[WorldObjects[(int)selectedObjectType].TexturePath]);
                newObject.Position = new Vector3(level.levelObjects[i].x, level.levelObjects[i].y, level.levelObjects[i].z);
                PlacedObjects.Add(newObject);
                // Attached to LevelRoot so the objects scroll with the level.
                LevelRoot.AddChild(newObject);
            }

        }


    

    }
}
