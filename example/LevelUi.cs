/*
 * Builds the level's canvas parts: the objective list and its item templates, the sniper's dialog
 * box and history, the sniper's laser, the director that starts its intro, and the start, pause,
 * settings, controls and end menus. Each builder makes UI objects with Ui and Text, wires their
 * serialized fields with chained Set calls, and returns what Build needs. The director starts
 * inactive; the start menu's fade-out fetches its dialogs and then activates it, so the intro runs
 * only after the start menu.
 */
using Cinemachine;
using PlatformerCameraController;
using PlatformerSaveSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level's canvas: objective list, sniper dialog, menus, and the sniper that talks through them.
/// </summary>
public static partial class Level
{
    /// <summary>
    /// A straight ramp from 0 at time 0 to 1 at time 1, used as the start and end menus' fading
    /// curve.
    /// </summary>
    static AnimationCurve Linear() => new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

    static TextMeshProUGUI Text(string name, Transform parent) => Ui(name, parent).AddComponent<TextMeshProUGUI>();

    static ObjectiveDisplayManager BuildObjectiveUi(Transform canvas, Transform prefabs)
    {
        // The item templates live under the inactive prefab holder, and each one carries its own
        // label text.
        var minor = ObjectiveItemPrefab("MinorObjectiveItem", prefabs);
        var major = ObjectiveItemPrefab("MajorObjectiveItem", prefabs);
        var panel = Ui("Objectives", canvas);
        panel.AddComponent<CanvasGroup>();
        var groups = Ui("Groups", panel.transform);
        // Two groups are built, three items in the first and one in the second. Each label becomes
        // an ObjectiveItemInfo, in the given order.
        ObjectiveGroup(groups.transform, minor, major, "Pull the lever", "Take the key", "Open the door");
        ObjectiveGroup(groups.transform, minor, major, "Leave the valley");
        return panel.AddComponent<ObjectiveDisplayManager>().Set("groupParent", groups.transform).Set("groupParentParent", panel.transform);
    }

    static GameObject ObjectiveItemPrefab(string name, Transform prefabs)
    {
        var item = Ui(name, prefabs);
        item.AddComponent<CanvasGroup>();
        item.AddComponent<ObjectiveItem>().label = Text("Label", item.transform);
        return item;
    }

    static void ObjectiveGroup(Transform parent, GameObject minor, GameObject major, params string[] labels)
    {
        var group = Ui("Group", parent);
        var itemGroup = group.AddComponent<ObjectiveItemGroup>().Set("objectiveItemParent", Ui("Items", group.transform).AddComponent<VerticalLayoutGroup>())
            .Set("minorObjectiveItemPrefab", minor).Set("majorObjectiveItemPrefab", major);
        itemGroup.moreObjectivesDivider = Ui("Divider", group.transform);
        itemGroup.background = Ui("Background", group.transform);
        foreach (var label in labels)
            itemGroup.objectiveItemInfos.Add(new ObjectiveItemInfo { labelText = label });
    }

    static SniperDialog BuildSniperDialog(Transform canvas, Transform prefabs)
    {
        // The history entry template, kept inactive under the prefab holder, with one Text child.
        var entry = Ui("DialogEntry", prefabs);
        Text("Text", entry.transform);
        var root = Ui("SniperDialog", canvas);
        // DialogParent must stay the root's first child. The host's status line takes child 0 and
        // searches it, inactive parts included, for the sniper's current text.
        var parent = Ui("DialogParent", root.transform);
        var line = Ui("Dialog", parent.transform);
        var history = Ui("History", root.transform);
        var entries = Ui("Entries", history.transform);
        return root.AddComponent<SniperDialog>().Set("dialogParentObject", parent).Set("dialogObject", line)
            .Set("dialogText", line.AddComponent<TextMeshProUGUI>()).Set("messageReceivedSound", Clip("message")).Set("interruptedSound", Clip("static"))
            .Set("dialogHistoryContainer", history.transform).Set("dialogPrefab", entry).Set("dialogHistoryHolder", entries.transform)
            .Set("historyScrollView", history.AddComponent<GamepadScrollView>().Set("content", entries.transform));
    }

