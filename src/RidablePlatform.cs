/*
 * Moving platform driven by a per-instance timer. While the game is playing and not paused, OnTick
 * records the platform's movement since the previous tick in PositionChange. For RiseAndFall and
 * the two cycling types it also counts ElevatorTimer down, and when the timer expires it starts a
 * move away from or back to the original position and rearms the timer with InitialWait. Ridable
 * platforms only track PositionChange. setOriginalPosition and the movement fields must be set
 * before resetPlatform, which is what arms the timer.
 */
using System;
using XnaGame;
using XnaGame.Utillities;
using XnaGame.Renderables;
using XnaGame.Actions;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GoAvatarGo
{
    public class RidablePlatform : SpriteObject
    {
        public enum RideState
        {
            Default = 0,
            Started = 1,
            Finished = 2
        }

        public enum PlatformType
        {
            Ridable = 0,
            RiseAndFall = 1,
            Cycle = 2,
            CycleLeft = 3
        }

        protected Vector3 _originalPosition = new Vector3(0, 0, 0);  //This is a readonly position
        public Vector3 OriginalPosition
        {
            get { return _originalPosition; }
        }

        protected PlatformType _type = PlatformType.Ridable;
        public PlatformType TypeOfPlatform
        {
            get { return _type; }
            set { this._type = value; }
        }

        public RideState RidingState = RideState.Default;

        public float MoveDistance;
        public float MoveTime;
        public float InitialWait = 0;

        /// <summary>
        /// A value of (-1, -1) in X and Y means no previous sample; the next playing tick takes the
        /// current position, so PositionChange is zero on that tick.
        /// </summary>
        private Vector3 _lastPosition = new Vector3( -1, -1, -1 );
        private TimeSpan ElevatorTimer = new TimeSpan();
        public Vector3 PositionChange = new Vector3();

        public RidablePlatform(Texture2D texture) : base(texture)
        {
            // InitialWait is still 0 here, so the timer starts at zero and the countdown stays off
            // until resetPlatform reloads it. An InitialWait of 0 leaves a timed platform still.
            ElevatorTimer = TimeSpan.FromSeconds(this.InitialWait);
        }

        public void setOriginalPosition(Vector3 position)
        {
            _originalPosition.X = position.X;
            _originalPosition.Y = position.Y;
            _originalPosition.Z = position.Z;
        }

        public void resetPlatform()
        {
            KillAllActions();

            if (this.TypeOfPlatform != PlatformType.Ridable)
            {
                // Timed platforms glide back over 1 s, while a Ridable one snaps into place.
                this.RunAction(MoveTo.Create(_originalPosition, TimeSpan.FromSeconds(1.0f)));
            }
            else
            {
                this.Position = _originalPosition;
            }

            this.RidingState = RideState.Default;

            this.ElevatorTimer = TimeSpan.FromSeconds(this.InitialWait);
            this._lastPosition = new Vector3( -1, -1, -1 );
        }

        public void MovePlatformShift()
        {
            //If we are on our starting position
            if (Position == _originalPosition)
            {
                // Example: MoveTime 2 and InitialWait 3 give a 2 s slide out, a 1 s pause and then
                // a slide back, because the timer is rearmed at the start of each move.
                this.RunAction(MoveTo.Create(Position + new Vector3(MoveDistance, 0, 0), TimeSpan.FromSeconds(MoveTime)));
            }
            else
            {
                this.RunAction(MoveTo.Create(_originalPosition, TimeSpan.FromSeconds(MoveTime)));
            }

            ElevatorTimer = TimeSpan.FromSeconds(this.InitialWait);
        }

        public void MovePlatformRise()
        {
            //If we are on our starting position
            if (Position == _originalPosition)
            {
                // Exact comparison, so a platform caught mid-move heads back to the original.
                this.RunAction(MoveTo.Create(Position + new Vector3(0, MoveDistance, 0), TimeSpan.FromSeconds(MoveTime)));
            }
            else
            {
                // The return trip always takes 1 s, whatever MoveTime is.
                this.RunAction(MoveTo.Create(_originalPosition, TimeSpan.FromSeconds(1)));
            }

            ElevatorTimer = TimeSpan.FromSeconds(this.InitialWait);
        }

        protected override void OnTick(TimeSpan dt)
        {
            GoAvatarGoGame game = (GoAvatarGoGame)XnaGame.XnaGame.GameContext;

            // Both pause and any non-Playing level state freeze the timer and the PositionChange
            // tracking.
            if (!game.IsGamePaused() && game.CurrentLevelState == GameConstants.LevelState.Playing)
            {

                if (_lastPosition.X == -1 && _lastPosition.Y == -1)
                    _lastPosition = this.Position;

                // Per-tick displacement: moving from X 100 to X 104 in one tick gives (4, 0, 0).
                PositionChange = this.Position - _lastPosition;
                _lastPosition = Position;

                if (_type == PlatformType.RiseAndFall)
                {
                    if (ElevatorTimer > TimeSpan.Zero)
                    {
                        ElevatorTimer -= dt;
                        if (ElevatorTimer <= TimeSpan.Zero)
                        {
                            MovePlatformRise();
                        }
                    }
                }

                if (_type == PlatformType.Cycle || _type == PlatformType.CycleLeft)
                {

                    if (ElevatorTimer > TimeSpan.Zero)
                    {
                        ElevatorTimer -= dt;
                        if (ElevatorTimer <= TimeSpan.Zero)
                        {
                            MovePlatformShift();
                        }
                    }
                }
            }

            base.OnTick(dt);
        }
    }
}
