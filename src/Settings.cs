/*
 * Serializable holder for camera sensitivity and the horizontal and vertical invert flags, loaded
 * and saved through SaveSystem.
 */
using UnityEngine;

[System.Serializable]
public class Settings
{
    public float sensitivity;
    public bool invertHor;
    public bool invertVer;

    public Settings(float sensitivity, bool invertHor, bool invertVer)
    {
        this.sensitivity = sensitivity;
        this.invertHor = invertHor;
        this.invertVer = invertVer;
    }
}
