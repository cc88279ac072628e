using System;
using UnityEngine;

public class MapBehaviour : MonoBehaviour
{
    public Map Map;
}

[Serializable]
public class Map
{
    /// <summary>
    /// Number of tile layers; valid heights run from 0 to Height - 1.
    /// </summary>
    public int Height;
}
