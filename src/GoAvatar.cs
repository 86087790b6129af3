/*
 * Drives a player's avatar by choosing each frame which bone animation plays from CurrentAction,
 * and moves it across the scene with RunTo. RunTo resets a timer, starts a move combined with a
 * turn toward the destination side, then a turn to face π, and switches the state to Controlled.
 * Each OnTick advances the current animation first. While the state is Controlled, OnTick adds up
 * elapsed time, and once the total passes _speed milliseconds the state becomes Idle. _speed
 * therefore sets both how long the move lasts and when the run cycle stops.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using XnaGame.Actions;
using System.Linq;
using XnaGame.Utillities;
using XnaGame.Renderables;
using CustomAnimations;


namespace GoAvatarGo
{
    public class GoAvatar : AvatarObject
    {
        #region Variables
        //~~~~~Custom animation assets~~~~~

        private CustomAvatarAnimation _runAnimation;
        private CustomAvatarAnimation _crawlAnimation;
        private AvatarAnimation _idleAnimation;
        private AvatarAnimation _cheerAnimation;
        /// <summary>
        /// These are the bones reached from the root, and TransformAvatar applies animation
        /// transforms to them.
        /// </summary>
        private List<Int32> _boneList;
        private GoAvatarGoGame _gameContext;



        #region velocity/acceleration vars


        Vector3 _destination;
        Vector3 _startPosition;
        Vector3 _positionDiff;
        /// <summary>
        /// Time spent in the Controlled state since the last RunTo. OnTick compares it against
        /// _speed.
        /// </summary>
        TimeSpan _runTime;

        /// <summary>
        /// This is static, so every avatar shares it. It is used as milliseconds, both for the
        /// MoveTo length and the Controlled timeout, so 1000 gives a one-second run.
        /// </summary>
        static float _speed = 1000;
        //~~~~~Avatar Int vars~~~~~
        private PlayerIndex _owner;
        #endregion

        #region AvatarState
        public enum AvatarState
        {
            Idle,
            Running,
            Controlled,
            Walking,
            PlayerControlled,
            Stretch,
            Cheering,
            Crawling
        }

        /// <summary>
        /// Starts as PlayerControlled, so a new avatar plays the run cycle until its state changes.
        /// </summary>
        private AvatarState _currentAction;
        public AvatarState CurrentAction { get { return _currentAction; } set { _currentAction = value; } }

        public GoAvatar(AvatarDescription description, PlayerIndex index)
            : base(description)
        {

            _owner = index;

            _gameContext = (GoAvatarGoGame)XnaGame.XnaGame.GameContext;
            // Both custom animations are looked up by key in the game's loaded set, and a missing
            // key throws here.
            _runAnimation = new CustomAvatarAnimation(_gameContext.CustomAvatarAnimations["Animations/Run"]);
            _idleAnimation = new AvatarAnimation(AvatarAnimationPreset.Idle);
            _cheerAnimation = new AvatarAnimation(AvatarAnimationPreset.Cheer1);
            _crawlAnimation = new CustomAvatarAnimation(_gameContext.CustomAvatarAnimations["Animations/Crawl"]);
            List<Int32> boneList = new List<Int32>();
            // An empty list is passed in, and the bones under AvatarBone.Root are found through
            // the renderer's parent-bone table.
            _boneList = AvatarObject.FindInfluencedBones(boneList, AvatarBone.Root, Renderer.ParentBones);

            _currentAction = AvatarState.PlayerControlled;
        }

        public void Stretch() { CurrentAction = AvatarState.Stretch; }

        void StartRunning()
        {
        }

        /// <summary>
        /// The timer is reset here, so calling again mid-run restarts the one-second Controlled
        /// window from zero.
        /// </summary>
        public void RunTo(Vector3 dest)
        {
            this._destination = dest;
            this._startPosition = this.Position;
            this._positionDiff = this._destination - this._startPosition;
            this._runTime = TimeSpan.Zero;

            #region actionBlockTesting
            // Angles are about the up axis: 1.25π is 225° and 0.75π is 135°, and each turn takes
            // 0.25 s.
            RotateTo leftFace = RotateTo.Create(Quaternion.CreateFromAxisAngle(Vector3.Up, (float)Math.PI * 1.25f), TimeSpan.FromSeconds(.25f));

            RotateTo rightFace = RotateTo.Create(Quaternion.CreateFromAxisAngle(Vector3.Up, (float)Math.PI * .75f), TimeSpan.FromSeconds(.25f));
            GameAction toD = MoveTo.Create(dest, TimeSpan.FromMilliseconds(_speed));
            // Only a destination strictly to the right picks the 225° turn; an equal or smaller X
            // picks 135°.
            if (dest.X > Position.X)
            {
                var mA = MultiAction.Create(new GameAction[] { toD, leftFace });
                RunAction(mA);
            }
            else
            {
                var mA = MultiAction.Create(new GameAction[] { toD, rightFace });
                RunAction(mA);
            }
            // After the move-and-turn, the avatar turns to π (180°) in 100 ms.
            RunAction(RotateTo.Create(Quaternion.CreateFromAxisAngle(Vector3.Up, (float)Math.PI * 1f), TimeSpan.FromMilliseconds(100)));
            #endregion
            _currentAction = AvatarState.Controlled;
        }

        /// <summary>
        /// Running, PlayerControlled and Controlled all play the run animation. Walking and Stretch
        /// have no case here, so in those states no bone transforms are applied.
        /// </summary>
        protected void UpdateAnimations(TimeSpan dt)
        {
            switch (_currentAction)
            {
                case AvatarState.Running:
                    _runAnimation.Update(dt, true);

                    TransformAvatar(_runAnimation.BoneTransforms, _boneList);
                    break;
                case AvatarState.Cheering:
                    _cheerAnimation.Update(dt, true);
                    TransformAvatar(_cheerAnimation.BoneTransforms, _boneList);

                    break;
                case AvatarState.PlayerControlled:
                    _runAnimation.Update(dt, true);

                    TransformAvatar(_runAnimation.BoneTransforms, _boneList);
                    break;

                case AvatarState.Controlled:
                    _runAnimation.Update(dt, true);

                    TransformAvatar(_runAnimation.BoneTransforms, _boneList);
                    break;
                case AvatarState.Idle:
                    _idleAnimation.Update(dt, true);

                    // Idle and crawl transforms are turned into an array with ToArray before being
                    // passed to TransformAvatar, unlike the run and cheer animations.
                    TransformAvatar(_idleAnimation.BoneTransforms.ToArray(), _boneList);
                    break;
                case AvatarState.Crawling:
                    _crawlAnimation.Update(dt, true);

                    TransformAvatar(_crawlAnimation.BoneTransforms.ToArray(), _boneList);

                    break;
            }
        }


        protected override void OnTick(TimeSpan dt)
        {

            // Animations advance before the state check, so the frame that switches to Idle still
            // shows the run pose.
            UpdateAnimations(dt);
            switch (_currentAction)
            {

                case AvatarState.Controlled:
                    _runTime += dt;
                    // With 16 ms ticks, 62 ticks give 992 ms and the state stays Controlled; the
                    // 63rd gives 1008 ms, which exceeds 1000 and switches to Idle.
                    if (_runTime.TotalMilliseconds > _speed)
                    {
                        _currentAction = AvatarState.Idle;
                    }
                    break;

            }
            base.OnTick(dt);
        }
    }
    #endregion
    #endregion
}
