/*
 * Drives the end-of-level screen. It fades its CanvasGroup in using unscaled time and fills the
 * stats texts from the GameManager timer and the save system. It gives a button initial focus only
 * when a gamepad is connected. TakeScreenshot writes a timestamped PNG to the user's Pictures
 * folder, then plays a sound, a haptic burst and a camera animation.
 */
using PlatformerSaveSystem;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

public class EndMenu : MonoBehaviour
{
    [SerializeField] private GameObject startSelectedObject;

    [SerializeField] private float fadingStartDelay = 1f;
    [SerializeField] private float fadingDuration = 2f;
    [SerializeField] private AnimationCurve fadingCurve;

    [Header("Stats")]
    [SerializeField] private TextMeshProUGUI timerText, killText, goldText, cratesDestroyedText;
    [SerializeField] private AudioClip screenshotSound;
    [SerializeField] private Animation cameraEffect;

    CanvasGroup cg;

    void Start()
    {
        cg = GetComponent<CanvasGroup>();
        StartCoroutine(FadeIn());

        // Example: a LevelTimer of 125.7 gives minutes 2 and seconds floor(5.7) = 5, shown as
        // "2:05".
        int minutes = Mathf.FloorToInt(GameManager.Instance.LevelTimer / 60f);
        int seconds = Mathf.FloorToInt(GameManager.Instance.LevelTimer - minutes * 60);
        string formattedTimer = string.Format("{0:0}:{1:00}", minutes, seconds);
        timerText.text = formattedTimer;
        killText.text = SaveSystem.EnemiesDestroyedText();
        goldText.text = SaveSystem.LoadGold().ToString();
        cratesDestroyedText.text = SaveSystem.CratesDestroyedText();

        // Selection is cleared first, so mouse and keyboard users start with nothing highlighted.
        EventSystem.current.SetSelectedGameObject(null);
        if (Gamepad.current != null)
        {
            EventSystem.current.SetSelectedGameObject(startSelectedObject);
        }
    }

    public void TakeScreenshot()
    {
        ScreenCapture.CaptureScreenshot(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures) + "/Stealth Platformer Prototype Screenshot " + System.DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss") + ".png");
        AudioSourcePool.Instance.PlaySound2D(screenshotSound, 0.5f, 1f);
        GlobalHapticsManager.Instance.PlayEvent(GlobalHapticsManager.HapticsEvent.ShortWeakBurst);
        cameraEffect.Play();
    }

    IEnumerator FadeIn()
    {
        cg.alpha = 0;
        yield return new WaitForSecondsRealtime(fadingStartDelay);
        float timer = 1f;

        while (timer > 0f)
        {
            // timer runs from 1 down to 0 over fadingDuration seconds of real time, so the fade
            // also runs while timeScale is 0.
            timer -= Time.unscaledDeltaTime / fadingDuration;

            // Alpha is one minus the curve value, so as timer falls from 1 to 0 the alpha follows
            // the curve read backwards; with a linear curve, timer 0.25 gives alpha 0.75.
            cg.alpha = fadingCurve.Evaluate(timer) * -1 + 1;
            yield return null;
        }

        // The last step can take timer below zero, so alpha is set to exactly 1 once the loop
        // ends.
        cg.alpha = 1;
    }
}
