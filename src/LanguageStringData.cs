/*
 * Asset holding rows that pair an id with one string per language field, with no lookup logic.
 */
using UnityEngine;

public class LanguageStringData : ScriptableObject
{
    [System.Serializable]
    public class Item
    {
        public string id;
        public string en;
        public string jp;
		public string ru;
		public string ch;
		public string fr;
		public string ko;
    }
    public Item[] m_Items;
}
