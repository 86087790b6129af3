/*
 * An ice-themed level built on Level. The constructor points the sprite caches, including the
 * three falling-icicle sizes, at the ice sets. createBackground builds three horizontal strips of
 * 20 sprites each: icicles, back elements and front blocks. Each strip is laid out with its own
 * running X cursor, so its pieces overlap slightly and leave no gaps. OnTick scrolls each strip at
 * its own rate against the level's movement, and destroyBackground detaches them all.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XnaGame.Renderables;

namespace GoAvatarGo.Levels
{
    class IceLevel : GoAvatarGo.Levels.Level
    {
        private List<SpriteObject> ActiveBackings = new List<SpriteObject>();
        private List<SpriteObject> ActiveStalacs = new List<SpriteObject>();
        private List<SpriteObject> ActiveFronts = new List<SpriteObject>();
        private Vector3 _lastPosition = new Vector3(-1, -1, -1);
		/// <summary>
		/// Sets the caches the base class reads when building platforms, blocks, drop spikes,
		/// springs and walls, so they use ice art.
		/// </summary>
		public IceLevel(int level, GameConstants.ArcheType levelType, LevelData levelData, int testLevelId) : base(level, levelType, levelData, testLevelId)
		{
			//Cached variables which are used instead of being pulled from Loaded Content.
			CachePlatformsSmall = Level.Game.IcePlatformsSmall;
			CachePlatformsMedium = Level.Game.IcePlatformsMedium;
			CachePlatformsLarge = Level.Game.IcePlatformsLarge;
			CacheBlocks = Level.Game.IceBlocks;
			CacheDropSpikesSmall = Level.Game.IceIcicleDownShort;
			CacheDropSpikesMedium = Level.Game.IceIcicleDownMedium;
			CacheDropSpikesLong = Level.Game.IceIcicleDownLong;
			CacheGroundSpikes = Level.Game.CachedGroundSpikes;
			CacheSpringBoards = Level.Game.CaveSpring_1;
			CacheFloatingPlatforms = Level.Game.IceFloatingPlatforms;
			CacheWallsOfDeath = Level.Game.IceWallsOfDeath;
			background = (SpriteObject)Level.GameObjects["IceBackground"];
		}

        protected override void createBackground()
        {
			background.Position = new Vector3(0, 0, -9000);
			SceneRoot.AddChild(background);

            // The lists are cleared here, at the start of a build, rather than in
            // destroyBackground.
            this.ActiveBackings.Clear();
            this.ActiveStalacs.Clear();
            this.ActiveFronts.Clear();

            GameObject bg = new GameObject();
            this.LevelRoot.AddChild(bg);

            // One cursor per strip holds where that strip's next sprite should start, which is the
            // right edge of the previous one.
            float stalac_x = 0, backings_x = 0, front_x = 0;
            for (int i = 0; i < 20; i++)
            {
                SpriteObject obj = null;
                float scale = 0.5f + 0.5f * (float)this.Random.NextDouble();
                int type = this.Random.Next(0, 4);

                /* draw the stalactites!! */
                obj = this.GetSpriteFromList(Level.Game.IceIcicles);
                float width = obj.Width * scale;
                float height = obj.Height * scale;
                // The offset is negative, which pulls each piece left into its neighbour. The cast
                // applies before integer division, so a width of 400 gives Random.Next(-100, -40),
                // a value from -100 to -41.
                int x_offset1 = this.Random.Next((int)-width / 4, (int)-width / 10);
                // Icicle Y is drawn from a sixth to a half of the scaled height.
                obj.Position = new Vector3(stalac_x + x_offset1,
                                           this.Random.Next((int)height / 6, (int)height / 2),
                                           -200 - i);
                // The cursor advances from the placed position, not the unshifted one, so each
                // overlap builds on the last.
                stalac_x = obj.Position.X + width;
                ActiveStalacs.Add(obj);
                obj.Scale = new Vector3(scale, scale, 1);
                obj.Color = new Color(255, 255, 255, this.Random.Next(150, 255));
                bg.AddChild(obj);

                obj = null;
                // Back elements stay at full scale, so their width is the raw sprite width.
                scale = 1;
                obj = this.GetSpriteFromList(Level.Game.IceBackElements);
                width = obj.Width * scale;
                height = obj.Height * scale;
                int x_offset2 = this.Random.Next((int)-width / 4, (int)-width / 10);
                obj.Position = new Vector3(backings_x + x_offset2,
                                           0,
                                           -300 - i);
                backings_x = obj.Position.X + width;
                ActiveBackings.Add(obj);
                obj.Scale = new Vector3(scale, scale, 1);
                bg.AddChild(obj);

                obj = null;
                scale = 0.7f + 0.3f * (float)this.Random.NextDouble();
                type = this.Random.Next(0, 3);
                // Picks left, middle or right block art with equal odds. Each is still placed with
                // the same overlap rule.
                if (type == 0)
                {
                    obj = this.GetSpriteFromList(Level.Game.IceBlockLeft);
                }
                else if (type == 1)
                {
                    obj = this.GetSpriteFromList(Level.Game.IceBlockMiddle); 
                }
                else
                {
                    obj = this.GetSpriteFromList(Level.Game.IceBlockRight); 
                }
                width = obj.Width * scale;
                height = obj.Height * scale;
                int x_offset3 = this.Random.Next((int)-width / 4, (int)-width / 10);
                obj.Position = new Vector3(front_x + x_offset3,
                                           10,
                                           5000 + i); // front
                front_x = obj.Position.X + width;
                ActiveFronts.Add(obj);
                obj.Scale = new Vector3(scale, scale, 1);
                bg.AddChild(obj);

            }

            bg.Position = new Vector3(0, 0, -5000);
        }

		protected override void createCustomContent()
		{
		}
		public override void OnTick(TimeSpan dt)
		{
			// (-1, -1) means nothing has been recorded yet. The first tick records the current
			// position and so moves nothing.
			if (_lastPosition.X == -1 && _lastPosition.Y == -1)
			{
				_lastPosition = LevelRoot.Position;
			}
			// For example, if LevelRoot moves 100 units left, x_change is 1: back elements move
			// -5, icicles -15 and front blocks -25, so nearer strips slide faster.
			float x_change = (_lastPosition.X - LevelRoot.Position.X) / 100;

			foreach (SpriteObject obj in ActiveBackings)
				obj.Position += new Vector3(-5.0f * x_change, 0, 0);
			foreach (SpriteObject obj in ActiveStalacs)
				obj.Position += new Vector3(-15.0f * x_change, 0, 0);
			foreach (SpriteObject obj in ActiveFronts)
				obj.Position += new Vector3(-25.0f * x_change, 0, 0);

			_lastPosition = LevelRoot.Position;
			// done with parallex
			base.OnTick(dt);
		}

        protected override void destroyBackground()
        {
			// The shared background is only detached. Each generated sprite is detached and marked
			// dead.
			background.RemoveFromParent();

            foreach (SpriteObject obj in ActiveBackings)
            {
                obj.RemoveFromParent();
                obj.IsDead = true;
            }
            foreach (SpriteObject obj in ActiveStalacs)
            {
                obj.RemoveFromParent();
                obj.IsDead = true;
            }
            foreach (SpriteObject obj in ActiveFronts)
            {
                obj.RemoveFromParent();
                obj.IsDead = true;
            }
        }
    }
}
