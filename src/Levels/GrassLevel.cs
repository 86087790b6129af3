/*
 * A grass-themed level built on Level. The constructor points the base class's sprite caches at
 * the grass sets and takes a shared sky sprite. createBackground scatters 20 mountains and 20
 * clouds under one holder, and OnTick scrolls them at different speeds against the level's
 * horizontal movement to fake depth. destroyBackground detaches the sky and discards the generated
 * sprites.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XnaGame.Renderables;

namespace GoAvatarGo.Levels
{
    class GrassLevel : GoAvatarGo.Levels.Level
    {
        private List<SpriteObject> ActiveMountains = new List<SpriteObject>();
        private List<SpriteObject> ActiveClouds = new List<SpriteObject>();
        private Vector3 _lastPosition = new Vector3(-1,-1,-1);
		/// <summary>
		/// Fills the base class's caches so shared level building draws grass art. Springboards
		/// come from CaveSpring_1 here.
		/// </summary>
		public GrassLevel(int level, GameConstants.ArcheType levelType, LevelData levelData, int testLevelId)
			: base(level, levelType, levelData, testLevelId)
		{
			//Cached variables which are used instead of being pulled from Loaded Content.			
			CachePlatformsSmall = Level.Game.GrassPlatformsSmall;
			CachePlatformsMedium = Level.Game.GrassPlatformsMedium;
			CachePlatformsLarge = Level.Game.GrassPlatformsLarge;
			CacheBlocks = Level.Game.GrassBlocks;
			CacheSpringBoards = Level.Game.CaveSpring_1;
			CacheGroundSpikes = Level.Game.CachedGroundSpikes;
			CacheFloatingPlatforms = Level.Game.GrassFloatingPlatforms;
			CacheWallsOfDeath = Level.Game.GrassWallsOfDeath;

			// The sky is one shared object from Level.GameObjects, not a new sprite. It is reused
			// each time the background is built.
			background = (SpriteObject)Level.GameObjects["GrassBackground"];
		}

        /// <summary>
        /// Clears the tracked lists first, so a rebuild does not leave stale sprites in the
        /// parallax loop.
        /// </summary>
        protected override void createBackground()
        {
            ActiveMountains.Clear();
            ActiveClouds.Clear();

            GameObject holder = new GameObject();
            LevelRoot.AddChild(holder);

			
            SpriteObject sky = background;
			// The sky goes under SceneRoot rather than LevelRoot, so it does not move with the
			// level.
			sky.Position = new Vector3(0, 0, -9000);
			SceneRoot.AddChild(sky);


            for (int i = 0; i < 20; i++)
            {
                SpriteObject obj = null;
                // Scale falls between 0.5 and 1.3. The same formula is used for clouds.
                float scale = 0.5f + 0.8f * (float)this.Random.NextDouble(); 
                int type = this.Random.Next(0, 3);

                // Create background mountains.
                if (type == 0)
                {
                    obj = this.GetSpriteFromList(Level.Game.GrassBackgroundMountain_1);
                    // Mountains are spaced a quarter of their width apart by index. The mountain
                    // type decides the Z band: type 0 gives -200 - i, type 1 gives -100 - i and
                    // type 2 gives -i. OnTick reads these bands to choose the scroll speed.
                    obj.Position = new Vector3(obj.Width / 4 * i, -1080 + obj.Height * scale, -200 - i);
                }
                else if (type == 1)
                {
                    obj = this.GetSpriteFromList(Level.Game.GrassBackgroundMountain_2);
                    obj.Position = new Vector3(obj.Width / 4 * i, -1080 + obj.Height * scale, -100 - i);
                }
                else
                {
                    obj = this.GetSpriteFromList(Level.Game.GrassBackgroundMountain_3);
                    obj.Position = new Vector3(obj.Width / 4 * i, -1080 + obj.Height * scale, - i);
                }
                this.ActiveMountains.Add(obj);
                obj.Scale = new Vector3(scale, scale, 1);
                holder.AddChild(obj);
                

                // Create clouds
                obj = null;
                scale = 0.5f + 0.8f * (float)this.Random.NextDouble();
                type = this.Random.Next(0, 2);
                if (type == 1)
                {
                    obj = this.GetSpriteFromList(Level.Game.GrassCloudsMedium);
                    // Clouds sit 850 units apart. Y is the negated value of Random.Next(200,
                    // 1000), which falls between -999 and -200.
                    obj.Position = new Vector3(850 * i, -this.Random.Next(200, 1000), 3000);
                }
                else
                {
                    obj = this.GetSpriteFromList(Level.Game.GrassCloudsLarge);
                    obj.Position = new Vector3(850 * i, -this.Random.Next(200, 1000), 3000 + i);
                }
				// Cloud alpha falls between 100 and 254, so some clouds are partly transparent.
				Color newColor = new Color(255, 255, 255, this.Random.Next(100, 255));
				obj.Color = newColor;
                obj.Scale = new Vector3(scale, scale, 1);
                ActiveClouds.Add(obj);
                holder.AddChild(obj);
                
            }
            holder.Position = new Vector3(0, 0, -5000);
        }

		protected override void createCustomContent()
		{ 
		}

		public override void OnTick(TimeSpan dt) 
		{
			// (-1, -1) marks that no position has been recorded yet. The first tick then records
			// the current one, which gives a change of zero.
			if ( _lastPosition.X == -1 && _lastPosition.Y == -1 )
			{
				_lastPosition = LevelRoot.Position;
			}
			// Level movement is scaled down by 100 and then multiplied per layer. For example, if
			// LevelRoot moves from X 0 to -200, x_change is 2: type-0 mountains shift by -2,
			// type-1 by -10, type-2 by -20, and clouds by -90.
			float x_change = (_lastPosition.X - LevelRoot.Position.X) / 100;
			
			for (int i = 0; i < ActiveMountains.Count; ++i )
			{
				SpriteObject spriteObject = ActiveMountains[i];

				// With Z from createBackground, the first test matches type-0 mountains (-200 and
				// below) and the second matches type-1 (-100 to -119). Type 2 falls through.
				if( ActiveMountains[i].Position.Z <= (-100 - 100))
				{
					spriteObject.Position += new Vector3(-1.0f*x_change, 0, 0);
				}
				else if( ActiveMountains[i].Position.Z <= (-100))
				{
					spriteObject.Position += new Vector3(-5.0f*x_change, 0, 0);
				}
				else
				{
					spriteObject.Position += new Vector3(-10.0f*x_change, 0, 0);
				}
			}
			for (int i = 0; i < ActiveClouds.Count; ++i)
			{
				SpriteObject spriteObject = ActiveClouds[i];
				spriteObject.Position += new Vector3(-45.0f*x_change, 0, 0); 
			}

			_lastPosition = LevelRoot.Position;
			// done with parallex

			base.OnTick(dt);
		}

        /// <summary>
        /// The shared sky is only detached. Each generated mountain and cloud is also marked dead.
        /// </summary>
        protected override void destroyBackground()
        {
			background.RemoveFromParent();

            foreach (SpriteObject obj in ActiveMountains)
            {
                obj.IsDead = true;
                obj.RemoveFromParent();
            }
            foreach (SpriteObject obj in ActiveClouds)
            {
                obj.IsDead = true;
                obj.RemoveFromParent();
            }
            ActiveMountains.Clear();
            ActiveClouds.Clear();
        }

    }
}
