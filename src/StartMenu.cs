/*
 * Runs the start menu: it pauses the game until StartGame is called, then fades the menu and
 * crossfades audio back in. Whether the menu was already passed comes from the saved state of a
 * persistent object keyed by this GameObject's name. StartGame marks that object destroyed, so a
 * later load skips the pause setup.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using PlatformerSaveSystem;

public class StartMenu : MonoBehaviour
{
    [SerializeField] private float fadingStartDelay = 1f;
    [SerializeField] private float fadingDuration = 2f;
    [SerializeField] private GameObject startSelectedObject;
    [SerializeField] private GameObject fadeOutEffect;
    [SerializeField] private AnimationCurve fadingCurve;
    [SerializeField] private GameObject menuParent;
    [SerializeField] private UnityEngine.Events.UnityEvent onFadedOut;

    private CanvasGroup cg;

    private void Start()
    {
        // cg is fetched only in this branch, which FadeOut needs. The start button is selected
        // only when a gamepad is present; mouse users get no selection.
        if (!SaveSystem.LoadPersistentObjectState(name, false).destroyed)
        {
            cg = GetComponent<CanvasGroup>();
            Time.timeScale = 0;
            Cursor.lockState = CursorLockMode.None;
            EventSystem.current.SetSelectedGameObject(null);

            if (Gamepad.current != null)
            {
                EventSystem.current.SetSelectedGameObject(startSelectedObject);
            }
        }
    }

    public void StartGame()
    {
        Time.timeScale = 1;
        AudioListener.volume = 0;
        Cursor.lockState = CursorLockMode.Locked;
        GetComponent<PersistentObject>().OnDestroyed();

        StartCoroutine(FadeOut());
    }

    private IEnumerator FadeOut()
    {
        fadeOutEffect.SetActive(true);
        menuParent.SetActive(false);
        // Real-time waiting is used because timeScale may still be 0 when the menu opens.
        yield return new WaitForSecondsRealtime(fadingStartDelay);

        float f = 1f;

        // f runs from 1 to 0 over fadingDuration seconds. Alpha follows the curve at f while
        // volume follows it at 1 - f, so at halfway both read the curve at 0.5.
        while (f > 0)
        {
            f -= (Time.deltaTime / fadingDuration);

            cg.alpha = fadingCurve.Evaluate(f);
            AudioListener.volume = fadingCurve.Evaluate(f * (-1) + 1);
            yield return null;
        }

        cg.alpha = 0;
        AudioListener.volume = 1;
        onFadedOut.Invoke();
        gameObject.SetActive(false);
    }
}
