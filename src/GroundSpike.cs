/*
 * Spike sprite that pops up and back on a timer. OnTick counts ElevatorTimer down while the game
 * is not paused, and when it expires MovePlatformRise toggles between the stored original position
 * and 40 units above it, then rearms the timer with CycleTime. setOriginalPosition must be called
 * before the first toggle, since each toggle compares against that position.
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
	public class GroundSpike : SpriteObject
	{
		protected Vector3 _originalPosition = new Vector3( 0,0,0 );  //This is a readonly position
		public float CycleTime = 1.5f;

		private TimeSpan ElevatorTimer = new TimeSpan();

		public GroundSpike( Texture2D texture )
			: base( texture )
		{
			// The first wait is a fixed 1.5 s; a CycleTime set after construction only takes
			// effect from the next rearm or resetPlatform.
			ElevatorTimer = TimeSpan.FromSeconds( 1.5f );
		}

		public void setOriginalPosition( Vector3 position )
		{
			_originalPosition.X = position.X;
			_originalPosition.Y = position.Y;
			_originalPosition.Z = position.Z;
		}

		public void resetPlatform()
		{
			KillAllActions();

			this.Position = _originalPosition;

			ElevatorTimer = TimeSpan.FromSeconds( CycleTime );
		}

		public void MovePlatformRise()
		{
			//If we are at our starting position
			if( Position == _originalPosition )
			{
				this.RunAction( MoveTo.Create( Position + new Vector3( 0, 40, 0 ), TimeSpan.FromSeconds( 0.25f ) ) );
			}
			else
			{
				this.RunAction( MoveTo.Create( _originalPosition, TimeSpan.FromSeconds( 0.25f ) ) );
			}

			ElevatorTimer = TimeSpan.FromSeconds( CycleTime );
		}

		protected override void OnTick( TimeSpan dt )
		{
			GoAvatarGoGame game = (GoAvatarGoGame)XnaGame.XnaGame.GameContext;

			if( !game.IsGamePaused() && ElevatorTimer > TimeSpan.Zero )
			{
				ElevatorTimer -= dt;
				if( ElevatorTimer <= TimeSpan.Zero )
				{
					MovePlatformRise();
				}
			}

			base.OnTick( dt );
		}
	}
}
