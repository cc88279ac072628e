/*
 * Checks self-contained pieces apart from the game flow. These are the behaviour-tree Selector and
 * Sequence with data looked up through parents, the particle pool, the smoothed follow target and
 * the orbiting camera, and the animated platform's per-frame delta. The rest are animation and
 * activation helpers, gizmo line drawing, capsule overlap and vector length helpers, the area
 * selector's tile clamp, and CSV deserialisation. Tests that need the level start it through Game.
 * The others call EngineLoop.Reset and build bare GameObjects, so only the objects under test
 * exist.
 */
using System.Collections.Generic;
using System.Linq;
using BehaviorTree;
using DorlaBex.ScivoloCharacterController.Internal;
using DorlaBex.ScivoloCharacterControllerDemo;
using PlatformerCharacter;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class PiecesTests
{
    /// <summary>
    /// A node with a fixed result that counts its Evaluate calls, so a test can see which children
    /// a composite ran.
    /// </summary>
    class Leaf : Node
    {
        readonly NodeState result;
        public int runs;
        public Leaf(NodeState result) { this.result = result; }
        public override NodeState Evaluate() { runs++; return result; }
    }

    [Fact]
    public void SelectorAndSequenceDecideAndDataIsFoundAndClearedThroughParents()
    {
        var running = new Leaf(NodeState.RUNNING);
        var afterRunning = new Leaf(NodeState.SUCCESS);
        Assert.Equal(NodeState.RUNNING, new Sequence(new List<Node> { running, afterRunning }).Evaluate());
        // afterRunning ran once, so this Sequence went on past its RUNNING child and still
        // returned RUNNING.
        Assert.Equal(1, afterRunning.runs);
        var failing = new Leaf(NodeState.FAILURE);
        var skipped = new Leaf(NodeState.SUCCESS);
        Assert.Equal(NodeState.FAILURE, new Sequence(new List<Node> { afterRunning, failing, skipped }).Evaluate());
        Assert.Equal(NodeState.RUNNING, new Selector(new List<Node> { failing, running, skipped }).Evaluate());
        // skipped never ran: Sequence stops at FAILURE and Selector stops at RUNNING.
        Assert.Equal(0, skipped.runs);
        // Empty composites: a Sequence succeeds and a Selector fails.
        Assert.Equal(NodeState.SUCCESS, new Sequence().Evaluate());
        Assert.Equal(NodeState.FAILURE, new Selector().Evaluate());

        var leaf = new Leaf(NodeState.SUCCESS);
        var middle = new Sequence(new List<Node> { leaf });
        var root = new Selector(new List<Node> { middle });
        // Building the composites is what links each child to its parent, so lookups from leaf
        // reach middle and then root, with the nearest value winning.
        root.SetData("target", "far");
        middle.SetData("target", "near");
        Assert.Equal("near", leaf.GetData("target"));
        // ClearData removes only the nearest value, exposing root's far, and returns false once no
        // ancestor holds the key.
        Assert.True(leaf.ClearData("target"));
        Assert.Equal("far", leaf.GetData("target"));
        Assert.True(leaf.ClearData("target"));
        Assert.Null(leaf.GetData("target"));
        Assert.False(leaf.ClearData("target"));
    }

    [Fact]
    public void ParticlePoolGrowsToTheLargestRequestAndPlaysScaledColouredBursts()
    {
        Game.StartPlaying();
        var pool = ParticleSystemPool.Instance;
        pool.PlayEffects(new List<Vector3> { new Vector3(1, 2, 3) }, new List<Quaternion> { Quaternion.identity },
            new List<float> { 1 }, new List<Color> { Color.red });
        pool.PlayEffects(new List<Vector3> { new Vector3(4, 5, 6), new Vector3(7, 8, 9) },
            new List<Quaternion> { Quaternion.Euler(0, 90, 0), Quaternion.identity },
            new List<float> { 0.5f, 2 }, new List<Color> { Color.green, Color.blue });

        var systems = pool.GetComponentsInChildren<ParticleSystem>();
        // Two systems after requests of one and then two: the pool grows to the largest single
        // request, not to their total of three.
        Assert.Equal(2, systems.Length);
        Assert.Equal(new Vector3(4, 5, 6), systems[0].transform.position);
        Assert.Equal(90, systems[0].transform.eulerAngles.y, 2);
        Assert.Equal(new Vector3(7, 8, 9), systems[1].transform.position);
        Assert.Equal(Color.green, systems[0].main.startColor);
        Assert.Equal(Color.blue, systems[1].main.startColor);
        // The first system was played twice and keeps both bursts: 20 at scale 1 plus 10 at scale
        // 0.5 make 30, while scale 2 gives 40.
        Assert.Equal(new[] { 20 + 10, 40 }, systems.Select(s => s.particleCount));
    }

    [Fact]
    public void CameraTargetFollowsHeightOnTheGroundAndInTheAirOnlyPastTheLimit()
    {
        Game.StartPlaying();
        Game.Play("wait 60");
        var target = Object.FindObjectOfType<FollowPlayerSmoothed>().transform;
        var player = Game.Player.transform;
        Assert.Equal(player.position.y, target.position.y, 2);

        // Held in the air, as during a critical strike.
        Game.Player.GetComponent<Character>().Disable(CharacterState.DisabledNoGravity, duration: 10);
        player.position += Vector3.up * 5;
        // Places the target gap below the player, lets it settle, and returns the gap it ends
        // with.
        float SettledGap(float gap)
        {
            target.position = player.position - Vector3.up * gap;
            Game.Play("wait 60");
            return player.position.y - target.position.y;
        }
        Assert.Equal(1.5f, SettledGap(1.5f), 3);
        // A gap of 1.5 is kept, but a gap of 3 is pulled in to the limit of 2.
        Assert.Equal(2, SettledGap(3), 2);
        // Below the target by 3 with a limit of 2, it moves down by 1, not 5.
        Assert.Equal(-2, SettledGap(-3), 2);
    }

    [Fact]
    public void OrbitingCameraTurnsWithTheMouseAndKeepsItsPitchIn0To75()
    {
        Game.StartPlaying();
        var camera = Camera.main.transform;
        var pivot = Object.FindObjectOfType<FollowPlayerSmoothed>().transform;

        // Half a second of mouse at 100 degrees a second per unit: yaw 50, pitch 20 + 100 held at 75.
        Game.Play("look 1 -2", "wait 30");
        Assert.Equal(75, camera.eulerAngles.x, 1);
        Assert.Equal(50, camera.eulerAngles.y, 1);
        // The camera sits 6 behind the pivot along its own rotation, 1.5 above it.
        Assert.Equal(pivot.position + Vector3.up * 1.5f + camera.rotation * new Vector3(0, 0, -6), camera.position);

        // Pitch 75 less 3 × 100 × 0.5 = 150 would reach −75, and is held at 0.
        Game.Play("look 0 3", "wait 30");
        Assert.Equal(0, camera.eulerAngles.x, 1);
        Assert.Equal(pivot.position.y + 1.5f, camera.position.y, 3);
    }

    [Fact]
    public void MovingPlatformReportsTheLastFramesMoveAndTurn()
    {
        Game.StartPlaying();
        var platform = Object.FindObjectOfType<MovingPlatformAnimated>();
        var from = Quaternion.Euler(90, 0, 0);
        var to = Quaternion.Euler(90, 45, 0);
        platform.transform.rotation = from;
        // Stepping between the two rotations makes the delta read below cover only the second
        // change.
        EngineLoop.Step();
        var before = platform.transform.position;
        platform.transform.rotation = to;
        EngineLoop.Step();

        platform.GetDeltaPositionAndRotation(out var move, out var turn);
        Assert.Equal(platform.transform.position - before, move);
        Assert.NotEqual(Vector3.zero, move);
        // turn applied on top of from gives to, so turn is the frame's change in rotation, not the
        // absolute rotation.
        Assert.True(Quaternion.Angle(to, turn * from) < 0.01f);
    }

    [Fact]
    public void AnimationAndActivationHelpersActOnEveryClipAndOnEnableDisable()
    {
        EngineLoop.Reset();
        // The GameManager is created first; its debug flag, set below, decides whether
        // OnlyActiveInDebug lets its object stay active.
        var gameManager = new GameObject("GameManager").AddComponent<GameManager>();

        var animated = new GameObject("Animated");
        var animation = animated.AddComponent<Animation>();
        animation.AddClip(new AnimationClip(), "Idle");
        animation.AddClip(new AnimationClip(), "Wave");
        var helper = animated.AddComponent<AnimationHelper>();
        // Pause and resume set every clip state's speed, to 0 and then to 1.
        helper.PauseAnimations();
        Assert.All(animation.Cast<AnimationState>(), s => Assert.Equal(0, s.speed));
        helper.ResumeAnimations();
        Assert.All(animation.Cast<AnimationState>(), s => Assert.Equal(1, s.speed));

        var log = new List<string>();
        var onEnable = new UnityEvent();
        onEnable.AddListener(() => log.Add("enable"));
        var onDisable = new UnityEvent();
        onDisable.AddListener(() => log.Add("disable"));
        animated.AddComponent<SendActivationMessages>().Set("onEnable", onEnable).Set("onDisable", onDisable);
        // Deactivating and then reactivating fires onDisable, then onEnable, in that order.
        animated.SetActive(false);
        animated.SetActive(true);
        Assert.Equal(new[] { "disable", "enable" }, log);

        var debugOnly = new GameObject("DebugOnly");
        debugOnly.AddComponent<OnlyActiveInDebug>();
        // Added while debug is off, the helper deactivates its object at once.
        Assert.False(debugOnly.activeSelf);
        gameManager.Set("debug", true);
        debugOnly.SetActive(true);
        Assert.True(debugOnly.activeSelf);
    }

    [Fact]
    public void GizmosDrawCirclesCapsulesAndGridsAsLines()
    {
        var lines = Gizmos.lines;
        var center = new Vector3(1, 2, 3);
        // Gizmos.lines accumulates every line drawn, so it is cleared before each shape.
        lines.Clear();
        GizmosUtility.DrawCircle(center, Vector3.forward, 2);
        // 36 segments, with every end on radius 2 in the plane whose normal is forward, so z stays
        // at the center's value.
        Assert.Equal(36, lines.Count);
        Assert.All(lines.SelectMany(l => new[] { l.from, l.to }), p =>
        {
            Assert.Equal(2, (p - center).magnitude, 3);
            Assert.Equal(center.z, p.z, 3);
        });

        lines.Clear();
        GizmosUtility.DrawWireCapsule(Vector3.zero, Vector3.up * 2, 0.5f);
        // 4 straight lines plus four sets of 36 segments; every end lies 0.5 from its nearest
        // point on the axis from y 0 to y 2, found by clamping its y.
        Assert.Equal(4 + 36 * 4, lines.Count);
        Assert.All(lines.SelectMany(l => new[] { l.from, l.to }), p =>
            Assert.Equal(0.5f, (p - new Vector3(0, Mathf.Clamp(p.y, 0, 2), 0)).magnitude, 3));

        lines.Clear();
        GizmosUtility.DrawGrid(Vector3.zero, new Vector3(2, 0, 0), new Vector3(0, 0, 4), 2);
        // A 2 by 4 grid in 2 divisions puts lines at x −1, 0, 1 and z −2, 0, 2, centred on the
        // origin.
        Assert.Equal(new[] { -1f, 0, 1 }, lines.Where(l => l.from.x == l.to.x).Select(l => l.from.x).OrderBy(x => x));
        Assert.Equal(new[] { -2f, 0, 2 }, lines.Where(l => l.from.z == l.to.z).Select(l => l.from.z).OrderBy(z => z));
    }

    [Fact]
    public void OverlapCheckerSkipsOnlyTheIgnoredColliderAndLengthsCompare()
    {
        EngineLoop.Reset();
        var own = new GameObject("Own").AddComponent<CapsuleCollider>();
        // ~0 tests every layer, and own is passed as the collider to skip.
        bool Overlaps() => OverlapChecker.CheckCapsuleOverlap(new Vector3(0, -0.5f, 0), new Vector3(0, 0.5f, 0), 0.5f, ~0, own);
        Assert.False(Overlaps());
        var wall = new GameObject("Wall").AddComponent<BoxCollider>();
        wall.transform.position = new Vector3(1, 0, 0);
        Assert.True(Overlaps());
        own.transform.position = Vector3.up * 10;
        // Moving own away changes nothing, because the capsule comes from the points given and own
        // is only excluded.
        Assert.True(Overlaps());
        wall.isTrigger = true;
        Assert.False(Overlaps());

        // A length of exactly 5 is not shorter than 5, so the comparison is strict; 5 is longer
        // than 4.9.
        Assert.False(new Vector3(3, 4, 0).IsShorterThan(5));
        Assert.True(new Vector3(3, 4, 0).IsLongerThan(new Vector3(0, 0, 4.9f)));
    }

    [Fact]
    public void AreaSelectorGivesTilesClampedToTheMapHeight()
    {
        EngineLoop.Reset();
        var map = new GameObject("Map").AddComponent<MapBehaviour>();
        map.Map = new Map { Height = 10 };
        var area = new GameObject("Area").AddComponent<AreaSelector>();
        area.MapBehaviour = map;
        area.transform.localScale = new Vector3(4, 10, 2);

        area.transform.position = new Vector3(6, 14, 4);
        // On a map 10 high the top of the area is cut back to the map's top, leaving a size of 3
        // from a start of 7.
        Assert.Equal(new Vector3Int(3, 7, 2), area.StartPosition);
        Assert.Equal(new Vector3Int(2, 3, 1), area.Size);
        area.transform.position = new Vector3(6, 30, 4);
        // Far above the map, the start is held at 9, the last row, with a size of 1.
        Assert.Equal(new Vector3Int(3, 9, 2), area.StartPosition);
        Assert.Equal(1, area.Size.y);
        area.transform.position = new Vector3(6, -4, 4);
        // Below zero, the start is held at 0 while the size stays 5.
        Assert.Equal(0, area.StartPosition.y);
        Assert.Equal(5, area.Size.y);
    }

    [Fact]
    public void CsvDataTypesFillFromCsvText()
    {
        // Quoted fields keep their commas and turn doubled quotes into one, the blank line yields
        // no row, and an empty field is accepted.
        var samples = CSVSerializer.Deserialize<CSVImportExample.Sample>(
            "year,make,model,description,price\r\n1997,Acme,E1,\"ac, abs, \"\"moon\"\"\",3000.50\r\n\r\n2001,Bolt,B2,,4900\r\n");
        Assert.Equal(2, samples.Length);
        Assert.Equal(1997, samples[0].year);
        Assert.Equal("ac, abs, \"moon\"", samples[0].description);
        Assert.Equal(3000.5f, samples[0].price);
        Assert.Equal("Bolt", samples[1].make);

        // Header cells are matched with their spaces trimmed, so en fills despite its padding;
        // notes is never asserted.
        var strings = CSVSerializer.Deserialize<LanguageStringData.Item>("id, en ,jp,notes\ntitle,Hello,こんにちは,skip me\n");
        Assert.Equal("title", strings[0].id);
        Assert.Equal("Hello", strings[0].en);
        Assert.Equal("こんにちは", strings[0].jp);

        // Country parses by name into the enum, and win splits a quoted comma list into an array,
        // giving one element when unquoted.
        var ranking = CSVSerializer.Deserialize<RankingData.Item>(
            "ranking,driver,constructor,score,podium,country,win\n1,Ann Lee,Blue Team,413,17,fi,\"2019,2020\"\n2,Bo Kim,Red Team,214,9,be,2021\n");
        Assert.Equal(RankingData.Country.fi, ranking[0].country);
        Assert.Equal(new[] { "2019", "2020" }, ranking[0].win);
        Assert.Equal(new[] { "2021" }, ranking[1].win);
        Assert.Equal(214, ranking[1].score);
    }
}
