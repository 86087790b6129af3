/*
 * Serializable description of one level: its stage theme, archetype, test level id and the list of
 * objects placed in it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GoAvatarGo.Levels
{
	[Serializable]
	public class LevelData
	{
		public GameConstants.StageType stageType;
		public GameConstants.ArcheType archeType;
        public int testLevelId;

		public List<LevelObject> levelObjects;

		/// <summary>
		/// XmlSerializer needs this parameterless constructor to create instances.
		/// </summary>
		public LevelData() { }

        /// <summary>
        /// Sets testLevelId to 0; neither constructor sets archeType, which stays Default.
        /// </summary>
        public LevelData(GameConstants.StageType stageType, List<LevelObject> levelObjects)
            : this(stageType, levelObjects, 0) { }

        public LevelData(GameConstants.StageType stageType, List<LevelObject> levelObjects, int testLevelId)
        {
            this.stageType = stageType;
            this.levelObjects = levelObjects;
            this.testLevelId = testLevelId;
		}

	}
}
