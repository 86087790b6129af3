/*
 * Two level types. LevelObject is a plain serializable record of an object's type and coordinates.
 * DropSpike is a sprite advanced one step per updateTheSpike call through a fixed sequence: it
 * jiggles, then falls, then checks for hitting the avatar, and finally stops once it is below the
 * cutoff. resetSpike returns it to the position given by setOriginalPosition and restarts the
 * sequence.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XnaGame.Renderables;
using XnaGame.Actions;

namespace GoAvatarGo.Levels
{
	[Serializable]
	public class LevelObject 
	{
		public GameConstants.LevelObjects objectType;
		public float x;
		public float y;
		public float z;

		/// <summary>
		/// The empty constructor lets a serializer create an instance before filling the public
		/// fields.
		/// </summary>
		public LevelObject() {}
		public LevelObject(GameConstants.LevelObjects type, float x, float y, float z)
		{
			this.objectType = type;
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

    public class DropSpike : XnaGame.Renderables.SpriteObject
    {
        protected Vector3 originalPosition;
        protected SpikeState state;
        /// <summary>
        /// Used both as a fixed Y cutoff, checked at the start of updateTheSpike, and as the
        /// relative drop distance for the fall action.
        /// </summary>
        protected float yDestination = -3000;  // assume there is a death zone is below here that removes object if it is below here

        private GameConstants.LevelObjects SpikeType;

        /// <summary>
        /// Set from the spike type: 180 for short, 220 for medium and 300 for long. Any other type
        /// leaves it at 0.
        /// </summary>
        public float xTriggerRange;
        /// <summary>
        /// Duration of the fall in seconds.
        /// </summary>
        public float FallSpeed = 2.8f;

        public DropSpike(Texture2D texture, GameConstants.LevelObjects type) : base(texture)
        {
            SpikeType = type;

            // update the xTriggerRange from this...
            switch(SpikeType)
            {
                case GameConstants.LevelObjects.DropSpikeShort:
                    xTriggerRange = 180;
                    break;
                case GameConstants.LevelObjects.DropSpikeMedium:
                    xTriggerRange = 220;
                    break;
                case GameConstants.LevelObjects.DropSpikeLong:
                    xTriggerRange = 300;
                    break;
            }

        }

        /// <summary>
        /// Must be called before resetSpike. Otherwise reset moves the spike to the zero vector.
        /// </summary>
        public void setOriginalPosition(Vector3 position)
        {
            originalPosition = position;
        }

        /// <summary>
        /// Each call does at most one stage. state++ depends on the enum order Default, Shook,
        /// Dropped, OffScreen, so reordering the enum changes the sequence.
        /// </summary>
        public void updateTheSpike(TimeSpan dt, GoAvatar avatar)
        {

            // Remove it if it has gone off screen!

            if (this.Position.Y <= yDestination)
            {
                state = SpikeState.OffScreen;
                return;
            }

            // Wait for the spike to trigger
            if (state == SpikeState.Default)
            {
                // WAIT AND WATCH!
                jiggleSpike(dt);
            }
            else if (state == SpikeState.Shook)
            {
                state++;

                // The fall target is the current position plus (0, -3000), reached over FallSpeed
                // seconds. A spike at Y 200 heads for -2800 over 2.8 s by default.
                this.RunAction(MoveTo.Create(this.Position + new Vector3(0, yDestination, 0), TimeSpan.FromSeconds(this.FallSpeed)));
            
            }
            else if(state == SpikeState.Dropped )
            {
                // get the width of the player
                // check if the player falls within the width

                // if so, die ;)
                float avatarWidthMin = avatar.Position.X - (avatar.Scale.X / 2);
                float avatarWidthMax = avatar.Position.X + (avatar.Scale.X / 2);

                float avatarHeightMax = avatar.Position.Y + avatar.Scale.Y;
                float avatarHeightMin = avatar.Position.Y;

                float spikeWidthMin = this.Position.X;
                float spikeWidthMax = this.Position.X + this.Width;

                float spikeHeightMax = this.Position.Y;
                float spikeHeightMin = this.Position.Y - this.Height;

                // A hit needs an avatar edge strictly inside the spike on both axes. For a spike
                // from 100 to 150 and an avatar from 100 to 140, the left edge (100) does not
                // count but the right edge (140) does.
                if ((avatarWidthMin > spikeWidthMin && avatarWidthMin < spikeWidthMax) || (avatarWidthMax > spikeWidthMin && avatarWidthMax < spikeWidthMax))
                {
                    if ((avatarHeightMax < spikeHeightMax && avatarHeightMax > spikeHeightMin) || (avatarHeightMin < spikeHeightMax && avatarHeightMin > spikeHeightMin))
                    {
						(XnaGame.XnaGame.GameContext as GoAvatarGoGame).GameOver();
                    }
                }
            }
        }

        /// <summary>
        /// Advances Default to Shook and queues eight moves of 10 units each way, each lasting dt.
        /// Every target is computed from the position at the time of this call.
        /// </summary>
        protected void jiggleSpike(TimeSpan dt)
        {
            state++;
            this.RunAction(MoveTo.Create(this.Position + new Vector3(10, 10, 0), dt));
            this.RunAction(MoveTo.Create(this.Position + new Vector3(-10, -10, 0), dt));
            this.RunAction(MoveTo.Create(this.Position + new Vector3(10, 10, 0), dt));
            this.RunAction(MoveTo.Create(this.Position + new Vector3(-10, -10, 0), dt));
            this.RunAction(MoveTo.Create(this.Position + new Vector3(10, 10, 0), dt));
            this.RunAction(MoveTo.Create(this.Position + new Vector3(-10, -10, 0), dt));
            this.RunAction(MoveTo.Create(this.Position + new Vector3(10, 10, 0), dt));
            this.RunAction(MoveTo.Create(this.Position + new Vector3(-10, -10, 0), dt));
            
        }

        /// <summary>
        /// Cancels any running jiggle or fall before restoring the position, so no queued move
        /// drags the spike away afterwards.
        /// </summary>
        public void resetSpike()
        {
            this.KillAllActions();
            this.Position = originalPosition;

            state = SpikeState.Default;
        }

        protected enum SpikeState
        {
            Default,
            Shook,
            Dropped,
            OffScreen
        };
    }

}
