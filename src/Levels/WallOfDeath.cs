/*
 * Sprite wall that advances by Velocity on every update and ends the game when it overlaps the
 * avatar. updateWall must be called each frame with the avatar, and resetWall returns the wall to
 * the position stored by setOriginalPosition.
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


namespace GoAvatarGo.Levels
{
	class WallOfDeath : SpriteObject
	{

		Vector3 originalPosition;
		public Vector3 Velocity = new Vector3(250, 0, 0) ;
		public float jiggleTrigger = 200;
		
		public WallOfDeath(Texture2D texture)
            : base(texture)
        {
        }

		public void updateWall(TimeSpan dt, GoAvatar avatar)
		{
			//check for avatar collision;
			float wallToAvatar = Position.X - avatar.Position.X;
			// Overlap is only tested when the wall is less than jiggleTrigger ahead of the avatar
			// in X, or anywhere behind it.
			if (wallToAvatar < jiggleTrigger)
			{
				// The avatar box is Scale.X wide, centred on its X, and Scale.Y tall from its Y,
				// with the height halved while crawling. The wall box runs Width to the right of
				// its X and Height below its Y.
				float avatarXMin = avatar.Position.X - (avatar.Scale.X/2);
				float avatarXMax = avatar.Position.X + (avatar.Scale.X/2);
				float avatarYMax = avatar.Position.Y + avatar.Scale.Y;
				float avatarYMin = avatar.Position.Y;
				if (avatar.CurrentAction == GoAvatar.AvatarState.Crawling)
				{
					avatarYMax = avatar.Position.Y + avatar.Scale.Y/2;
				}
				float wallXMin = Position.X;
				float wallXMax = Position.X + this.Width;
				float wallYMax = Position.Y;
				float wallYMin = Position.Y - this.Height;

				// A hit counts only when an avatar edge lies strictly inside the wall's span on
				// both axes.
				if ((avatarXMin > wallXMin && avatarXMin < wallXMax) || (avatarXMax > wallXMin && avatarXMax < wallXMax))
				{
					if ((avatarYMax < wallYMax && avatarYMax > wallYMin ) || (avatarYMin < wallYMax && avatarYMin > wallYMin ))
					{
						GoAvatarGoGame game = (GoAvatarGoGame)XnaGame.XnaGame.GameContext;
						game.GameOver();
					}
				}
			}
			// The wall moves even on a hit; at the default 250 units per second, a 1/60 s frame
			// advances it about 4.2 units.
			Position += Velocity * (float)dt.TotalSeconds;
		}

		protected void jiggleWall(TimeSpan dt)
		{
			RunAction(MoveTo.Create(Position + new Vector3(Position.X, 10, 0), dt));
			RunAction(MoveTo.Create(Position + new Vector3(Position.X, -10, 0), dt));
		}
		
		public void setOriginalPosition(Vector3 position)
        {
			originalPosition = position;
        }

        public void resetWall()
        {
            KillAllActions();

			Position = originalPosition;

        }
	}
}
