/*
 * Abstract base for a playable level, built from LevelData by reusing objects from per-type caches
 * instead of creating new ones. createLevel walks the data entries in order. For each entry it
 * takes the first dead object from the matching cache, marks it live, records it in an Active
 * list, places it at the entry's coordinates and parents it under LevelRoot. It then attaches
 * LevelRoot to SceneRoot, calls the subclass hooks for the background and custom content, and
 * sorts drop spikes and floating platforms by X. destroyLevel detaches everything, empties the
 * Active lists and marks every cached object dead again, so the next createLevel can reuse them.
 * Subclasses supply most of the Cache lists.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XnaGame.Renderables;
using Microsoft.Xna.Framework.Input;
using XnaGame.Utillities;
using Microsoft.Xna.Framework.GamerServices;
using System.Diagnostics;
using GoAvatarGo.Levels;

namespace GoAvatarGo.Levels
{
    public abstract class Level
    {
        public enum LevelState
        {
            Loading, Done
        }

        /// <summary>
        /// These three are static and are reassigned by every Level constructor, so all levels
        /// share the latest values.
        /// </summary>
        protected static GoAvatarGoGame Game;
        protected Random Random = new Random();
        /// <summary>
        /// The Active lists hold what createLevel placed, in data order, except drop spikes and
        /// floating platforms, which are re-sorted by X afterwards.
        /// </summary>
        public List<SpriteObject> ActivePlatforms = new List<SpriteObject>();
        public List<SpriteObject> ActiveDropSpikes = new List<SpriteObject>();
        public List<SpriteObject> ActiveSpringBoards = new List<SpriteObject>();
        public List<GroundSpike> ActiveGroundSpikes = new List<GroundSpike>();
        public List<SpriteObject> ActiveBlocks = new List<SpriteObject>();
        public List<SpriteObject> ActiveBonusBalls = new List<SpriteObject>();
        public List<RidablePlatform> ActiveFloatingPlatforms = new List<RidablePlatform>();
        public List<SpriteObject> ActiveWallsOfDeath = new List<SpriteObject>();
        protected int LevelId;
        public Int32 TestLevelId;
        public GameConstants.ArcheType ArcheType;
        protected static Dictionary<String, Texture2D> Textures;
        protected static Dictionary<String, GameObject> GameObjects;
        /// <summary>
        /// Set to true at the end of a complete createLevel and back to false by destroyLevel.
        /// </summary>
        public Boolean LevelCreated;
        protected GoAvatarGo.Levels.LevelData levelData;

        public GameObject LevelRoot;
        public GameObject SceneRoot;
        public SpriteObject Exit;
        public SpriteObject Entrance;
        /// <summary>
        /// Caches stay null unless a subclass fills them; the only one set in this base is bonus
        /// balls, from the game. destroyLevel skips null caches, but createLevel needs a cache for
        /// every object type present in the data.
        /// </summary>
        protected List<SpriteObject> CachePlatformsSmall;
        protected List<SpriteObject> CachePlatformsMedium;
        protected List<SpriteObject> CachePlatformsLarge;
        protected List<SpriteObject> CacheBlocks;
        protected List<SpriteObject> CacheDropSpikesSmall;
        protected List<SpriteObject> CacheDropSpikesMedium;
        protected List<SpriteObject> CacheDropSpikesLong;
        protected List<SpriteObject> CacheSpringBoards;
        protected List<GroundSpike> CacheGroundSpikes;
        protected List<SpriteObject> CacheSubs;
        protected List<SpriteObject> CacheBonusBalls;
        protected List<RidablePlatform> CacheFloatingPlatforms;
        protected List<SpriteObject> CacheWallsOfDeath;
        protected SpriteObject background;

        /// <summary>
        /// createBackground and createCustomContent run after LevelRoot is attached to SceneRoot
        /// and before the sort; destroyBackground runs last in destroyLevel.
        /// </summary>
        protected abstract void createCustomContent();
        protected abstract void createBackground();
        protected abstract void destroyBackground();


        public Level(Int32 level, GameConstants.ArcheType levelType, GoAvatarGo.Levels.LevelData data, Int32 testLevelId)
        {
            Textures = XnaGame.XnaGame.GameContext.Textures;
            GameObjects = XnaGame.XnaGame.GameContext.GameObjects;
            Game = (GoAvatarGoGame)XnaGame.XnaGame.GameContext;

            LevelRoot = new GameObject();
            SceneRoot = new GameObject();

            LevelId = level;
            TestLevelId = testLevelId;
            ArcheType = levelType;
            levelData = data;

            // Entrance and Exit are single shared instances from the game's object dictionary, so
            // every level uses the same two objects.
            Entrance = (SpriteObject)GameObjects["Entrance"];
            Exit = (SpriteObject)GameObjects["Exit"];
            // The bonus-ball cache is the game's own list, so levels share its objects through the
            // IsDead flag.
            CacheBonusBalls = Game.BonusBalls;
        }

        /// <summary>
        /// Scans from the front for the first object with IsDead set, clears the flag and returns
        /// it. For [live, dead, dead] it returns index 1, and it returns null for an empty list or
        /// one with no dead objects. The two overloads that follow work the same way for other
        /// types.
        /// </summary>
        public GroundSpike GetSpriteFromList(List<GroundSpike> sprites)
        {
            for (int i = 0; i < sprites.Count; i++)
            {
                if (sprites[i].IsDead == true)
                {
                    sprites[i].IsDead = false;
                    return sprites[i];
                }
            }
            return null;
        }

        public RidablePlatform GetSpriteFromList(List<RidablePlatform> sprites)
        {
            for (int i = 0; i < sprites.Count; i++)
            {
                if (sprites[i].IsDead == true)
                {
                    sprites[i].IsDead = false;
                    return sprites[i];
                }
            }
            return null;
        }

        public SpriteObject GetSpriteFromList(List<SpriteObject> sprites)
        {
            for (int i = 0; i < sprites.Count; i++)
            {
                if (sprites[i].IsDead == true)
                {
                    sprites[i].IsDead = false;
                    return sprites[i];
                }
            }
            return null;
        }

        public virtual void OnTick(TimeSpan dt)
        {

        }

        public void createLevel()
        {
            SpriteObject objectToAdd = null;
            RidablePlatform floatingPlatformToadd = null;
            GroundSpike groundSpikeToAdd = null;

            // Entries are handled strictly in data order; an unknown type stops the loop.
            for (int i = 0; i < levelData.levelObjects.Count; i++)
            {
                GameConstants.LevelObjects currentObjectType = levelData.levelObjects[i].objectType;

                //select the sprite based on the object type defined in the data file.
                switch (currentObjectType)
                {
                    case GameConstants.LevelObjects.PlatformLarge:
                        // The cache must still hold a dead object for each entry of this type;
                        // otherwise null comes back and the RemoveFromParent call below throws.
                        objectToAdd = GetSpriteFromList(CachePlatformsLarge);
                        ActivePlatforms.Add(objectToAdd);
                        break;
                    case GameConstants.LevelObjects.PlatformMedium:
                        objectToAdd = GetSpriteFromList(CachePlatformsMedium);
                        ActivePlatforms.Add(objectToAdd);
                        break;
                    case GameConstants.LevelObjects.PlatformSmall:
                        objectToAdd = GetSpriteFromList(CachePlatformsSmall);
                        ActivePlatforms.Add(objectToAdd);
                        break;
                    case GameConstants.LevelObjects.Block:
                        objectToAdd = GetSpriteFromList(CacheBlocks);
                        ActiveBlocks.Add(objectToAdd);
                        break;
                    case GameConstants.LevelObjects.BonusBall:
                        objectToAdd = GetSpriteFromList(CacheBonusBalls);
                        ActiveBonusBalls.Add(objectToAdd);
                        break;
                    case GameConstants.LevelObjects.Entrance:
                        // Entrance and Exit bypass the caches and the Active lists and are only
                        // placed and parented.
                        objectToAdd = Entrance;
                        break;
                    case GameConstants.LevelObjects.Exit:
                        objectToAdd = Exit;
                        break;
                    case GameConstants.LevelObjects.DropSpikeShort:
                        objectToAdd = GetSpriteFromList(CacheDropSpikesSmall);
                        ((DropSpike)objectToAdd).setOriginalPosition(new Vector3(levelData.levelObjects[i].x, levelData.levelObjects[i].y, levelData.levelObjects[i].z));
                        ActiveDropSpikes.Add(objectToAdd);
                        break;
                    case GameConstants.LevelObjects.DropSpikeMedium:
                        objectToAdd = GetSpriteFromList(CacheDropSpikesMedium);
                        ((DropSpike)objectToAdd).setOriginalPosition(new Vector3(levelData.levelObjects[i].x, levelData.levelObjects[i].y, levelData.levelObjects[i].z));
                        ActiveDropSpikes.Add(objectToAdd);
                        break;
                    case GameConstants.LevelObjects.DropSpikeLong:
                        objectToAdd = GetSpriteFromList(CacheDropSpikesLong);
                        ((DropSpike)objectToAdd).setOriginalPosition(new Vector3(levelData.levelObjects[i].x, levelData.levelObjects[i].y, levelData.levelObjects[i].z));
                        ActiveDropSpikes.Add(objectToAdd);
                        break;
                    case GameConstants.LevelObjects.SpringBoard:
                        objectToAdd = GetSpriteFromList(CacheSpringBoards);
                        ActiveSpringBoards.Add(objectToAdd);
                        break;
                    case GameConstants.LevelObjects.GroundSpikes:
                        groundSpikeToAdd = GetSpriteFromList(CacheGroundSpikes);
                        // The ground spike's original position is 250 below the entry's z, while
                        // its Position below uses the data z unchanged; an entry at z 0 gets an
                        // original z of -250.
                        groundSpikeToAdd.setOriginalPosition(new Vector3(levelData.levelObjects[i].x, levelData.levelObjects[i].y, levelData.levelObjects[i].z-250));
                        ActiveGroundSpikes.Add(groundSpikeToAdd);
                        objectToAdd = groundSpikeToAdd;
                        break;
                    case GameConstants.LevelObjects.RidablePlatform:
                        // All four floating-platform kinds draw from one cache; the kind and
                        // travel distance are set on each entry as it is placed.
                        floatingPlatformToadd = GetSpriteFromList(CacheFloatingPlatforms);
                        floatingPlatformToadd.setOriginalPosition(new Vector3(levelData.levelObjects[i].x, levelData.levelObjects[i].y, levelData.levelObjects[i].z));
                        ActiveFloatingPlatforms.Add(floatingPlatformToadd);
                        floatingPlatformToadd.TypeOfPlatform = RidablePlatform.PlatformType.Ridable;
                        objectToAdd = floatingPlatformToadd;
                        break;
                    case GameConstants.LevelObjects.RiseFallPlatform:
                        floatingPlatformToadd = GetSpriteFromList(CacheFloatingPlatforms);
                        floatingPlatformToadd.setOriginalPosition(new Vector3(levelData.levelObjects[i].x, levelData.levelObjects[i].y, levelData.levelObjects[i].z));
                        ActiveFloatingPlatforms.Add(floatingPlatformToadd);
                        floatingPlatformToadd.TypeOfPlatform = RidablePlatform.PlatformType.RiseAndFall;
                        floatingPlatformToadd.MoveDistance = 400;
                        objectToAdd = floatingPlatformToadd;
                        break;
                    case GameConstants.LevelObjects.CyclingPlatform:
                        floatingPlatformToadd = GetSpriteFromList(CacheFloatingPlatforms);
                        floatingPlatformToadd.setOriginalPosition(new Vector3(levelData.levelObjects[i].x, levelData.levelObjects[i].y, levelData.levelObjects[i].z));
                        floatingPlatformToadd.MoveDistance = 400;
                        ActiveFloatingPlatforms.Add(floatingPlatformToadd);
                        floatingPlatformToadd.TypeOfPlatform = RidablePlatform.PlatformType.Cycle;
                        objectToAdd = floatingPlatformToadd;
                        break;
                    case GameConstants.LevelObjects.CyclingPlatformLeft:
                        floatingPlatformToadd = GetSpriteFromList(CacheFloatingPlatforms);
                        floatingPlatformToadd.setOriginalPosition(new Vector3(levelData.levelObjects[i].x, levelData.levelObjects[i].y, levelData.levelObjects[i].z));
                        ActiveFloatingPlatforms.Add(floatingPlatformToadd);
                        // Cycle uses +400 and CycleLeft uses -400, so the two differ only in sign
                        // and type.
                        floatingPlatformToadd.MoveDistance = -400;
                        floatingPlatformToadd.TypeOfPlatform = RidablePlatform.PlatformType.CycleLeft;
                        objectToAdd = floatingPlatformToadd;
                        break;

                    case GameConstants.LevelObjects.WallOfDeath:
                        objectToAdd = GetSpriteFromList(CacheWallsOfDeath);
                        ((WallOfDeath)objectToAdd).setOriginalPosition(new Vector3(levelData.levelObjects[i].x, levelData.levelObjects[i].y, levelData.levelObjects[i].z));
                        ActiveWallsOfDeath.Add(objectToAdd);
                        break;



                    // Logging and returning here skips every later entry, leaves LevelRoot off
                    // SceneRoot, skips the background, custom content and sort, and leaves
                    // LevelCreated false.
                    default:
                        Trace.WriteLine("invalid object type " + currentObjectType);
                        return;
                }

                // initialize the sprites
                objectToAdd.RemoveFromParent();
                // set as visible
                objectToAdd.Visible = true;
                // position the sprites
                objectToAdd.Position = new Vector3(levelData.levelObjects[i].x, levelData.levelObjects[i].y, levelData.levelObjects[i].z);
                // add them
                LevelRoot.AddChild(objectToAdd);
            }

            // LevelRoot is attached only after every entry has been placed.
            SceneRoot.AddChild(LevelRoot);

            // create our background
            createBackground();

            // create custom content
            createCustomContent();

            // sorts the objects by x
            sortObjectsByX(ActiveDropSpikes);
            // Sorting runs after custom content, so objects added to these lists by
            // createCustomContent are sorted too.
            sortObjectsByX(ActiveFloatingPlatforms);

            LevelCreated = true;
        }

        // destroy level
        public void destroyLevel()
        {
            // clean up!
            LevelRoot.Children.Clear();
            // Clearing the child lists before detaching the roots leaves both roots empty for
            // reuse.
            SceneRoot.Children.Clear();
            LevelRoot.RemoveFromParent();
            SceneRoot.RemoveFromParent();
            // The shared Entrance and Exit are detached explicitly, so they can be placed again in
            // the next level.
            Entrance.RemoveFromParent();
            Exit.RemoveFromParent();
            // The Active lists are emptied, but their objects stay in the caches for reuse.
            ActivePlatforms.Clear();
            ActiveDropSpikes.Clear();
            ActiveSpringBoards.Clear();
            ActiveGroundSpikes.Clear();
            ActiveBlocks.Clear();
            ActiveBonusBalls.Clear();
            ActiveFloatingPlatforms.Clear();
            ActiveWallsOfDeath.Clear();
            // set our caches to dead

            //floating platforms
            for (int i = 0; (CacheFloatingPlatforms != null && i < CacheFloatingPlatforms.Count); i++)
            {
                // Setting IsDead makes each cached object available again to GetSpriteFromList;
                // the null check in each loop lets a subclass leave any cache unset.
                CacheFloatingPlatforms[i].IsDead = true;
                CacheFloatingPlatforms[i].RemoveFromParent();
            }
            //spring boards
            for (int i = 0; (CacheSpringBoards != null && i < CacheSpringBoards.Count); i++)
            {
                CacheSpringBoards[i].IsDead = true;
                CacheSpringBoards[i].RemoveFromParent();
            }

            //ground spikes
            for (int i = 0; (CacheGroundSpikes != null && i < CacheGroundSpikes.Count); i++)
            {
                CacheGroundSpikes[i].IsDead = true;
                CacheGroundSpikes[i].RemoveFromParent();
            }
            for (int i = 0; (CachePlatformsSmall != null && i < CachePlatformsSmall.Count); i++)
            {
                CachePlatformsSmall[i].IsDead = true;
                CachePlatformsSmall[i].RemoveFromParent();
            }
            for (int i = 0; (CachePlatformsMedium != null && i < CachePlatformsMedium.Count); i++)
            {
                CachePlatformsMedium[i].IsDead = true;
                CachePlatformsMedium[i].RemoveFromParent();
            }
            for (int i = 0; (CachePlatformsLarge != null && i < CachePlatformsLarge.Count); i++)
            {
                CachePlatformsLarge[i].IsDead = true;
                CachePlatformsLarge[i].RemoveFromParent();
            }
            for (int i = 0; (CacheBlocks != null && i < CacheBlocks.Count); i++)
            {
                CacheBlocks[i].IsDead = true;
                CacheBlocks[i].RemoveFromParent();
            }
            for (int i = 0; (CacheBonusBalls != null && i < CacheBonusBalls.Count); i++)
            {
                CacheBonusBalls[i].IsDead = true;
                CacheBonusBalls[i].RemoveFromParent();
            }
            for (int i = 0; (CacheDropSpikesMedium != null && i < CacheDropSpikesMedium.Count); i++)
            {
                // Drop spikes are also reset with resetSpike before being detached.
                CacheDropSpikesMedium[i].IsDead = true;
                ((DropSpike)CacheDropSpikesMedium[i]).resetSpike();
                CacheDropSpikesMedium[i].RemoveFromParent();
            }
            for (int i = 0; (CacheDropSpikesLong != null && i < CacheDropSpikesLong.Count); i++)
            {
                CacheDropSpikesLong[i].IsDead = true;
                ((DropSpike)CacheDropSpikesLong[i]).resetSpike();
                CacheDropSpikesLong[i].RemoveFromParent();
            }
            for (int i = 0; (CacheDropSpikesSmall != null && i < CacheDropSpikesSmall.Count); i++)
            {
                CacheDropSpikesSmall[i].IsDead = true;
                ((DropSpike)CacheDropSpikesSmall[i]).resetSpike();
                CacheDropSpikesSmall[i].RemoveFromParent();
            }
            for (int i = 0; (CacheWallsOfDeath != null && i < CacheWallsOfDeath.Count); i++)
            {
                // Walls of death are reset with resetWall before being detached.
                CacheWallsOfDeath[i].IsDead = true;
                ((WallOfDeath)CacheWallsOfDeath[i]).resetWall();
                CacheWallsOfDeath[i].RemoveFromParent();
            }

            // The background is torn down last, after every cached object has been released.
            destroyBackground();
            LevelCreated = false;
        }

        /// <summary>
        /// Bubble sort by ascending X in place, using Count-1 passes over adjacent pairs. Swaps
        /// happen only when X is strictly greater, so equal X keeps its order. With X values 300,
        /// 100, 200, the first pass gives 100, 200, 300. A list of zero or one item is left as it
        /// is.
        /// </summary>
        public void sortObjectsByX(List<RidablePlatform> gameObjects) // RidablePlatform
        {
            for (int i = 1; i < gameObjects.Count; i++)
            {
                for (int x = 0; x < gameObjects.Count - 1; x++)
                {
                    if (gameObjects[x].Position.X > gameObjects[x + 1].Position.X)
                    {
                        var temp1 = gameObjects[x];
                        gameObjects[x] = gameObjects[x + 1];
                        gameObjects[x + 1] = temp1;
                    }
                }
            }
        }

        /// <summary>
        /// This is the same bubble sort for SpriteObject lists, used for drop spikes.
        /// </summary>
        public void sortObjectsByX(List<SpriteObject> gameObjects)
        {
            for (int i = 1; i < gameObjects.Count; i++)
            {
                for (int x = 0; x < gameObjects.Count - 1; x++)
                {
                    if (gameObjects[x].Position.X > gameObjects[x + 1].Position.X)
                    {
                        var temp1 = gameObjects[x];
                        gameObjects[x] = gameObjects[x + 1];
                        gameObjects[x + 1] = temp1;
                    }
                }
            }
        }

    }
}
