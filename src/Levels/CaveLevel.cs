/*
 * Cave-themed level that plugs the game's cave sprite caches into the base level and builds a
 * three-layer scrolling backdrop. createBackground fills three lists with randomly chosen,
 * overlapping sprites under one container. OnTick then shifts each list sideways by a different
 * multiple of the level root's horizontal movement, giving a parallax effect, and
 * destroyBackground detaches those sprites and marks them dead. The lists are cleared at the start
 * of createBackground, not in destroyBackground, so they still hold the old sprites between the
 * two calls.
 */
using System;
using System.Collections.Generic;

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

using GoAvatarGo.Levels;
using GoAvatarGo.Dialogs;



namespace GoAvatarGo.Levels
{
	class CaveLevel : Level
	{
		/// <summary>
		/// A value of (-1, -1) in X and Y means not yet sampled; OnTick replaces it with the level
		/// root's position on the first tick.
		/// </summary>
		private Vector3 _lastPosition = new Vector3( -1, -1, -1 );

		private List<SpriteObject> ActiveBackings = new List<SpriteObject>();
		private List<SpriteObject> ActiveStalacs = new List<SpriteObject>();
		private List<SpriteObject> ActiveFronts = new List<SpriteObject>();

        public CaveLevel( int level, GameConstants.ArcheType levelType, LevelData levelData, int testLevelId )
			: base( level, levelType, levelData, testLevelId )
		{
			//Caching
			this.CachePlatformsSmall = Game.CavePlatformsSmall;
			this.CachePlatformsMedium = Game.CavePlatformsMedium;
			this.CachePlatformsLarge = Game.CavePlatformsLarge;
			this.CacheBlocks = Game.CaveBlocks;

			this.CacheDropSpikesSmall = Game.CaveDropSpikesSmall;
			this.CacheDropSpikesMedium = Game.CaveDropSpikesMedium;
			this.CacheDropSpikesLong = Game.CaveDropSpikesLong;

			this.CacheSpringBoards = Game.CaveSpring_1;

			this.CacheGroundSpikes = Game.CachedGroundSpikes;
			this.CacheFloatingPlatforms = Game.CaveFloatingPlatforms;
			this.CacheWallsOfDeath = Game.CaveWallsOfDeath;


			// Cast from the GameObjects lookup; createBackground attaches it to the scene root and
			// destroyBackground detaches it.
			background = (SpriteObject)GameObjects[ "CaveBackground" ];
        }

