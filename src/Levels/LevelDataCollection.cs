/*
 * Holds a list of LevelData entries. It is marked Serializable and has a parameterless
 * constructor, so a serializer can rebuild it.
 */
using System;
using System.Collections.Generic;

namespace GoAvatarGo.Levels
{
    //built-in serialization
    [Serializable]
    public class LevelDataCollection
    {
        public LevelDataCollection()
        {
        }

        public LevelDataCollection(List<LevelData> levels)
        {
            this.levels = levels;
        }

        public List<LevelData> levels;

    }


}
