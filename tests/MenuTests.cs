/*
 * Checks the menus through Game's command lines, using Time.timeScale as the pause signal. The
 * tests cover which pause-menu page is open, camera mode and screenshots, and the reset-restart
 * that wipes the save only while Select or Tab is held. They also cover settings reaching the
 * Cinemachine rig and surviving a new run, the end menu's stats read from the save, and input
 * dropped while paused or before play starts. Tests that take screenshots first point HOME at a
 * fresh folder and count the files in its Pictures folder.
 */
using System;
using System.IO;
using System.Linq;
using Cinemachine;
using PlatformerPrototype;
using PlatformerSaveSystem;
using StarterAssets;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using static Game;
using Object = UnityEngine.Object;

public class MenuTests
{
    static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    /// <summary>Screenshots go to ~/Pictures: a temporary home keeps them out of the real one.</summary>
    static string Pictures()
    {
        // A new Guid per call, so a single file found there can only be this test's screenshot.
        var home = Path.Combine(Path.GetTempPath(), "stealth-platformer-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("HOME", home);
        return Directory.CreateDirectory(Path.Combine(home, "Pictures")).FullName;
    }

    /// <summary>
    /// Flags in the order pause, settings, controls; { false, true, false } means the settings page
    /// alone is open.
    /// </summary>
    static bool[] Pages(Menu menu) =>
        new[] { "pauseMenu", "settingsMenu", "controlsMenu" }.Select(page => Field<GameObject>(menu, page).activeSelf).ToArray();

    /// <summary>
    /// Names of the clips playing now; the caller only requires its clips to be among them.
    /// </summary>
    static string[] Sounds() =>
        Find<AudioSourcePool>().GetComponentsInChildren<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name).ToArray();

