/*
 * Defines the display states of an objectives-panel line and the component that applies them.
 * Assigning State stores it and at once hides the line or shows it at full, half or quarter
 * opacity through its CanvasGroup.
 */
using TMPro;
using UnityEngine;

public enum ObjectiveItemState
{
    Hidden,
    Active,
    Completed,
    Disabled
}

/// <summary>
/// One line of the objectives panel; its state decides whether and how strongly it shows.
/// </summary>
public class ObjectiveItem : MonoBehaviour
{
    public TextMeshProUGUI label;
    /// <summary>
    /// Must be set before State is given a visible value, since Show writes its alpha.
    /// </summary>
    [HideInInspector] public CanvasGroup cg;
    [HideInInspector] public ObjectiveItemGroup group;

    private ObjectiveItemState state;

    public ObjectiveItemState State
    {
        get => state;
        set
        {
            state = value;
            // Runs on every assignment, even of the same value, so reassigning a state reapplies
            // it.
            Show();
        }
    }

    private void Show()
    {
        if (state == ObjectiveItemState.Hidden)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);
        switch (state)
        {
            case ObjectiveItemState.Active:
                cg.alpha = 1f;
                break;
            case ObjectiveItemState.Completed:
                cg.alpha = 0.5f;
                break;
            case ObjectiveItemState.Disabled:
                cg.alpha = 0.25f;
                break;
        }
    }
}
