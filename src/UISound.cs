/*
 * Plays menu feedback sounds through AudioSourcePool, one public handler per UI action. Move,
 * slider and toggle sounds come from GameManager.Instance.menu. The click sound uses
 * customOnClickSound when one is assigned and the menu's shared click sound otherwise.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class UISound : MonoBehaviour
{
    [SerializeField] private AudioClip customOnClickSound;

    public void OnMove(BaseEventData eventData)
    {
        AudioSourcePool.Instance.PlaySound2D(GameManager.Instance.menu.onSelectSound, 0.1f, 1);
    }

    public void OnClick()
    {
        if(customOnClickSound)
        {
            AudioSourcePool.Instance.PlaySound2D(customOnClickSound, 0.2f, 1);
        }
        else
        {
            AudioSourcePool.Instance.PlaySound2D(GameManager.Instance.menu.onClickSound, 0.2f, 1);
        }
    }

    public void OnSliderValueChange()
    {
        AudioSourcePool.Instance.PlaySound2D(GameManager.Instance.menu.onSliderValueChangeSound, 0.2f, 1);
    }

    public void OnToggleValueChange()
    {
        AudioSourcePool.Instance.PlaySound2D(GameManager.Instance.menu.onToggleValueChangeSound, 0.2f, 1);
    }
}
