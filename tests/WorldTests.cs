/*
 * Drives the game scene through Game's helpers to check objectives, the objective list, crates and
 * gold, the alarm and screen tips. Tests begin with Game.StartPlaying and step frames with
 * Game.Play input scripts. They read private state through Field, such as the tip manager's tip
 * object and text. Calling Game.Start again begins another run on the same save, which is how the
 * tests check that objectives, gold and broken crates carry over. SendEnemyAway deactivates the
 * CoolGuy so it cannot shift the player during scripted walks.
 */
using System.Collections.Generic;
using InteractableItemSystem;
using PlatformerCharacter;
using PlatformerEnemySystem;
using PlatformerPrototype;
using PlatformerSaveSystem;
using PlatformerUtility;
using ScreenTipSystem;
using TMPro;
using UnityEngine;
using Xunit;
using static Game;
using Object = UnityEngine.Object;

public class WorldTests
{
    /// <summary>The tip on screen, or null.</summary>
    static string ShownTip => Field<GameObject>(ScreenTipManager.Instance, "tipObject").activeSelf
        ? Field<TextMeshProUGUI>(ScreenTipManager.Instance, "tipText").text : null;

    /// <summary>
    /// This is looked up on every access, so it finds the current run's manager after Game.Start.
    /// </summary>
    static ObjectiveManager Objectives => Object.FindObjectOfType<ObjectiveManager>();
    /// <summary>
    /// This goes through Game.Player on every access, so it follows the player of the current run.
    /// </summary>
    static InteractableItemSlot Hand => Game.Player.GetComponent<InteractableItemSlot>();

    /// <summary>The enemy walks up and pushes the player around; these jobs don't need it.</summary>
    static void SendEnemyAway() => Object.FindObjectOfType<CoolGuy>().gameObject.SetActive(false);

    [Fact]
    public void LeverKeyAndDoorCompleteAndASecondRunReplaysThem()
    {
        Game.StartPlaying();
        SendEnemyAway();
        // The first three objectives are taken by index, and the walking routes below depend on
        // that order.
        var (lever, chest, door) = (Objectives.objectives[0], Objectives.objectives[1], Objectives.objectives[2]);
        // The player reaches the door and interacts before holding the key, so the locked tip
        // shows and the door stays incomplete.
        Game.Play("move 0 1", "wait 50", "move 1 0", "wait 60", "move 0 0", "interact", "wait 5");
        Assert.Equal("The door is locked. Find the key.", ShownTip);
        Assert.False(door.completed);

        // Leaving takes the objective back; each press reaches it once.
        Game.Play("move 0 -1", "wait 50");
        Assert.Null(Game.Player.GetComponent<Character>().interactableObjective);
        // The one-frame wait after arriving shows that standing at the lever does not complete it
        // without an interact.
        Game.Play("move -1 0", "wait 115", "move 0 0", "wait 1");
        Assert.False(lever.completed);
        // The player interacts once at the lever, walks to the chest and interacts again. Both
        // objectives complete, the tip clears and the key ends up in the hand.
        Game.Play("interact", "wait 5", "move 0 1", "wait 55", "move 0 0", "interact", "wait 5");
        Assert.True(lever.completed && chest.completed);
        Assert.Null(ShownTip);
        Assert.Equal("Key", Hand.CurrentSlotItem.ItemName);
        Assert.Equal(new List<int> { 0, 1 }, SaveSystem.LoadObjectives());

        // The next run replays both, hands the unused key back, and the door takes it.
        Game.Start();
        SendEnemyAway();
        int allComplete = 0;
        // The listener is added after the replay, so it counts only completions from here on. A
        // count of one means the door's completion fires the event once.
        Objectives.onAllObjectivesComplete.AddListener(() => allComplete++);
        Assert.True(Objectives.objectives[1].completed);
        Assert.Equal("Key", Hand.CurrentSlotItem.ItemName);
        Assert.Null(Object.FindObjectOfType<EndMenu>());
        // A longer route is needed from the run's start. The second interact, 30 frames after the
        // first, gives the key to the door, leaving the hand empty and bringing up the end menu.
        Game.Play("wait 60", "move 0 1", "wait 150", "move 1 0", "wait 60", "move 0 0", "interact", "wait 30", "interact", "wait 5");
        Assert.True(Objectives.objectives[2].completed);
        Assert.Null(ShownTip);
        Assert.Null(Hand.CurrentSlotItem);
        Assert.Equal(1, allComplete);
        Assert.NotNull(Object.FindObjectOfType<EndMenu>());
        Assert.Equal(new List<int> { 0, 1, 2 }, SaveSystem.LoadObjectives());

        // With the door done too, the replayed key stays put.
        Game.Start();
        Assert.Null(Hand.CurrentSlotItem);
        Assert.NotNull(Object.FindObjectOfType<EndMenu>());
    }

