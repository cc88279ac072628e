using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An enemy's health bar, filled as a fraction of the maximum it was initialized with.
/// </summary>
public class HealthBar : MonoBehaviour
{
    [SerializeField] private Slider slider;

    private int maxHealth;

    public void InitializeHealthBar(int maxHealth)
    {
        this.maxHealth = maxHealth;
    }

    public void OnHealthChanged(int health)
    {
        slider.value = (float)health / maxHealth;
    }
}
