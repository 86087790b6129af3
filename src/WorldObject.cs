/*
 * Describes one kind of placeable level object: the stage theme it belongs to, the texture path
 * used to draw it and its object type.
 */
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
	public class WorldObject
	{
		public GameConstants.StageType StageType;
        public string TexturePath;
        public GameConstants.LevelObjects ObjectType;

        public WorldObject( GameConstants.StageType stageType, string texturePath, GameConstants.LevelObjects type )
        {
            StageType = stageType;
            TexturePath = texturePath;
            ObjectType = type;
        }

        /// <summary>
        /// True for the short, medium and long drop spikes, and false for every other object type.
        /// </summary>
        public bool IsDropSpike
        {
            get { return ObjectType == GameConstants.LevelObjects.DropSpikeShort || ObjectType == GameConstants.LevelObjects.DropSpikeMedium || ObjectType == GameConstants.LevelObjects.DropSpikeLong; }
        }
    }
}