		protected override void createBackground()
		{
            background.Position = new Vector3(0, 0, -9000);
			SceneRoot.AddChild( background );

			ActiveBackings.Clear();
			ActiveStalacs.Clear();
			ActiveFronts.Clear();

			GameObject backgroundEffects = new GameObject();
			LevelRoot.AddChild( backgroundEffects );

			float lastBackingXPosition = 0;
			float lastStalacXPosition = 0;
			float lastFrontXPosition = 0;

			// Stalacs - far background
			for( int i = 0; i < 20; i++ )
			{
				// Each of the 20 passes adds one stalactite, one rear wall piece and one front
				// piece, for 60 sprites in all. Each layer keeps its own running X, so its pieces
				// tile from left to right.
				SpriteObject back = null;
				float scale = 0.5f + 0.5f * (float)Random.NextDouble();

				int randValue = Random.Next( 0, 4 );

				if( randValue == 0 )
					back = GetSpriteFromList( Game.CaveStalactites_1 );
				else if( randValue == 1 )
					back = GetSpriteFromList( Game.CaveStalactites_2 );
				else if( randValue == 2 )
					back = GetSpriteFromList( Game.CaveStalactites_3 );
				else // ( randValue == 3 )
					back = GetSpriteFromList( Game.CaveStalactites_4 );

				float width = back.Width * scale;
				float height = back.Height * scale;

				// Each piece is pulled left of the previous piece's right edge by between a
				// quarter and a tenth of its own width, so neighbours overlap. Example: a width of
				// 400 gives Random.Next(-100, -40), an offset from -100 to -41.
				int intervalMax = (int)( -width / 10 );
				int intervalMin = (int)( -width / 4 );
				int offset = Random.Next( intervalMin, intervalMax );

				// Y is random between a sixth and a half of the scaled height. The z value falls
				// by one per pass, so later pieces sit behind earlier ones.
				back.Position = new Vector3( lastStalacXPosition + offset, Random.Next( (int)( height / 6 ), (int)( height / 2 ) ), -200 - i ); //original, radomness below intervals based on scale
				lastStalacXPosition = back.Position.X + width;
				ActiveStalacs.Add( back );

				back.Scale = new Vector3( scale, scale, 1 );
				// Alpha runs from 150 to 254, since Random.Next excludes its upper bound.
				back.Color = new Color( ( (byte)255 ), ( (byte)255 ), ( (byte)255 ), ( (byte)Random.Next( 150, 255 ) ) );
				backgroundEffects.AddChild( back );


				back = null;
				scale = 1f;

				randValue = Random.Next( 0, 3 );

				if( randValue == 0 )
					back = GetSpriteFromList( Game.CaveBackgroundBackLeft );
				else if( randValue == 1 )
					back = GetSpriteFromList( Game.CaveBackgroundBackMiddle );
				else // ( randValue == 2 )
					back = GetSpriteFromList( Game.CaveBackgroundBackRight );

				width = back.Width * scale;
				height = back.Height * scale;

				intervalMax = (int)( -width / 10 );
				intervalMin = (int)( -width / 4 );
				offset = Random.Next( intervalMin, intervalMax );

				// Rear pieces are unscaled, stay at Y 0 and sit 100 units behind the stalactites
				// in z.
				back.Position = new Vector3( lastBackingXPosition + offset, 0, -300 - i ); //original, radomness below intervals based on scale
				lastBackingXPosition = back.Position.X + width;
				ActiveBackings.Add( back );

				back.Scale = new Vector3( scale, scale, 1 );
				// Fainter than the stalactites, with alpha from 50 to 149.
				back.Color = new Color( ( (byte)255 ), ( (byte)255 ), ( (byte)255 ), ( (byte)Random.Next( 50, 150 ) ) );
				backgroundEffects.AddChild( back );


				back = null;
				scale = 0.7f + 0.3f * (float)Random.NextDouble();

				randValue = Random.Next( 0, 3 );

				if( randValue == 0 )
					back = GetSpriteFromList( Game.CaveBackgroundFrontLeft );
				else if( randValue == 1 )
					back = GetSpriteFromList( Game.CaveBackgroundFrontMiddle );
				else // ( randValue == 2 )
					back = GetSpriteFromList( Game.CaveBackgroundFrontRight );

				width = back.Width * scale;
				height = back.Height * scale;

				intervalMax = (int)( -width / 10 );
				intervalMin = (int)( -width / 4 );
				offset = Random.Next( intervalMin, intervalMax );

				// Front pieces sit at z 5000 plus the pass number, which the container's -5000
				// brings to about zero, in front of both other layers.
				back.Position = new Vector3( lastFrontXPosition + offset, 10, 5000 + i ); //base position, radomness based
				lastFrontXPosition = back.Position.X + width;
				ActiveFronts.Add( back );

				back.Scale = new Vector3( scale, scale, 1 );
				backgroundEffects.AddChild( back );

			}

			backgroundEffects.Position = new Vector3( 0, 0, -5000 );									// how far away in z to put backgrounds, in front of SceneRoot

		}

		public override void OnTick( TimeSpan dt )
		{
			if( this._lastPosition.X == -1 && this._lastPosition.Y == -1 )
				this._lastPosition = LevelRoot.Position;

			// The result is divided by 100 and then multiplied per layer below. Example: a root
			// moving from X 0 to -200 gives 2, which shifts rear pieces by -20, stalactites by -30
			// and front pieces by -50, so nearer layers move faster.
			float levelDisplacement = (this._lastPosition.X - LevelRoot.Position.X) / 100;

			//Distant background objects - BACKS
			for( int i = 0; i < ActiveBackings.Count; i++ )
			{
				ActiveBackings[ i ].Position += new Vector3( -10 * levelDisplacement, 0, 0 );
			}
			for( int i = 0; i < ActiveStalacs.Count; i++ )
			{
				ActiveStalacs[ i ].Position += new Vector3( -15 * levelDisplacement, 0, 0 );
			}

			//Closer backgound objects - FRONTS
			for( int i = 0; i < ActiveFronts.Count; i++ )
			{
				ActiveFronts[ i ].Position += new Vector3( -25 * levelDisplacement, 0, 0 );
			}

			// Stored after the shifts so the next tick measures only that tick's movement.
			this._lastPosition = LevelRoot.Position;

			base.OnTick( dt );
		}

		protected override void createCustomContent()
		{
		}
		
		protected override void destroyBackground()
		{
			background.RemoveFromParent();

			for (int i = 0; i < ActiveBackings.Count; i++)
			{
				ActiveBackings[ i ].RemoveFromParent();
				ActiveBackings[ i ].IsDead = true;
			}

			for( int i = 0; i < ActiveStalacs.Count; i++ )
			{
				ActiveStalacs[ i ].RemoveFromParent();
				ActiveStalacs[ i ].IsDead = true;
			}

			for( int i = 0; i < ActiveFronts.Count; i++ )
			{
				ActiveFronts[ i ].RemoveFromParent();
				ActiveFronts[ i ].IsDead = true;
			}
		}
	}
}
