/*
 * Checks the sniper's dialog end to end. It first tests DialogManager's CSV-backed lookup and its
 * random and in-order drawing. Then, through Game's scripted commands, it tests the intro and
 * response sequences and when the laser shows, skipping, the history page, interruption, the saved
 * history, and the laser taking one request at a time. SniperDialog's private fields are read by
 * reflection through Game.Field. Each test begins on a fresh save, so history written by an
 * earlier test cannot appear in its asserts.
 */
using System;
using System.Linq;
using PlatformerSaveSystem;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using Xunit;
using static Game;
using Object = UnityEngine.Object;

public class DialogTests
{
    static SniperDialog Dialog => Object.FindObjectOfType<SniperDialog>();
    /// <summary>
    /// GetField returns null for a missing name, so renaming dialogText or dialogParentObject in
    /// SniperDialog makes these helpers throw at run time rather than fail at compile time.
    /// </summary>
    static string Line => Field<TextMeshProUGUI>(Dialog, "dialogText").text;
    static bool LineShown => Field<GameObject>(Dialog, "dialogParentObject").activeSelf;
    static bool Laser => Object.FindObjectOfType<SniperLaser>().lr.enabled;
    /// <summary>
    /// Null for an id the CSV lacks, as the first test asserts.
    /// </summary>
    static string[] Lines(string id) => DialogManager.GetDialogs(id);

    [Fact]
    public void DialogManagerReadsTheCsvAndGivesLinesRandomlyOrInOrder()
    {
        Game.NewSave();
        Game.Start();
        Assert.Equal(3, Lines("NotEnoughGold").Length);
        Assert.Null(Lines("Nobody"));
        Assert.Contains("id: SniperIntro\n - You made it into the valley. I'm on the ridge with eyes on you.\n - Pull the lever",
            DialogManager.DebugString());

        // Progress per id is static: a new id starts afresh.
        var id = Guid.NewGuid().ToString();
        // Writing straight into dialogData bypasses the CSV, so the test fixes the lines itself.
        DialogManager.dialogData[id] = new[] { "a", "b", "c" };
        // Four draws from three lines give a, then b and c in either order, then a again: every
        // line is used once before any repeats, and the first line leads each pass.
        var drawn = Enumerable.Range(0, 4).Select(_ => DialogManager.GetRandomDialog(id)).ToArray();
        Assert.Equal("a", drawn[0]);
        Assert.Equal(new[] { "b", "c" }, drawn.Skip(1).Take(2).OrderBy(line => line));
        Assert.Equal("a", drawn[3]);
        // The query is lazy, so the four calls run only when Assert.Equal enumerates it. The flag
        // is true only on the last line, and past the end it is false with a null line.
        var inOrder = Enumerable.Range(0, 4).Select(_ => (DialogManager.TryGetDialogInOrder(id, out var line), line));
        Assert.Equal(new[] { (false, "a"), (false, "b"), (true, "c"), (false, null) }, inOrder);
    }

    [Fact]
    public void TheSniperTalksAfterTheStartMenuAndAnswersTheRightStick()
    {
        Game.NewSave();
        Game.Start();
        var intro = Lines("SniperIntro");
        Game.Play("click StartMenu.StartGame", "wait 200");
        var ended = false;
        // Hooked after StartGame, so only endings from here on set the flag.
        Field<UnityEvent>(Object.FindObjectOfType<SniperDirector>(), "onDialogEnded").AddListener(() => ended = true);
        Assert.Equal(intro[0], Line);
        Assert.False(Laser);
        Game.Play("wait 60");
        Assert.True(Laser);
        Game.Play("wait 300");
        Assert.Equal(intro[1], Line);
        Game.Play("wait 250");
        Assert.False(LineShown || ended);
        // The director ends a second after the lines and hides the laser 2 s later.
        Game.Play("wait 120");
        Assert.True(ended && Laser);
        Game.Play("wait 80");
        Assert.False(Laser);

        // The only test that asks the level's response id, whose progress is static.
        Game.Play("rightstick", "wait 1");
        Assert.Equal(Lines("SniperResponse")[0], Line);
        Game.Play("wait 370");
        Assert.True(Laser);
        Game.Play("wait 540");
        Assert.False(Laser);
        Assert.True(Object.FindObjectOfType<SniperLaser>().canAskForLaser);
    }

    [Fact]
    public void SniperDialogSkipsInterruptsAndKeepsItsHistory()
    {
        Game.NewSave();
        Game.Start();
        var intro = Lines("SniperIntro");
        // Gamepad mode is turned on here so that Gamepad.current exists for the shoulder press
        // below.
        Game.Play("gamepad on", "click StartMenu.StartGame", "wait 200");
        Mouse.current.middleButton.isPressed = true;
        Game.Play("wait 1");
        Mouse.current.middleButton.isPressed = false;
        Assert.Equal(intro[1], Line);

        Game.Play("start", "wait 1");
        Assert.True(Field<RectTransform>(Dialog, "dialogHistoryContainer").gameObject.activeSelf);
        Assert.False(Field<GameObject>(Dialog, "dialogObject").activeSelf);
        Game.Play("start", "wait 60");
        Assert.True(Laser);

        // Disabling the director mid-sequence makes the sniper show one of the SniperInterrupted
        // lines.
        Object.FindObjectOfType<SniperDirector>().gameObject.SetActive(false);
        Game.Play("wait 1");
        Assert.Contains(Line, Lines("SniperInterrupted"));
        // Every intro line, then the interruption line, in the order they were shown.
        var history = intro.Append(Line).ToList();
        Gamepad.current.rightShoulder.isPressed = true;
        Game.Play("wait 120");
        Assert.False(LineShown);
        Assert.False(Laser);
        // With no line showing there is nothing to interrupt.
        Sniper.Instance.InterruptDialog();
        Assert.Equal(history, SaveSystem.LoadDialogHistory());

        Game.Start();
        var entries = Field<RectTransform>(Dialog, "dialogHistoryHolder").GetComponentsInChildren<TextMeshProUGUI>(true);
        Assert.Equal(history, entries.Select(entry => entry.text));

        // Disabled before its laser shows or its lines end, the director leaves neither pending.
        Game.NewSave();
        Game.Start();
        Game.Play("click StartMenu.StartGame", "wait 190");
        var ended = false;
        var director = Object.FindObjectOfType<SniperDirector>();
        Field<UnityEvent>(director, "onDialogEnded").AddListener(() => ended = true);
        director.gameObject.SetActive(false);
        Game.Play("wait 60");
        Assert.False(Laser);
        Game.Play("wait 660");
        Assert.False(ended);
    }

    [Fact]
    public void SniperLaserTakesOneRequestAtATimeAndNoneAfterTheLastLine()
    {
        Game.StartPlaying();
        Game.Start();
        var id = Guid.NewGuid().ToString();
        DialogManager.dialogData[id] = new[] { "a", "b" };
        DialogManager.Instance.sniperResponseID = id;
        // Two requests a frame apart: only the first is taken, so history holds just a.
        Game.Play("rightstick", "wait 1", "rightstick", "wait 920");
        Assert.Equal(new[] { "a" }, SaveSystem.LoadDialogHistory());
        Assert.False(Laser);

        // b is the id's last line, so it comes without a laser, and a later request adds nothing.
        Game.Play("rightstick", "wait 400");
        Assert.Equal("b", Line);
        Assert.False(Laser);
        Game.Play("rightstick", "wait 1");
        Assert.Equal(new[] { "a", "b" }, SaveSystem.LoadDialogHistory());
    }
}
