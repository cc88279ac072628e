/*
 * Stores serializable rows of year, make, model, description and price in an asset.
 */
using UnityEngine;

public class CSVImportExample : ScriptableObject 
{
	[System.Serializable]
	public class Sample
	{
		public int year;
		public string make;
		public string model;
		public string description;
		public float price;
	}

	public Sample[] m_Sample;
}
