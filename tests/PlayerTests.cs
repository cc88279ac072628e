using System;
using DorlaBex.ScivoloCharacterControllerDemo;
using InteractableItemSystem;
using PlatformerCharacter;
using PlatformerEnemySystem;
using PlatformerWeaponSystem;
using StarterAssets;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The player's jobs from the start: move, glide, climb, attack, take damage.</summary>
public class PlayerTests
{
    static Transform Player => Game.Player.transform;
    static PlatformerCharacterController Controller => Game.Player.GetComponent<PlatformerCharacterController>();
    static CharacterClimber Climber => Game.Player.GetComponent<CharacterClimber>();
    static Character Character => Game.Player.GetComponent<Character>();
    static bool Canopy => Game.Player.GetComponentInChildren<Parachute>().transform.GetChild(0).gameObject.activeSelf;

    /// <summary>Steps frames until done, at most max; returns the player's highest y on the way.</summary>
    static float Until(Func<bool> done, int max = 300)
    {
        float top = Player.position.y;
        for (int i = 0; i < max && !done(); i++)
        {
            EngineLoop.Step();
            top = Mathf.Max(top, Player.position.y);
        }
        return top;
    }

    /// <summary>The fall speed over the next frame.</summary>
    static float FallSpeed()
    {
        float y = Player.position.y;
        EngineLoop.Step();
        return (y - Player.position.y) / Time.deltaTime;
    }

