using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's health bar; Value is the health fraction, 0 to 1.
/// </summary>
public class PlayerHealthUI : MonoBehaviour
{
    [SerializeField] private Slider slider;

    public float Value
    {
        get => slider.value;
        set => slider.value = value;
    }
}
