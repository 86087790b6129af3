using System;

namespace XnaGame.Utillities
{
    /// <summary>
    /// The high-score table as the save file holds it (XmlSerializer).
    /// </summary>
    [Serializable]
    public class HighScoreData
    {
        public string[] PlayerName;
        public int[] Score;
        public int[] Level;
        public int[] CustomData;
        public int Count;

        public HighScoreData() { }

        public HighScoreData(int count)
        {
            PlayerName = new string[count];
            Score = new int[count];
            Level = new int[count];
            CustomData = new int[count];
            Count = count;
        }
    }
}