    [Fact]
    public void TheStartMenuPausesUntilStartGameAndThePauseMenuGoesThroughItsPages()
    {
        var pictures = Pictures();
        Game.NewSave();
        Game.Start();
        var startMenu = Find<StartMenu>().gameObject;
        var menu = Find<Menu>();
        var objectives = Find<ObjectiveDisplayManager>().gameObject;
        var sniperDialog = Find<SniperDialog>().gameObject;
        // While the start menu is up, time stays stopped whatever the wait.
        Game.Play("wait 60");
        Assert.Equal(0, Time.timeScale);
        Game.Play("click StartMenu.StartGame", "wait 200");
        Assert.Equal(1, Time.timeScale);
        Assert.False(startMenu.activeSelf);
        // StartGame records the start menu as destroyed in the save, which is why it is gone after
        // the restart below.
        Assert.True(SaveSystem.LoadPersistentObjectState("StartMenu").destroyed);

        Game.Play("start", "click UISound.OnClick", "click UISound.OnMove", "click Menu.Options");
        Assert.Equal(0, Time.timeScale);
        Assert.Empty(new[] { "click", "select" }.Except(Sounds()));
        Assert.Equal(new[] { false, true, false }, Pages(menu));
        Game.Play("interact", "click Menu.Controls");
        Assert.Equal(new[] { false, false, true }, Pages(menu));
        // Camera mode hides every page and the objectives until a screenshot is taken.
        Game.Play("click Menu.Back", "click Menu.CameraMode");
        Assert.Equal(new[] { false, false, false }, Pages(menu));
        Assert.False(objectives.activeSelf);
        // One screenshot ends camera mode: a file is written, the overlays return and time runs
        // again.
        Game.Play("screenshot", "wait 1");
        Assert.Single(Directory.GetFiles(pictures));
        Assert.True(objectives.activeSelf);
        Assert.Equal(1, Time.timeScale);
        // Leaving camera mode without a screenshot, by resuming or by Back, shows the overlays again.
        Game.Play("start", "click Menu.CameraMode", "start");
        Assert.True(sniperDialog.activeSelf && objectives.activeSelf);
        Game.Play("start", "click Menu.CameraMode", "click Menu.Back");
        Assert.True(sniperDialog.activeSelf && objectives.activeSelf);
        Assert.Equal(new[] { true, false, false }, Pages(menu));
        Game.Play("start");

        Game.Play("start", "click Menu.Restart", "wait 1");
        // Restart builds a fresh scene, so a new Menu object exists.
        Assert.NotSame(menu, Find<Menu>());
        Assert.Null(Find<StartMenu>());
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void ResetRestartWipesTheSaveOnlyWhileSelectOrTabIsHeld()
    {
        Game.StartPlaying();
        // With no key held the save survives, so the start menu stays destroyed.
        Game.Play("start", "click Menu.ResetRestart", "wait 1");
        Assert.True(SaveSystem.LoadPersistentObjectState("StartMenu").destroyed);

        Keyboard.current.tabKey.isPressed = true;
        Game.Play("click Menu.ResetRestart", "wait 1");
        // Released at once so the held key cannot reach later commands.
        Keyboard.current.tabKey.isPressed = false;
        Assert.True(Find<StartMenu>());
        Assert.False(SaveSystem.LoadPersistentObjectState("StartMenu").destroyed);

        Game.Play("gamepad on", "click StartMenu.StartGame", "wait 200", "start");
        Gamepad.current.selectButton.isPressed = true;
        Game.Play("click Menu.ResetRestart", "wait 1");
        Assert.True(Find<StartMenu>());
    }

    [Fact]
    public void SettingsAreSavedAndPutOnTheCameraRigOnTheNextRun()
    {
        Game.StartPlaying();
        Game.Play("start", "click Menu.Options", "click SettingsMenu.SensitivityChanged 1.5", "click SettingsMenu.InvertHorizontalChanged true");
        var rig = Find<CinemachineFreeLook>();
        // A sensitivity of 1.5 is asserted as 450 and 3 on the rig's axes, with only the
        // horizontal axis inverted.
        Assert.Equal((450f, 3f, true, false), (rig.m_XAxis.m_MaxSpeed, rig.m_YAxis.m_MaxSpeed, rig.m_XAxis.m_InvertInput, rig.m_YAxis.m_InvertInput));

        // A new run on the same save applies the stored settings to the new rig and to the slider
        // and toggle.
        Game.Start();
        rig = Find<CinemachineFreeLook>();
        Assert.Equal((450f, 3f, true, false), (rig.m_XAxis.m_MaxSpeed, rig.m_YAxis.m_MaxSpeed, rig.m_XAxis.m_InvertInput, rig.m_YAxis.m_InvertInput));
        var settings = Find<Menu>().GetComponentInChildren<SettingsMenu>(true);
        Assert.Equal(1.5f, Field<Slider>(settings, "sensitivitySlider").value);
        Assert.True(Field<Toggle>(settings, "invertHorToggle").isOn);
    }

    [Fact]
    public void TheEndMenuShowsTheSavedStatsAndTakesAScreenshot()
    {
        var pictures = Pictures();
        Game.StartPlaying();
        // Stats are saved before a new run, so the end menu has only the save to read them from;
        // 125.7 seconds shows as 2:05, with the fraction dropped.
        SaveSystem.SaveTimer(125.7f);
        SaveSystem.SaveGold(42);
        SaveSystem.SavePersistentObjectState("CoolGuy", new PersistentObjectState(true));
        Game.Start();
        // Opened while paused, it fades in on real time all the same.
        Game.Play("start");
        // Invoking the event directly opens the end menu without finishing any objective.
        Find<ObjectiveManager>().onAllObjectivesComplete.Invoke();
        Game.Play("wait 200");
        var end = Find<EndMenu>();
        Assert.Equal(1, end.GetComponent<CanvasGroup>().alpha);
        var stats = new[] { "timerText", "killText", "goldText", "cratesDestroyedText" }.Select(f => Field<TextMeshProUGUI>(end, f).text);
        Assert.Equal(new[] { "2:05", "1 / 1", "42", "0 / 1" }, stats);

        Game.Play("click EndMenu.TakeScreenshot");
        Assert.Single(Directory.GetFiles(pictures));
        Assert.True(Field<Animation>(end, "cameraEffect").isPlaying);
    }

    [Fact]
    public void InputIsRoutedToTheMenusAndDroppedWhilePausedOrDisabled()
    {
        var pictures = Pictures();
        Game.NewSave();
        Game.Start();
        var input = Game.Player.GetComponent<StarterAssetsInputs>();
        // A click with arguments the method cannot take prints the usage, as other mistakes do.
        Game.Play("click Character.OnDamageTaken 10", "click Objective.Interact");
        // Jump and interact sent just after StartGame leave both input flags false.
        Game.Play("gamepad on", "click StartMenu.StartGame", "wait 30", "jump", "interact");
        Assert.False(input.jump || input.interact);

        // While paused, move and the right stick are dropped: move stays zero and canAskForLaser
        // stays true.
        Game.Play("wait 300", "start", "move 0 1", "rightstick", "wait 1");
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(Vector2.zero, input.move);
        Assert.True(Find<SniperLaser>().canAskForLaser);
        Game.Play("interact", "wait 1");
        Assert.Equal(1, Time.timeScale);

        var gold = Find<PlayerGoldUI>().GetComponent<CanvasGroup>();
        Game.Play("wait 200");
        Assert.Equal(0, gold.alpha);
        // After the gold display has faded out, the left stick brings it and the objectives back.
        Game.Play("leftstick", "wait 60");
        Assert.Equal(1, gold.alpha);
        Assert.Equal(1, Find<ObjectiveDisplayManager>().GetComponent<CanvasGroup>().alpha);

        // After the screenshot the gamepad rumbles at 0.25 on the high-frequency motor.
        Game.Play("start", "click Menu.CameraMode", "screenshot", "start", "wait 1");
        Assert.Single(Directory.GetFiles(pictures));
        Assert.Equal(0.25f, Gamepad.current.highFrequencyMotorSpeed);
        Assert.False(Gamepad.current.hapticsPaused);
        // The rumble runs on real time, so it ends while the game is paused.
        Game.Play("wait 20");
        Assert.True(Gamepad.current.hapticsPaused);
    }
}
