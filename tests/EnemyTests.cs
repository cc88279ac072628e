using PlatformerCharacter;
using PlatformerEnemySystem;
using PlatformerSaveSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EnemyTests
{
    static CoolGuy Enemy => Object.FindObjectOfType<CoolGuy>();

    static BoxCollider Wall(float z)
    {
        var wall = new GameObject("Wall").AddComponent<BoxCollider>();
        wall.transform.position = new Vector3(0, 1.5f, z);
        wall.size = new Vector3(6, 3, 0.2f);
        return wall;
    }

    [Fact]
    public void TheEnemySeesAttacksAndKicksThePlayerAndDiesSavedToItsHits()
    {
        Game.StartPlaying();
        var enemy = Enemy;
        var player = Game.Player;
        Game.Play("move 0 1", "wait 50");
        Assert.Equal(player.transform, enemy.playerDetection.Target);

        // Walking on into it: it hits, and a kick pushes the player back.
        float furthest = 0, pushedBack = 0;
        for (int i = 0; i < 240; i++)
        {
            Game.Play("wait 1");
            furthest = Mathf.Max(furthest, player.transform.position.z);
            pushedBack = Mathf.Max(pushedBack, furthest - player.transform.position.z);
        }
        Assert.True(player.GetComponent<Character>().health < 100);
        Assert.True(pushedBack > 1, $"pushed back {pushedBack}");

        Game.Play("move 0 0", "wait 100", "attack1", "wait 40", "attack1", "wait 40");
        // The last hit lands as it swings: dead, its blow never lands.
        for (float cooldown = float.MaxValue; enemy.attackCooldown <= cooldown && Time.time < 20; Game.Play("wait 1"))
            cooldown = enemy.attackCooldown;
        int health = player.GetComponent<Character>().health;
        Game.Play("attack1", "wait 60");
        Assert.Equal(health, player.GetComponent<Character>().health);
        Assert.Equal(EnemyState.Dead, enemy.state);
        Assert.False(enemy.agent.enabled);
        Assert.Equal(0, enemy.GetComponentInChildren<Slider>().value);
        Assert.Equal("1 / 1", SaveSystem.EnemiesDestroyedText());

        Game.Start();
        Assert.Null(Enemy);
    }

    [Fact]
    public void AWallHidesThePlayerWhoseHitThenMakesItTheTargetAfterAReaction()
    {
        Game.StartPlaying();
        var enemy = Enemy;
        var player = Game.Player;
        Wall(17);
        // Heard unseen, the alarm on the way would send it to look.
        Object.FindObjectOfType<Alarm>().Online = false;
        // Stopped by the wall within the detection trigger, and within reach of the enemy.
        Game.Play("move 0 1", "wait 180", "move 0 0");
        Assert.Null(enemy.playerDetection.Target);

        Game.Play("attack1", "wait 20");
        Assert.Equal(20, enemy.health);
        Assert.Equal(2 / 3f, enemy.GetComponentInChildren<Slider>().value, 3);
        Assert.Equal(EnemyState.Disabled, enemy.state);
        Assert.Equal(player.transform, enemy.playerDetection.Target);
        Game.Play("wait 30");
        Assert.Equal(EnemyState.Disabled, enemy.state);
        Game.Play("wait 30");
        Assert.Equal(EnemyState.Attacking, enemy.state);
        Assert.False(enemy.agent.isStopped);
        // In reach and facing the player, but without sight it never attacks.
        Assert.Equal(float.MinValue, enemy.attackCooldown);

        // Testing mode refills health instead of letting the enemy die.
        GlobalCombatManager.Instance.testing = true;
        Game.Play("attack1", "wait 40", "attack1", "wait 40");
        Assert.Equal(30, enemy.health);
        Assert.Equal(1, enemy.GetComponentInChildren<Slider>().value);
        Assert.NotEqual(EnemyState.Dead, enemy.state);
    }

    [Fact]
    public void FootstepsFillTheAwarenessMeterAndALoudNoiseFromASeenPlayerMakesItTheTarget()
    {
        Game.StartPlaying();
        var detection = Enemy.playerDetection;
        var player = Game.Player;
        var meter = detection.GetComponentInChildren<MeshRenderer>();
        // 9 m away: within hearing, outside the detection trigger.
        player.transform.position = new Vector3(0, 0, 9);
        Game.Play("move 1 0", "wait 20", "move 0 0", "wait 10");
        Assert.True(meter.materials[0].color.a > 0);
        Assert.True(meter.gameObject.activeSelf);
        Assert.Null(detection.Target);
        Assert.Equal(Vector3.zero, detection.TargetsLastSeenPosition);

        var noise = StealthEventSystem.Instance.OnAudibleEvent;
        var collider = player.GetComponent<Collider>();
        var position = player.transform.position;
        // Unseen, a noise carries half as far: loudness 1 reaches 8 m.
        var wall = Wall(12);
        noise.Invoke(collider, position, 1);
        Assert.Equal(Vector3.zero, detection.TargetsLastSeenPosition);
        Object.Destroy(wall.gameObject);
        Game.Play("wait 1");
        // Seen, loudness 0.5 reaches 8 m, short of the player.
        noise.Invoke(collider, position, 0.5f);
        Assert.Null(detection.Target);
        Assert.Equal(Vector3.zero, detection.TargetsLastSeenPosition);
        // Heard and seen beyond hearingToAttackingMaxDistance: only the last-seen position moves.
        player.transform.position = position - Vector3.forward * 1.5f;
        noise.Invoke(collider, player.transform.position, 2);
        Assert.Null(detection.Target);
        Assert.Equal(player.transform.position, detection.TargetsLastSeenPosition);
        player.transform.position = position;
        noise.Invoke(collider, position, 1);
        Assert.Equal(player.transform, detection.Target);
        Assert.Equal(player.transform.position, detection.TargetsLastSeenPosition);
        Game.Play("wait 2");
        Assert.False(meter.gameObject.activeSelf);
        // Once destroyed, the enemy hears nothing.
        Object.Destroy(Enemy.gameObject);
        Game.Play("wait 1");
        var lastSeen = detection.TargetsLastSeenPosition;
        player.transform.position += Vector3.right;
        noise.Invoke(collider, player.transform.position, 2);
        Assert.Equal(lastSeen, detection.TargetsLastSeenPosition);
    }

    /// <summary>Steps frames until done, at most max.</summary>
    static void Until(System.Func<bool> done, int max = 600)
    {
        for (int i = 0; i < max && !done(); i++)
            Game.Play("wait 1");
    }

    static void NearHome(Vector3 expected, Vector3 actual) =>
        Assert.True(Vector3.Scale(expected - actual, Vector3.right + Vector3.forward).magnitude < 0.1f, $"{actual} is not at {expected}");

    [Fact]
    public void ATargetOutOfSightIsForgottenLookedForWhereLastSeenAndTheEnemyWalksHome()
    {
        Game.StartPlaying();
        var enemy = Enemy;
        var detection = enemy.playerDetection;
        Game.Play("move 0 1");
        Until(() => Game.Player.GetComponent<Character>().health < 100);

        // Sprinting off beyond its 12 m sight.
        float seen = 0;
        void Run(string move, int frames)
        {
            Game.Play(move);
            for (int i = 0; i < frames; i++)
            {
                Game.Play("wait 1");
                if (detection.Target != null && enemy.inspectTimer == enemy.stats.inspectDuration)
                    seen = Time.time;
            }
        }
        Game.Play("sprint 1");
        Run("move 0 -1", 90);
        Run("move -1 0", 120);
        Run("move 0 -1", 90);
        Run("move 0 0", 0);
        Assert.NotNull(detection.Target);
        Until(() => detection.Target == null);
        Assert.Equal(5f, Time.time - seen, 0.05f);
        Assert.Equal(EnemyState.Inspecting, enemy.state);

        // It looks where it last saw the player, then walks home.
        var spot = detection.TargetsLastSeenPosition;
        Until(() => enemy.state != EnemyState.Inspecting);
        NearHome(spot, enemy.transform.position);
        Assert.Equal(EnemyState.Patrolling, enemy.state);
        Game.Play("wait 600");
        NearHome(new Vector3(0, 0, 18), enemy.transform.position);
        Assert.Null(detection.Target);
    }

    [Fact]
    public void ANoiseFromAPlayerItCannotSeeSendsTheEnemyToLookThenHome()
    {
        Game.StartPlaying();
        var enemy = Enemy;
        // Into the alarm zone behind the cover: the alarm's noise, heard unseen at 7.6 m.
        Game.Play("move 0 1", "wait 35", "move 1 0", "wait 45", "move 0 1");
        Until(() => enemy.state == EnemyState.Inspecting, 60);
        Assert.Null(enemy.playerDetection.Target);
        Assert.Contains(Object.FindObjectOfType<AudioSourcePool>().GetComponentsInChildren<AudioSource>(), s => s.isPlaying && s.clip.name == "Notice");

        // Sprinting off unseen while it comes to look.
        Game.Play("move 0 0", "sprint 1", "move 1 -1", "wait 90", "move 0 -1", "wait 30", "move 0 0");
        Game.Play("wait 180");
        NearHome(new Vector3(3, 0, 11), enemy.transform.position);
        Assert.Equal(EnemyState.Inspecting, enemy.state);
        Game.Play("wait 300");
        Assert.Equal(EnemyState.Patrolling, enemy.state);
        Game.Play("wait 300");
        NearHome(new Vector3(0, 0, 18), enemy.transform.position);
        Assert.Null(enemy.playerDetection.Target);
    }

    /// <summary>
    /// The triggers TaskAttack sets over the frames, read and cleared as the host's clips would, with
    /// the cooldown each starts.
    /// </summary>
    static string Attacks(CoolGuy enemy, int frames)
    {
        var attacks = "";
        for (int i = 0; i < frames; i++)
        {
            Game.Play("wait 1");
            foreach (var (trigger, letter) in new[] { ("Attack", "R"), ("SecondaryAttack", "S"), ("Kick", "K") })
            {
                int id = Animator.StringToHash(trigger);
                if (!enemy.animator.GetBool(id))
                    continue;
                enemy.animator.ResetTrigger(id);
                attacks += letter;
                if (letter == "K")
                    Assert.Equal(1.5f, enemy.attackCooldown);
                else
                    Assert.InRange(enemy.attackCooldown, 0.75f, 1.25f);
            }
        }
        return attacks;
    }

    [Fact]
    public void EverySecondaryAttackFollowsTwoRegularOnesAndAPlayerTooCloseIsKicked()
    {
        Game.StartPlaying();
        var enemy = Enemy;
        // The test reads the animator's triggers in place of the host's clips.
        Object.Destroy(enemy.GetComponent<AnimationClips>());
        Game.Play("move 0 1", "wait 100", "move 0 0");

        // Standing at attack distance: secondaryAttackFrequency 2, the count starting anywhere in 0..2.
        var attacks = Attacks(enemy, 600);
        Assert.Matches("^R{0,2}(SRR)+(S|SR)?$", attacks);
        Assert.True(attacks.Length >= 8, attacks);

        Game.Play("move 0 1");
        Assert.Contains("K", Attacks(enemy, 90));
    }
}
