/*
 * Runs the in-game pause menu and its settings and controls sub-menus, using Time.timeScale both
 * to freeze play and as the pause flag. A timeScale of 1 means running. Gamepad users get a
 * focused button on each menu, and the last focused pause-menu button is remembered across
 * sub-menus and resumes. Camera mode hides the pause menu and gameplay overlays for a screenshot;
 * leaving it through Back, TakeScreenshot or an unpause restores them.
 */
using UnityEngine;
using UnityEngine.UI;
using PlatformerSaveSystem;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class Menu : MonoBehaviour
{
    [Header("Menus")]
    [SerializeField]
    GameObject pauseMenu;
    [SerializeField] GameObject settingsMenu, controlsMenu;

    [Header("Focus Gameobjects for Menus")]
    [SerializeField]
    GameObject resumeButton;
    [SerializeField] GameObject optionsInitialFocusElement, controlsInitialFocusElement;
    GameObject lastSelectedObject;

    [Header("Gameplay UI")]
    [SerializeField]
    PlayerGoldUI playerGoldUI;
    [SerializeField] ObjectiveDisplayManager objectiveUI;
    [SerializeField] SniperDialog sniperDialogUI;

    [Header("Sounds")]
    public AudioClip onToggleValueChangeSound;
    public AudioClip onClickSound, onSliderValueChangeSound, onSelectSound;

    [Header("Camera Mode")]
    [SerializeField] private Animation cameraEffect;
    [SerializeField] AudioClip screenshotSound;
    bool cameraMode;

    private void Start()
    {
        // SettingsMenu is set up here even though the settings menu starts hidden, so it is ready
        // before the player first opens it.
        settingsMenu.GetComponent<SettingsMenu>().Initialize();
    }

    public void PauseUnpause()
    {
        // Any timeScale other than exactly 1 takes the resume branch.
        if (Time.timeScale == 1)
        {
            Pause();
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            pauseMenu.SetActive(true);
            EventSystem.current.SetSelectedGameObject(null);
            if (Gamepad.current != null)
            {
                // A remembered button wins; the resume button is used on the first pause, or when
                // the remembered object has been destroyed, which makes the Unity null check fail.
                if (lastSelectedObject)
                {
                    EventSystem.current.SetSelectedGameObject(lastSelectedObject);
                }
                else
                {
                    EventSystem.current.SetSelectedGameObject(resumeButton);
                }
            }
        }
        else
        {
            Resume();
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
            // Focus is only saved when closing from the pause menu itself. Closing from a sub-menu
            // keeps the button that was saved when that sub-menu opened.
            if (pauseMenu.activeInHierarchy)
            {
                lastSelectedObject = EventSystem.current.currentSelectedGameObject;
            }
            pauseMenu.SetActive(false);
            settingsMenu.SetActive(false);
            controlsMenu.SetActive(false);

            if (cameraMode)
            {
                cameraMode = false;
                objectiveUI.gameObject.SetActive(true);
                sniperDialogUI.gameObject.SetActive(true);
            }
        }
    }

    void Pause()
    {
        Time.timeScale = 0f;
    }

    void Resume()
    {
        Time.timeScale = 1f;
    }

    public void Restart()
    {
        // Resume sets timeScale back to 1, because the value is global and would otherwise leave
        // the reloaded scene frozen.
        GameManager.Instance.ReloadScene();
        Resume();
    }

    public void ResetRestart()
    {
        // Runs only while Select on a gamepad or Tab on the keyboard is held during the click, so
        // a plain press does nothing.
        if ((Gamepad.current != null && Gamepad.current.selectButton.isPressed) || (Keyboard.current != null && Keyboard.current.tabKey.isPressed))
        {
            SaveSystem.Reset(false);
            GameManager.Instance.ReloadScene();
            Resume();
        }
    }

    public void Options()
    {
        pauseMenu.SetActive(false);
        settingsMenu.SetActive(true);

        // Saves the pause-menu button that opened this sub-menu so BackToPauseMenu can focus it
        // again.
        lastSelectedObject = EventSystem.current.currentSelectedGameObject;
        EventSystem.current.SetSelectedGameObject(null);
        if (Gamepad.current != null)
        {
            EventSystem.current.SetSelectedGameObject(optionsInitialFocusElement);
        }
    }

    public void Controls()
    {
        pauseMenu.SetActive(false);
        controlsMenu.SetActive(true);

        lastSelectedObject = EventSystem.current.currentSelectedGameObject;
        EventSystem.current.SetSelectedGameObject(null);
        if (Gamepad.current != null)
        {
            EventSystem.current.SetSelectedGameObject(controlsInitialFocusElement);
        }
    }

    /// <summary>
    /// Returns true when it closed a sub-menu and reopened the pause menu, false when no sub-menu
    /// was open.
    /// </summary>
    bool BackToPauseMenu()
    {
        if (controlsMenu.activeInHierarchy || settingsMenu.activeInHierarchy)
        {
            pauseMenu.SetActive(true);
            settingsMenu.SetActive(false);
            controlsMenu.SetActive(false);
            EventSystem.current.SetSelectedGameObject(null);
            if (lastSelectedObject)
            {
                EventSystem.current.SetSelectedGameObject(lastSelectedObject);
            }
            else
            {
                EventSystem.current.SetSelectedGameObject(resumeButton);
            }
            return true;
        }
        return false;
    }

    public void Back()
    {
        // Each Back press goes up one level: sub-menu to pause menu, or pause menu to resumed
        // play. In camera mode the pause menu is hidden, so neither applies and the block below
        // reopens it.
        if (!BackToPauseMenu() && pauseMenu.activeInHierarchy)
        {
            PauseUnpause();
        }
        if (cameraMode)
        {
            cameraMode = false;
            objectiveUI.gameObject.SetActive(true);
            sniperDialogUI.gameObject.SetActive(true);
            pauseMenu.SetActive(true);
        }
    }

    public void CameraMode()
    {
        pauseMenu.SetActive(false);
        cameraMode = true;
        sniperDialogUI.gameObject.SetActive(false);
        // timeScale is untouched, so the game stays paused while the overlays are hidden.
        if (objectiveUI.gameObject.activeSelf)
        {
            objectiveUI.gameObject.SetActive(false);
        }
    }

    public void TakeScreenshot()
    {
        if (cameraMode)
        {
            ScreenCapture.CaptureScreenshot(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures) + "/Stealth Platformer Prototype Screenshot " + System.DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss") + ".png");
            AudioSourcePool.Instance.PlaySound2D(screenshotSound, 0.5f, 1f);
            GlobalHapticsManager.Instance.PlayEvent(GlobalHapticsManager.HapticsEvent.ShortWeakBurst);
            cameraEffect.Play();
            // The overlays and pause menu are restored, then Back finds the pause menu open with
            // no sub-menu and calls PauseUnpause. If camera mode was entered from the pause,
            // timeScale is still 0, so that resumes play.
            cameraMode = false;
            objectiveUI.gameObject.SetActive(true);
            sniperDialogUI.gameObject.SetActive(true);
            pauseMenu.SetActive(true);
            Back();
        }
    }

    public void Reveal()
    {
        // Shows the gold counter and the objectives for 5 seconds each.
        playerGoldUI.Reveal(5f);
        objectiveUI.MakeVisibleFor(5f);
    }
}
