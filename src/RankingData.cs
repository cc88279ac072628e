/*
 * Asset of ranking rows with position, names, score, podium count, icon, country and wins.
 */
using UnityEngine;

public class RankingData : ScriptableObject
{
    /// <summary>
    /// Members start at 1, so an unset country holds 0, matching no named member.
    /// </summary>
    public enum Country
    {
        gb = 1,
        de = 2,
        fi = 3,
        be = 4
    }

    [System.Serializable]
    public class Item
    {
        public int ranking;
        public string driver;
        public string constructor;
        public int score;
		public int podium;
		public Sprite icon;
		public Country country;
		public string[] win;
    }

    public Item[] m_Items;
}
