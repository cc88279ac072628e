/*
 * Asset holding a max HP, a type string and typed arrays, with no logic.
 */
using UnityEngine;

public class ConstData : ScriptableObject
{
    public int maxhp;
    public string type;
    public int[] intarray;
    public float[] floatarray;
    public string[] stringarray;
}