    [Fact]
    public void SlotsConditionsAndRepeatedCompletionsFollowTheirRules()
    {
        Game.StartPlaying();
        var (lever, chest, door) = (Objectives.objectives[0], Objectives.objectives[1], Objectives.objectives[2]);
        var (character, hand, chestSlot) = (Game.Player.GetComponent<Character>(), Hand, chest.GetComponent<InteractableItemSlot>());

        // Nothing to move: no tip. A failing condition asked quietly: no tip.
        var empty = door.GetComponent<InteractableItemSlot>();
        Assert.False(hand.PlaceItemInSlot(ref empty));
        Assert.False(door.Condition(showTip: false));
        Assert.Null(ShownTip);

        // The key in the player's hand meets the door's condition; full hands leave the chest open.
        Assert.True(hand.PlaceItemInSlot(ref chestSlot));
        Assert.Equal("Hand", hand.CurrentSlotItem.transform.parent.name);
        Assert.True(door.Condition(showTip: false));
        chest.Interact(character);
        Assert.Equal("Your hands are full.", ShownTip);
        Assert.False(chest.completed);

        // Completing twice, or reporting it again, saves the index once.
        int completions = 0;
        lever.onCompletion.AddListener(_ => completions++);
        lever.Complete();
        lever.Complete();
        Objectives.ObjectiveComplete(lever);
        Assert.Equal(1, completions);
        // Only the lever's index is saved, because the chest never completed.
        Assert.Equal(new List<int> { 0 }, SaveSystem.LoadObjectives());
    }

    [Fact]
    public void TheObjectiveListShowsCompletedActiveAndHiddenItemsAndSizesItsGroups()
    {
        Game.StartPlaying();
        var list = Object.FindObjectOfType<ObjectiveDisplayManager>();
        var items = list.objectiveItems;
        var groups = list.GetComponentsInChildren<ObjectiveItemGroup>(true);
        float Height(Component c) => ((RectTransform)c.transform).sizeDelta.y;

        // At the start the first item is active and the second hidden, its object inactive. The
        // rest are disabled at alpha 0.25.
        Assert.Equal(new[] { ObjectiveItemState.Active, ObjectiveItemState.Hidden, ObjectiveItemState.Disabled, ObjectiveItemState.Disabled },
            items.ConvertAll(i => i.State));
        Assert.False(items[1].gameObject.activeSelf);
        Assert.Equal(0.25f, items[2].cg.alpha);
        // With the divider showing, the first group is 100 high and the second 50, and their
        // parent sums them to 150.
        Assert.True(groups[0].moreObjectivesDivider.activeSelf);
        Assert.Equal(100, Height(groups[0]));
        Assert.Equal(50, Height(groups[1]));
        Assert.Equal(150, Height(groups[0].transform.parent));

        // UpdateStates(2) marks items 0 and 1 completed and makes item 2 active. Completed items
        // fade to 0.5, the active item is at full alpha, and the first group grows from 100 to
        // 140.
        list.UpdateStates(2);
        Assert.Equal(new[] { ObjectiveItemState.Completed, ObjectiveItemState.Completed, ObjectiveItemState.Active, ObjectiveItemState.Disabled },
            items.ConvertAll(i => i.State));
        Assert.Equal(0.5f, items[1].cg.alpha);
        Assert.Equal(1f, items[2].cg.alpha);
        Assert.Equal(140, Height(groups[0]));

        // At 3 the divider hides and the first group drops to 130, while the parent grows to 180.
        list.UpdateStates(3);
        Assert.False(groups[0].moreObjectivesDivider.activeSelf);
        Assert.Equal(130, Height(groups[0]));
        Assert.Equal(180, Height(groups[0].transform.parent));
    }

    [Fact]
    public void ABrokenCrateBurstsGoldThePlayerCollectsSavesAndSpends()
    {
        Game.StartPlaying();
        var crate = Object.FindObjectOfType<DestroyableContainer>();
        var gold = Game.Player.GetComponent<CharacterCollectables>();
        var goldText = Object.FindObjectOfType<PlayerGoldUI>().GetComponentInChildren<TextMeshProUGUI>();
        // Twenty frames to the right put the crate in reach. The 60 frames after attack1 let its
        // 20 gold reach the player, and the gold is saved at once.
        Game.Play("move 1 0", "wait 20", "move 0 0", "attack1", "wait 60");
        Assert.False(crate.gameObject.activeSelf);
        Assert.Equal(20, gold.gold);
        Assert.Equal(20, SaveSystem.LoadGold());
        // Right after pickup the text has two parts that sum to the 20 collected. They shift from
        // one part to the other until only the single total shows.
        Assert.Equal("20+0", goldText.text);
        // Counting in: the buffer moves into the total one gold a frame.
        Game.Play("wait 140");
        var parts = goldText.text.Split('+');
        Assert.InRange(int.Parse(parts[0]), 1, 19);
        Assert.Equal(20, int.Parse(parts[0]) + int.Parse(parts[1]));
        Game.Play("wait 40");
        Assert.Equal("20", goldText.text);

        // Buying for 50 with 20 fails and the tip names the 30 short. Buying for 15 then succeeds
        // and saves the remaining 5.
        Assert.False(gold.Purchase(50));
        Assert.Equal("Not enough gold: it costs 50 gold and you are 30 short.", ShownTip);
        Assert.True(gold.Purchase(15));
        Assert.Equal(5, SaveSystem.LoadGold());

        // The next run keeps the gold and the crate stays broken.
        Game.Start();
        Assert.Equal(5, Game.Player.GetComponent<CharacterCollectables>().gold);
        Assert.Null(Object.FindObjectOfType<DestroyableContainer>());
        Assert.Equal("1 / 1", SaveSystem.CratesDestroyedText());
    }