    static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.05f) =>
        Assert.True((expected - actual).magnitude < tolerance, $"{actual} is not {expected}");

    [Fact]
    public void MoveWalksWhereTheCameraLooksSprintsAndJumpsOnceMoreInTheAir()
    {
        Game.StartPlaying();
        // 54 frames of look -1 turn the camera 90 degrees left, so the stick's forward walks -x.
        Game.Play("look -1 0", "wait 54", "look 0 0", "move 0 1", "wait 30");
        float x = Player.position.x;
        Game.Play("wait 30");
        Assert.Equal(2f, x - Player.position.x, 0.05f);
        Game.Play("sprint 0.5", "wait 30");
        x = Player.position.x;
        Game.Play("wait 30");
        Assert.Equal(3f, x - Player.position.x, 0.05f);
        Assert.Equal(6.73f, Player.position.z, 0.01f);
        Near(Vector3.left, Player.forward);

        Game.Play("sprint 0", "move 0 0", "wait 30", "jump");
        Assert.Equal(1.21f, Until(() => false, 45), 0.05f);
        // The air jump at the top doubles the height; a third press does nothing.
        Game.Play("jump", "wait 20", "jump", "wait 20", "jump");
        Assert.Equal(2.42f, Until(() => false, 60), 0.05f);
    }

    [Fact]
    public void LandingFasterThan20CostsHealth()
    {
        Game.StartPlaying();
        // From 7 the landing speed is 18.7: no damage.
        Player.position = new Vector3(-6, 7, 6);
        Game.Play("wait 90");
        Assert.Equal(100, Character.health);
        // From 16 the fall is capped at 25: (25 - 19) * 5 + 1 = 31.
        Player.position = new Vector3(-6, 16, 6);
        Game.Play("wait 90");
        Assert.Equal(69, Character.health);
    }

    [Fact]
    public void ARollGoesAheadUntilOnRollFinishedOnlyFromTheGroundOffAttackCooldown()
    {
        Game.StartPlaying();
        float z = Player.position.z;
        // rollSpeed 2 until the clip's OnRollFinished 0.5 s later; the stick cannot turn it.
        Game.Play("roll", "wait 1", "move 1 0", "wait 20", "move 0 0", "wait 30");
        Assert.Equal(z + 1.03f, Player.position.z, 0.05f);
        Assert.InRange(Player.position.x, -0.01f, 0.1f);

        // Refused in the air and not kept for the landing, and refused during an attack.
        var start = Player.position;
        Game.Play("jump", "wait 10", "roll", "wait 60", "attack1", "wait 1", "roll", "wait 40");
        Near(start, Player.position, 0.01f);
        Game.Play("roll", "wait 40");
        Assert.Equal(1.03f, (Player.position - start).magnitude, 0.05f);
    }

    [Fact]
    public void AMovingPlatformCarriesThePlayerAndPushAndLaunchActOnce()
    {
        Game.StartPlaying();
        var platform = Object.FindObjectOfType<MovingPlatformAnimated>().transform;
        Player.position = platform.position + Vector3.up;
        Game.Play("wait 20");
        var offset = Player.position - platform.position;
        float z = platform.position.z;
        Game.Play("wait 60");
        Assert.True(Mathf.Abs(platform.position.z - z) > 1);
        Near(offset, Player.position - platform.position);

        // Ground with no parent is plain ground to walk on.
        var ground = new GameObject("Ground").AddComponent<BoxCollider>();
        ground.transform.position = new Vector3(100, -0.5f, 0);
        ground.size = new Vector3(4, 1, 4);
        Player.position = new Vector3(100, 0, 0);
        Game.Play("wait 5", "move 0 1", "wait 30", "move 0 0");
        Assert.True((Player.position - new Vector3(100, 0, 0)).magnitude > 0.5f && Controller.IsGrounded);

        Player.position = new Vector3(-6, 0, 6);
        Controller.pushVelocity = new Vector3(6, 0, 0);
        Game.Play("wait 10");
        Assert.Equal(-5.9f, Player.position.x, 0.01f);
        Controller.launchSpeed = 10;
        Assert.Equal(2f, Until(() => false, 60), 0.1f);
        Assert.True(Controller.IsGrounded);
    }

    [Fact]
    public void GlidingCapsTheFallAndShowsTheParachuteWhileTheTriggerIsHeld()
    {
        Game.StartPlaying();
        Player.position = new Vector3(-6, 10, 6);
        Game.Play("wait 30", "parachute 1", "wait 10");
        Assert.True(Canopy);
        Assert.Equal(2.5f, FallSpeed(), 0.01f);
        Game.Play("parachute 0", "wait 10");
        Assert.False(Canopy);
        Assert.True(FallSpeed() > 5);
    }

    [Fact]
    public void ATriggerHeldFromTheGroundOpensTheParachuteOnlyAfterARelease()
    {
        Game.StartPlaying();
        Game.Play("parachute 1", "wait 2", "jump", "wait 25");
        Assert.False(Canopy);
        Game.Play("parachute 0", "wait 1", "parachute 1", "wait 1");
        Assert.True(Canopy);
    }

    [Fact]
    public void TheOpeningGlideFliesToItsTargetWithControlsOffUntilStop()
    {
        Game.NewSave();
        Game.Start();
        Game.Play("click StartMenu.StartGame", "wait 30", "move 1 0", "wait 30");
        var input = Game.Player.GetComponent<StarterAssetsInputs>();
        Assert.True(input.characterControlsDisabled);
        Assert.True(Canopy);
        Assert.Equal(0, Player.position.x, 0.01f);
        Assert.InRange(Player.position.z, 1, 4);
        // The landing zone stops it: the player lands near the target with control.
        Game.Play("wait 90", "move 1 0", "wait 1");
        Assert.False(input.characterControlsDisabled);
        Assert.Equal(Vector2.right, input.move);
        Assert.Equal(0, input.parachute);
        Assert.True(Controller.IsGrounded);
        Assert.InRange(Player.position.z, 6, 8);
    }

    [Fact]
    public void ClimbTheWallLeapUpToItsLedgeAndJumpOff()
    {
        Game.StartPlaying();
        Game.Play("move 0 -1");
        Until(() => Player.position.z < -2.5f);
        Game.Play("jump");
        Until(() => Climber.mode == CharacterClimber.Mode.Climbing, 60);
        Assert.Equal(PlatformerCharacterController.GravityModes.Climbing, Controller.GravityMode);
        Near(Vector3.forward, Climber.wallNormal);

        Game.Play("wait 10", "move 0 1", "jump");
        Until(() => Climber.mode == CharacterClimber.Mode.GrabbingLedge, 60);
        Game.Play("wait 10");
        // The ledge check, 1.8 up and a radius ahead, is held at the ledge's edge (0, 3.51, -5).
        Near(new Vector3(0, 1.71f, -4.5f), Player.position, 0.01f);
        Game.Play("jump", "wait 1");
        Assert.Equal(CharacterClimber.Mode.Falling, Climber.mode);
        Until(() => Controller.IsGrounded);
        Game.Play("wait 1");
        Assert.Equal(CharacterClimber.Mode.DetectingWall, Climber.mode);
        Assert.Equal(PlatformerCharacterController.GravityModes.Normal, Controller.GravityMode);
    }

    [Fact]
    public void AWallIsGrabbedOnlyAboveGrabHeightSlippingDownAndTheStickDownLeapsOff()
    {
        Game.StartPlaying();
        Player.SetPositionAndRotation(new Vector3(0, 0, -4.4f), Quaternion.Euler(0, 180, 0));
        Game.Play("wait 5");
        Assert.Equal(CharacterClimber.Mode.Falling, Climber.mode);

        Player.position = new Vector3(0, 1.5f, -4.4f);
        Game.Play("wait 1");
        Assert.Equal(CharacterClimber.Mode.Climbing, Climber.mode);
        // The slip speeds up by slippingAmount each second: half a metre in the first.
        Game.Play("wait 60");
        Assert.Equal(1f, Player.position.y, 0.05f);
        Game.Play("move 0 -1", "jump", "wait 2");
        Assert.Equal(CharacterClimber.Mode.Falling, Climber.mode);
        Assert.Equal(PlatformerCharacterController.GravityModes.Normal, Controller.GravityMode);
    }

    [Fact]
    public void Attack1BreaksTheCrateInTheSwordsReachButNeverHurtsThePlayer()
    {
        Game.StartPlaying();
        var crate = Object.FindObjectOfType<DestroyableContainer>();
        Game.Play("move 1 0");
        Until(() => Player.position.x > 1.3f);
        // The damage window opens 0.15 s into the swing.
        Game.Play("move 0 0", "wait 20", "attack1", "wait 6");
        Assert.Equal(10, crate.health);
        Game.Play("wait 6");
        Assert.False(crate.gameObject.activeSelf);
        Assert.Equal(100, Character.health);
    }

    [Fact]
    public void ASecondAttack1InTheLaterHalfCombosAndAttack2WaitsForTheCooldown()
    {
        Game.StartPlaying();
        var combat = Game.Player.GetComponent<CharacterCombat>();
        var animator = Game.Player.GetComponent<Animator>();
        bool Combo() => animator.GetBool(Animator.StringToHash("Combo"));
        // A press in the first half of attack1's 0.6 s, after its first tenth, spends the combo.
        Game.Play("attack1", "wait 10", "attack1", "wait 11", "attack1", "wait 1");
        Assert.False(Combo());
        Assert.Equal(0.25f, combat.attackCooldown, 0.002f);
        // A fresh swing, then a press in its later half: the combo swing takes half the cooldown.
        Game.Play("wait 20", "attack1", "wait 22", "attack1", "wait 1");
        Assert.True(Combo());
        Assert.Equal(0.3f, combat.attackCooldown, 0.002f);
        Game.Play("attack2", "wait 1");
        Assert.Equal(0.283f, combat.attackCooldown, 0.002f);
        Game.Play("wait 20", "attack2", "wait 1");
        Assert.False(Combo());
        Assert.Equal(0.9f, combat.attackCooldown, 0.002f);
    }

    [Fact]
    public void AnAirAttackStopsDealingDamageOnLanding()
    {
        Game.StartPlaying();
        var weapon = Game.Player.GetComponent<WeaponManager>();
        Game.Play("jump", "wait 24", "attack1", "wait 10");
        Assert.True(weapon.dealingDamage);
        // Landed before the swing's own stop, 0.35 s after the press.
        Until(() => Controller.IsGrounded);
        Game.Play("wait 1");
        Assert.False(weapon.dealingDamage);

        // A swing whose damage window closed in the air ends on landing too, so the parachute opens.
        Game.Play("jump", "wait 19", "jump", "wait 5", "attack1", "wait 90", "jump", "wait 19", "jump", "wait 30", "parachute 1", "wait 10");
        Assert.Equal(2.5f, FallSpeed(), 0.05f);
    }

    [Fact]
    public void Attack2BehindAnUnawareEnemyIsACriticalStrike()
    {
        Game.StartPlaying();
        var enemy = Object.FindObjectOfType<CoolGuy>();
        Player.position = new Vector3(0, 0, 19.5f);
        Game.Play("wait 30");
        Assert.NotNull(Game.Player.GetComponent<CharacterCombat>().critStrikeTarget);
        // Once the enemy knows of the player, attack2 is a plain swing.
        enemy.playerDetection.Target = Player;
        Game.Play("attack2", "wait 1");
        Assert.Equal(CharacterState.Alive, Character.state);

        // Behind it, out of its sight, the enemy stays unaware.
        Game.StartPlaying();
        enemy = Object.FindObjectOfType<CoolGuy>();
        Player.position = new Vector3(0, 0, 19.5f);
        // A strike that cuts a hit's rumble short stops the motors.
        Game.Play("gamepad on", "wait 30");
        Character.OnDamageTaken(1, 1);
        Game.Play("attack2", "wait 1");
        Assert.Equal(CharacterState.DisabledNoGravity, Character.state);
        Game.Play("wait 30");
        Assert.True(UnityEngine.InputSystem.Gamepad.current.hapticsPaused);
        Near(Vector3.back, Player.forward);
        // The execution's damage window hits the enemy.
        Game.Play("wait 40");
        Assert.Equal(20, enemy.health);
        // Once control is back a roll works again.
        Game.Play("wait 140");
        var start = Player.position;
        Game.Play("roll", "wait 40");
        Assert.Equal(1.03f, (Player.position - start).magnitude, 0.05f);
    }

    [Fact]
    public void AnEnemysHitShowsOnTheHealthBar()
    {
        Game.StartPlaying();
        Player.position = new Vector3(0, 0, 16);
        Until(() => Character.health < 100);
        Assert.Equal(90, Character.health);
        Assert.Equal(0.9f, Object.FindObjectOfType<PlayerHealthUI>().Value, 0.001f);
        Assert.Equal(CharacterState.Alive, Character.state);
    }

    [Fact]
    public void AHitOverTheReactThresholdStaggersThePlayerAndBreaksTheHeldKey()
    {
        Game.StartPlaying();
        Player.position = new Vector3(-4, 0, 10);
        Game.Play("wait 2", "interact", "wait 1");
        var slot = Game.Player.GetComponent<InteractableItemSlot>();
        var key = slot.CurrentSlotItem;
        Assert.NotNull(key);
        Character.OnDamageTaken(10, 1);
        Assert.Equal(CharacterState.Alive, Character.state);
        Assert.Same(key, slot.CurrentSlotItem);

        Character.OnDamageTaken(10, 1.5f);
        Game.Play("wait 1");
        Assert.Equal(CharacterState.DisabledGravity, Character.state);
        Assert.True(key == null);
        Assert.Equal(0.8f, Object.FindObjectOfType<PlayerHealthUI>().Value, 0.001f);
        Game.Play("wait 65");
        Assert.Equal(CharacterState.Alive, Character.state);
    }

    [Fact]
    public void DeathReloadsTheSceneAfterFiveSecondsAndTestingModeRefillsInstead()
    {
        Game.StartPlaying();
        var character = Character;
        GlobalCombatManager.Instance.testing = true;
        character.OnDamageTaken(100, 0);
        Assert.Equal(100, character.health);
        GlobalCombatManager.Instance.testing = false;
        character.OnDamageTaken(100, 0);
        Assert.Equal(CharacterState.Dead, character.state);
        Assert.Equal(0, Object.FindObjectOfType<PlayerHealthUI>().Value);

        var position = Player.position;
        Game.Play("move 1 0", "wait 290");
        Assert.Equal(position, Player.position);
        Game.Play("wait 20");
        Assert.True(character == null);
        Assert.Equal(100, Character.health);
    }
}