    static SniperDirector BuildSniper(SniperDialog dialog)
    {
        var laserObject = Object("SniperLaser");
        // The muzzle sits at the sniper's spot (-15, 12, 25), and the aim point at the enemy's
        // position (0, 0, 18).
        Object("Muzzle", laserObject.transform, new Vector3(-15, 12, 25));
        Object("Aim", laserObject.transform, new Vector3(0, 0, 18));
        var laser = laserObject.AddComponent<SniperLaser>();
        laser.lr = laserObject.AddComponent<LineRenderer>();
        var sniper = Object("Sniper").AddComponent<Sniper>();
        sniper.laser = laser;
        sniper.dialog = dialog;

        var director = Object("SniperDirector");
        // The director stays inactive until the start menu fades out. Its target (0, 0, 8) is the
        // same point as the glide target in the landing zone.
        director.SetActive(false);
        Object("SniperSpot", director.transform, new Vector3(-15, 12, 25));
        Object("SniperTarget", director.transform, new Vector3(0, 0, 8));
        return director.AddComponent<SniperDirector>().Set("dialogID", "SniperIntro").Set("hideLaserOnDialogEnd", true).Set("laserHideDelay", 2f);
    }

    static Menu BuildMenus(Transform canvas, PlayerGoldUI goldUi, ObjectiveDisplayManager objectiveUi, SniperDialog sniperDialog,
        SniperDirector director, out GameObject endMenu)
    {
        var startMenu = Ui("StartMenu", canvas);
        startMenu.AddComponent<CanvasGroup>();
        startMenu.AddComponent<PersistentObject>();
        var buttons = Ui("Buttons", startMenu.transform);
        var fade = Ui("FadeOut", canvas);
        fade.SetActive(false);
        startMenu.AddComponent<StartMenu>().Set("startSelectedObject", Ui("StartButton", buttons.transform)).Set("fadeOutEffect", fade)
            .Set("fadingCurve", Linear()).Set("menuParent", buttons).Set("onFadedOut", Listener(() =>
            {
                // The dialogs are fetched before the director is activated.
                director.FetchDialogsFromManager();
                director.gameObject.SetActive(true);
            }));

        var menuObject = Ui("Menu", canvas);
        var pause = Ui("PauseMenu", menuObject.transform);
        pause.SetActive(false);
        var resume = Ui("ResumeButton", pause.transform);
        resume.AddComponent<UISound>();
        var settings = Ui("SettingsMenu", menuObject.transform);
        settings.SetActive(false);
        var sensitivity = Ui("Sensitivity", settings.transform);
        // The settings menu works on this free-look camera, with axis speeds 300 and 2. It is a
        // separate object from the orbiting main camera.
        var freeLook = Object("FreeLook").AddComponent<CinemachineFreeLook>();
        freeLook.m_XAxis.m_MaxSpeed = 300;
        freeLook.m_YAxis.m_MaxSpeed = 2;
        settings.AddComponent<SettingsMenu>().Set("cameraSettings", freeLook).Set("sensitivitySlider", sensitivity.AddComponent<Slider>())
            .Set("invertHorToggle", Ui("InvertHorizontal", settings.transform).AddComponent<Toggle>())
            .Set("invertVerToggle", Ui("InvertVertical", settings.transform).AddComponent<Toggle>());
        var controls = Ui("ControlsMenu", menuObject.transform);
        controls.SetActive(false);
        // One Animation holding an empty clip named Flash serves as the camera effect for both
        // Menu and EndMenu.
        var flash = Ui("CameraFlash", canvas).AddComponent<Animation>();
        flash.AddClip(new AnimationClip(), "Flash");
        var menu = menuObject.AddComponent<Menu>().Set("pauseMenu", pause).Set("settingsMenu", settings).Set("controlsMenu", controls)
            .Set("resumeButton", resume).Set("optionsInitialFocusElement", sensitivity).Set("controlsInitialFocusElement", Ui("Back", controls.transform))
            .Set("playerGoldUI", goldUi).Set("objectiveUI", objectiveUi).Set("sniperDialogUI", sniperDialog).Set("cameraEffect", flash)
            .Set("screenshotSound", Clip("shutter"));
        menu.onClickSound = Clip("click");
        menu.onSelectSound = Clip("select");
        menu.onSliderValueChangeSound = Clip("slide");
        menu.onToggleValueChangeSound = Clip("toggle");

        // The end menu starts inactive. Build passes it out to BuildObjectives, whose completion
        // listener shows it.
        endMenu = Ui("EndMenu", canvas);
        endMenu.SetActive(false);
        endMenu.AddComponent<CanvasGroup>();
        endMenu.AddComponent<EndMenu>().Set("startSelectedObject", Ui("RestartButton", endMenu.transform)).Set("fadingCurve", Linear())
            .Set("timerText", Text("Time", endMenu.transform)).Set("killText", Text("Kills", endMenu.transform))
            .Set("goldText", Text("Gold", endMenu.transform)).Set("cratesDestroyedText", Text("Crates", endMenu.transform))
            .Set("screenshotSound", Clip("shutter")).Set("cameraEffect", flash);
        return menu;
    }
}
