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

        Assert.True(File.Exists(Path.Combine(Game.SaveFolder, "QuickSave", "SaveLoad.json")));
        Assert.Equal(42, SaveSystem.LoadGold());
        Assert.Equal(new List<int> { 2, 0 }, SaveSystem.LoadObjectives());
        Assert.True(SaveSystem.LoadPersistentObjectState("DestroyableContainer (1)").destroyed);
        Assert.False(SaveSystem.LoadPersistentObjectState("DestroyableContainer (2)").destroyed);
        Assert.Equal("1 / 2", SaveSystem.CratesDestroyedText());
    }
}
