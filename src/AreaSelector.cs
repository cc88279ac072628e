using UnityEngine;

public class AreaSelector : MonoBehaviour
{
    public MapBehaviour MapBehaviour;

    /// <summary>
    /// Tiles are 2 units wide: position (6, 8, 4) gives (3, 4, 2). Only y is clamped into
    /// 0..Height-1.
    /// </summary>
    public Vector3Int StartPosition
    {
        get
        {
            // get the start position of the selection / map
            Vector3Int start = Vector3Int.RoundToInt(transform.position / 2f);
            // update if its an invalid position
            if (start.y >= MapBehaviour.Map.Height)
            {
                start.y = MapBehaviour.Map.Height - 1;
            }
            if (start.y < 0)
            {
                start.y = 0;
            }
            return start;
        }
    }

    /// <summary>
    /// Height shrinks so the area ends at the map top: Height 10, start 7, size 5 gives 3.
    /// </summary>
    public Vector3Int Size
    {
        get
        {
            // get the start position
            var start = StartPosition;
            // get the amount of tiles that need to be placed
            var size = Vector3Int.RoundToInt(transform.localScale / 2f);
            // check if its an invalid position and update it
            if (size.y + start.y >= MapBehaviour.Map.Height)
            {
                size.y = System.Math.Max(0, MapBehaviour.Map.Height - start.y);
            }
            return size;
        }
    }
}
