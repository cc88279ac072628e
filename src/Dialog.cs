/*
 * Serializable data holders: one timed line of dialog text, and an id paired with its alternative
 * lines.
 */
using UnityEngine;

[System.Serializable]
public class Dialog
{
    public string text;
    public float duration;

    public Dialog(string text, float duration, bool priority = false)
    {
        this.text = text;
        this.duration = duration;
    }
}

[System.Serializable]
public class DialogContainer
{
    public string id;
    public string[] dialogOptions;
}
