/*
 * Checks that the save system writes values to a JSON file in the QuickSave folder under
 * Game.SaveFolder and reads them back. Each test calls Game.NewSave and adds a GameManager
 * component before any save or load call. The first test covers gold, objectives and persistent
 * object states. The second covers the remaining keys and the debug listing, then Reset, after
 * which the file holds an empty JSON object.
 */
using System.Collections.Generic;
using System.IO;
using PlatformerSaveSystem;
using UnityEngine;
using Xunit;

public class SaveSystemTests
{
    [Fact]
    public void GoldObjectivesAndObjectStatesRoundTripThroughTheSaveFile()
    {
        Game.NewSave();
        new GameObject("GameManager").AddComponent<GameManager>();

        SaveSystem.SaveGold(42);
        SaveSystem.SaveObjectives(new List<int> { 2, 0 });
        SaveSystem.SavePersistentObjectState("DestroyableContainer (1)", new PersistentObjectState(true));

        // The save calls alone produce the file; nothing else is called before it is checked.
        Assert.True(File.Exists(Path.Combine(Game.SaveFolder, "QuickSave", "SaveLoad.json")));
        Assert.Equal(42, SaveSystem.LoadGold());
        Assert.Equal(new List<int> { 2, 0 }, SaveSystem.LoadObjectives());
        Assert.True(SaveSystem.LoadPersistentObjectState("DestroyableContainer (1)").destroyed);
        // A name that was never saved reads back as not destroyed instead of failing.
        Assert.False(SaveSystem.LoadPersistentObjectState("DestroyableContainer (2)").destroyed);
        Assert.Equal("1 / 2", SaveSystem.CratesDestroyedText());
    }

    [Fact]
    public void EveryKeyRoundTripsCountsInTheDebugStringAndResetEmptiesTheSave()
    {
        Game.NewSave();
        new GameObject("GameManager").AddComponent<GameManager>();

        // A missing key reads as its default.
        Assert.Equal("Assault Knife Clear", SaveSystem.LoadWeapon());
        Assert.Equal(1f, SaveSystem.LoadSettings().sensitivity);

        SaveSystem.SaveCheckpointIndex(3);
        SaveSystem.SaveWeapon("Machete");
        SaveSystem.SaveSettings(new Settings(0.5f, true, false));
        SaveSystem.SaveDialogHistory(new List<string> { "Hello, there." });
        SaveSystem.SaveTimer(12.5f);
        SaveSystem.SaveGold(7);
        SaveSystem.SaveObjectives(new List<int> { 1 });
        SaveSystem.SavePersistentObjectState("CoolGuy", new PersistentObjectState(true));
        SaveSystem.SavePersistentObjectState("CoolGuy (1)", new PersistentObjectState());
        SaveSystem.SavePersistentObjectState("DestroyableContainer", new PersistentObjectState());

        Assert.Equal(3, SaveSystem.LoadCheckpointIndex());
        Assert.Equal("Machete", SaveSystem.LoadWeapon());
        var settings = SaveSystem.LoadSettings();
        Assert.Equal((0.5f, true, false), (settings.sensitivity, settings.invertHor, settings.invertVer));
        Assert.Equal(new List<string> { "Hello, there." }, SaveSystem.LoadDialogHistory());
        Assert.Equal(12.5f, SaveSystem.LoadTimer());
        // These counts match the three saved states: CoolGuy destroyed and CoolGuy (1) not gives 1
        // / 2, and the single DestroyableContainer, not destroyed, gives 0 / 1.
        Assert.Equal("1 / 2", SaveSystem.EnemiesDestroyedText());
        Assert.Equal("0 / 1", SaveSystem.CratesDestroyedText());
        // The listing prints the keys in a fixed order, each line ending in \n. The objective list
        // { 1 } prints as Objective 1 completed, and each persistent object sits indented under
        // its heading.
        Assert.Equal("Checkpoint Index: 3\nCurrent Weapon: Machete\nGold: 7\nTimer: 12.5\n" +
            "Settings:\n   Sensitivity: 0.5\n   Invert Horizontal Camera: True\n   Invert Vertical Camera: False\n" +
            "Objective 1 completed!\nPersistent Objects:\n   CoolGuy destroyed!\n   CoolGuy (1) not destroyed!\n" +
            "   DestroyableContainer not destroyed!\n", SaveSystem.ToDebugString());

        SaveSystem.Reset();
        // Once the file is reduced to an empty object, every load falls back to its default: gold
        // 0 and an empty objective list.
        Assert.Equal("{}", File.ReadAllText(Path.Combine(Game.SaveFolder, "QuickSave", "SaveLoad.json")));
        Assert.Equal(0, SaveSystem.LoadGold());
        Assert.Empty(SaveSystem.LoadObjectives());
    }
}