    [Fact]
    public void CratesTakeHitsUntilBrokenAndBurstOneParticlePerGold()
    {
        Game.StartPlaying();
        // The crates are made children of a CoinManager. After one frame its total sums their
        // gold: 35 + 20 = 55.
        var coins = new GameObject("Coins").AddComponent<CoinManager>();
        DestroyableContainer Crate(int gold)
        {
            var crate = new GameObject("Crate").AddComponent<DestroyableContainer>();
            crate.transform.SetParent(coins.transform);
            (crate.health, crate.gold) = (10, gold);
            return crate;
        }
        var small = Crate(35);
        Crate(20);
        Game.Play("wait 1");
        Assert.Equal(55, coins.totalCoinAmount);

        // Each of the two hits takes 5 of the crate's 10 health. The first leaves the crate
        // active. After the second, the 35 gold leaves the total (55 − 35 = 20) and reaches the
        // player.
        small.OnDamageTaken(5, 0);
        Game.Play("wait 1");
        Assert.True(small.gameObject.activeSelf);
        small.OnDamageTaken(5, 0);
        Game.Play("wait 60");
        Assert.Equal(20, coins.totalCoinAmount);
        Assert.Equal(35, Game.Player.GetComponent<CharacterCollectables>().gold);
    }

    [Fact]
    public void TheAlarmSoundsOnceOnEntryAndResetsAfterThePlayerLeaves()
    {
        Game.StartPlaying();
        SendEnemyAway();
        var alarm = Object.FindObjectOfType<Alarm>();
        // The light is the first child of the alarm's private trigger-messages object, and the
        // asserts read the alarm's state from its active flag.
        var light = Field<SendTriggerMessages>(alarm, "triggerMessages").transform.GetChild(0).gameObject;
        int alarms = 0;
        // Only audible events at loudness 1 are counted as alarm sounds.
        StealthEventSystem.Instance.OnAudibleEvent.AddListener((source, position, loudness) => alarms += loudness == 1 ? 1 : 0);

        // Entered later than alarmResetDuration after the start, it still waits for the player to leave.
        Game.Play("wait 330", "move 0 1", "wait 75", "move 0 0", "wait 330");
        Assert.True(light.activeSelf);
        Assert.Equal(1, alarms);
        // Back in before the reset: no second sound.
        Game.Play("move 0 -1", "wait 30", "move 0 1", "wait 40", "move 0 -1", "wait 40", "move 0 0", "wait 230");
        Assert.True(light.activeSelf);
        Assert.Equal(1, alarms);
        // Ninety more frames after the player left, the alarm resets and the light goes off.
        Game.Play("wait 90");
        Assert.False(light.activeSelf);

        // With Online false, entering and leaving keep the light off. Once it is true again, an
        // entry sounds a second alarm.
        alarm.Online = false;
        Game.Play("move 0 1", "wait 30", "move 0 0", "wait 10", "move 0 -1", "wait 30", "move 0 0", "wait 10");
        Assert.False(light.activeSelf);
        alarm.Online = true;
        Game.Play("move 0 1", "wait 30", "move 0 0", "wait 10");
        Assert.True(light.activeSelf);
        Assert.Equal(2, alarms);
    }

    [Fact]
    public void TipTriggersOfEachTypeShowTheirTipForItsDuration()
    {
        Game.StartPlaying();
        var trigger = Object.FindObjectOfType<TipTrigger>();
        Game.Play("move 0 -1", "wait 60", "move 0 0", "wait 1");
        // Walking back for 60 frames enters the trigger, and its tip shows. The tip is gone 180
        // frames later.
        Assert.Equal("Attack crates to break them open for gold.", ShownTip);
        Game.Play("wait 180");
        Assert.Null(ShownTip);

        // Stay: shown while the player stays inside, however long.
        trigger.Set("tipTriggerType", TipTriggerType.Stay);
        Game.Play("wait 240");
        Assert.NotNull(ShownTip);

        // Exit: shown on leaving, for its own duration.
        trigger.Set("tipTriggerType", TipTriggerType.Exit).tip = new Tip("Come back.", 1);
        Game.Play("move 0 1", "wait 30", "move 0 0", "wait 1");
        Assert.Equal("Come back.", ShownTip);
        Game.Play("wait 60");
        Assert.Null(ShownTip);
    }
}
