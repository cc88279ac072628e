/*
 * Builds the whole level in code, the way loading a scene would. Build first makes an inactive
 * holder for templates, then the managers and the canvas, the player with its camera rig and start
 * sequence, and finally the geometry, a crate, the enemy, the alarm, a tip zone and the
 * objectives. Small helpers create named objects, trigger boxes and solid boxes, and wrap lambdas
 * in UnityEvents so they can fill event fields. Order matters wherever a later part looks up or
 * takes an earlier one: the player finds the health UI by type, the menus need the sniper
 * director, and the objectives need the end menu that BuildMenus hands out.
 */
using System;
using System.Collections.Generic;
using Cinemachine;
using DorlaBex.ScivoloCharacterController;
using DorlaBex.ScivoloCharacterControllerDemo;
using InteractableItemSystem;
using PlatformerCameraController;
using PlatformerCharacter;
using PlatformerEnemySystem;
using PlatformerPrototype;
using PlatformerSaveSystem;
using PlatformerUtility;
using PlatformerWeaponSystem;
using ScreenTipSystem;
using StarterAssets;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The level, built as loading its scene would: the objects, their components and the serialized
/// fields and event listeners the scene holds. The player faces +z; the climbable wall is behind
/// the start, the enemy ahead.
/// </summary>
public static partial class Level
{
    /// <summary>
    /// Climbable surfaces go on layer 8, and the player's climber masks are derived from it: 1
    /// &lt;&lt; 8 = 256 selects only this layer, while 1 | 256 = 257 also takes the Default layer 0
    /// for the distance raycast.
    /// </summary>
    public const int ClimbableLayer = 8;
    /// <summary>
    /// Unity's built-in Ignore Raycast layer. Every box made by Trigger goes here, which keeps
    /// triggers out of the masks built from layers 0 and 8.
    /// </summary>
    const int IgnoreRaycast = 2;

    /// <summary>
    /// Stands in for loading a scene. The steps run in dependency order, because some components
    /// look for others by type or take objects built before them.
    /// </summary>
    public static void Build(int buildIndex)
    {
        // Templates sit under this holder, which is turned inactive at once. The key and the gold
        // particles therefore stay inert there, and are only handed out as prefabs.
        var prefabs = Object("Prefabs");
        prefabs.SetActive(false);
        var keyPrefab = Object("Key", prefabs.transform).AddComponent<InteractableItem>().Set("itemName", "Key");
        var goldParticles = Object("GoldParticles", prefabs.transform);
        // The gold particles emit one burst of 20 at time 0. GoldFlight then delivers them to the
        // player a few per frame once its flight time has passed.
        goldParticles.AddComponent<ParticleSystem>().emission.SetBurst(0, new ParticleSystem.Burst(0, 20));
        goldParticles.AddComponent<GoldFlight>();

        // Managers
        var gameManager = Object("GameManager").AddComponent<GameManager>().Set("debug", true);
        Object("AudioSourcePool").AddComponent<AudioSourcePool>();
        Object("GlobalCombatManager").AddComponent<GlobalCombatManager>();
        Object("GlobalHapticsManager").AddComponent<GlobalHapticsManager>();
        Object("StealthEventSystem").AddComponent<StealthEventSystem>();
        Object("ParticleSystemPool").AddComponent<ParticleSystemPool>().Set("prefab", goldParticles);
        var dialogManager = Object("DialogManager").AddComponent<DialogManager>();
        dialogManager.sniperResponseID = "SniperResponse";
        dialogManager.sniperInterruptedID = "SniperInterrupted";
        dialogManager.notEnoughGoldID = "NotEnoughGold";
        Object("EventSystem").AddComponent<EventSystem>();
        Object("PhysicsSync").AddComponent<TransformsSyncher>();

        // UI
        var canvas = Ui("Canvas").transform;
        // The player built later fills its hpSlider by finding this PlayerHealthUI by type. The
        // health UI must therefore exist before BuildPlayer runs.
        Object("HealthBar", canvas).AddComponent<PlayerHealthUI>().Set("slider", Object("Slider", canvas).AddComponent<Slider>());
        var goldUi = Ui("GoldUI", canvas);
        goldUi.AddComponent<CanvasGroup>();
        Ui("GoldText", goldUi.transform).AddComponent<TextMeshProUGUI>();
        var playerGoldUi = goldUi.AddComponent<PlayerGoldUI>();
        // The tip object starts inactive. The ScreenTipManager receives both the object and the
        // text on it.
        var tip = Ui("Tip", canvas);
        tip.SetActive(false);
        Object("ScreenTipManager").AddComponent<ScreenTipManager>()
            .Set("tipObject", tip).Set("tipText", tip.AddComponent<TextMeshProUGUI>());
        var objectiveUi = BuildObjectiveUi(canvas, prefabs.transform);
        var sniperDialog = BuildSniperDialog(canvas, prefabs.transform);
        // The director has to exist before the menus, because the start menu's fade-out activates
        // it. BuildMenus also passes out the end menu, which the objectives need at the end of
        // Build.
        var director = BuildSniper(sniperDialog);
        gameManager.menu = BuildMenus(canvas, playerGoldUi, objectiveUi, sniperDialog, director, out var endMenu);

        // Player and camera
        var player = BuildPlayer(keyPrefab);
        // The camera does not follow the player directly. The main camera orbits this smoothed
        // target at distance 6 and 1.5 up, and the target trails the player.
        var cameraTarget = Object("CameraTarget").AddComponent<FollowPlayerSmoothed>().Set("playerTransform", player.transform)
            .Set("followSpeed", 20f).Set("desiredSmoothTime", 0.1f).Set("maxHeightDifference", 2f);
        var mainCamera = Object("Main Camera");
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        var orbit = mainCamera.AddComponent<OrbitingCamera>();
        orbit.target = cameraTarget.transform;
        orbit.distance = 6;
        orbit.verticalOffset = 1.5f;
        var startSequenceObject = Object("StartSequence");
        startSequenceObject.AddComponent<PersistentObject>();
        // The glide target at (0, 0, 8) lies inside the landing zone. That zone's trigger box, at
        // (0, 1.2, 8) with size (4, 1.6, 4), spans x -2..2, y 0.4..2 and z 6..10.
        var startSequence = startSequenceObject.AddComponent<StartSequence>().Set("target", Object("GlideTarget", null, new Vector3(0, 0, 8)).transform);
        var landing = Trigger("LandingZone", new Vector3(0, 1.2f, 8), new Vector3(4, 1.6f, 4)).AddComponent<SendTriggerMessages>();
        landing.onTriggerEnter.AddListener(other =>
        {
            // Once: a later entry, or one on a run whose glide is already done, has nothing to stop.
            if (other.CompareTag("Player") && startSequence.isActiveAndEnabled)
            {
                startSequence.Stop();
                startSequence.enabled = false;
            }
        });

        // World
        BuildGeometry();
        var crates = Object("Crates");
        // The crate at (3, 0.5, 6) uses the default 1-unit box, so its bottom rests on the
        // ground's top at y 0.
        var crate = Object("DestroyableContainer", crates.transform, new Vector3(3, 0.5f, 6));
        crate.AddComponent<BoxCollider>();
        crate.AddComponent<PersistentObject>();
        crate.AddComponent<DestroyableContainer>().health = 10;
        BuildEnemy(new Vector3(0, 0, 18));
        BuildAlarm(new Vector3(0, 1, 12));
        // The tip zone is a thin strip across the path: size (6, 2, 1) at (0, 1, 3) spans x -3..3
        // and z 2.5..3.5.
        var tipZone = Trigger("TipZone", new Vector3(0, 1, 3), new Vector3(6, 2, 1));
        tipZone.AddComponent<TipTrigger>().tip = new Tip("Attack crates to break them open for gold.", 3);
        // Objectives are built last because they take the key prefab, the objective UI and the end
        // menu, all created above.
        BuildObjectives(keyPrefab, objectiveUi, endMenu);
    }

    /// <summary>
    /// The parent is set without keeping world position, so the position given here is local to the
    /// parent. With a null parent it is simply the world position.
    /// </summary>
    static GameObject Object(string name, Transform parent = null, Vector3 position = default, int layer = 0)
    {
        var gameObject = new GameObject(name);
        gameObject.layer = layer;
        gameObject.transform.SetParent(parent, false);
        gameObject.transform.localPosition = position;
        return gameObject;
    }

    /// <summary>
    /// Same as Object but with a RectTransform, for canvas children. It sets no position and no
    /// layer.
    /// </summary>
    static GameObject Ui(string name, Transform parent = null)
    {
        var gameObject = new GameObject(name, typeof(RectTransform));
        gameObject.transform.SetParent(parent, false);
        return gameObject;
    }

    /// <summary>
    /// The size is the box's full extent centred on the position. For example, the alarm zone's
    /// size (6, 2, 1) at (0, 1, 12) spans x -3..3, y 0..2 and z 11.5..12.5.
    /// </summary>
    static GameObject Trigger(string name, Vector3 position, Vector3 size, Transform parent = null)
    {
        var gameObject = Object(name, parent, position, IgnoreRaycast);
        var box = gameObject.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = true;
        return gameObject;
    }

    /// <summary>
    /// A solid, non-trigger box. Ground, with size (40, 1, 60) at (0, -0.5, 10), has its top at y 0
    /// and reaches from z -20 to 40.
    /// </summary>
    static BoxCollider Box(string name, Transform parent, Vector3 position, Vector3 size, int layer = 0)
    {
        var box = Object(name, parent, position, layer).AddComponent<BoxCollider>();
        box.size = size;
        return box;
    }

    /// <summary>
    /// Lets a lambda fill an event field that a scene would otherwise serialize, such as the
    /// alarm's or the objective manager's events.
    /// </summary>
    static UnityEvent Listener(Action action)
    {
        var unityEvent = new UnityEvent();
        unityEvent.AddListener(() => action());
        return unityEvent;
    }

    /// <summary>
    /// A mono clip of 22050 samples at 44100 Hz, i.e. half a second, created for fields that need
    /// an AudioClip.
    /// </summary>
    static AudioClip Clip(string name) => AudioClip.Create(name, 22050, 1, 44100, false);

    static GameObject BuildPlayer(InteractableItem keyPrefab)
    {
        // The player starts at (0, 5, 0), five units above the ground, behind the landing zone.
        var player = Object("Player", null, new Vector3(0, 5, 0));
        player.tag = "Player";
        player.AddComponent<CapsuleCollider>().center = new Vector3(0, 1, 0);
        var capsule = player.AddComponent<CharacterCapsule>();
        var mover = player.AddComponent<CharacterMover>();
        var groundDetector = player.AddComponent<GroundDetector>();
        player.AddComponent<StarterAssetsInputs>();
        player.AddComponent<Animator>();
        player.AddComponent<CharacterAnimatorHelper>();
        var stats = ScriptableObject.CreateInstance<CharacterStats>();
        stats.health = 100;
        stats.attackSpeed = 1;
        stats.stepSounds.Add(Clip("step"));
        // The hpSlider lookup by type only succeeds because Build created the health UI before
        // calling this method.
        player.AddComponent<Character>().Set("hpSlider", UnityEngine.Object.FindObjectOfType<PlayerHealthUI>()).stats = stats;
        player.AddComponent<CharacterCombat>().Set("attack1CooldownDuration", 0.6f).Set("attack2CooldownDuration", 0.9f);
        var climber = player.AddComponent<CharacterClimber>();
        climber.wallDetectDistance = 0.75f;
        climber.slippingAmount = 1;
        climber.ledgeDetectDistance = 2;
        climber.climbableLayers = 1 << ClimbableLayer;
        climber.distanceRaycastMask = 1 | 1 << ClimbableLayer;
        // Both probes are children of the player, so they move with it: the ledge probe at height
        // 1.8 and the wall probe at 1.
        climber.ledgeCheckTransform = Object("LedgeCheck", player.transform, new Vector3(0, 1.8f, 0)).transform;
        climber.wallCheckTransform = Object("WallCheck", player.transform, new Vector3(0, 1, 0)).transform;
        climber.Set("characterCapsule", capsule);
        player.AddComponent<CharacterEffects>()
            .Set("jumpAudioClips", new List<AudioClip> { Clip("jump") }).Set("leapAudioClips", new List<AudioClip> { Clip("leap") })
            .Set("fallingDamageSound", Clip("fall")).Set("goldAudioClips", new List<AudioClip> { Clip("gold"), Clip("gold pile") })
            .Set("audioPosition", Object("AudioPosition", player.transform, new Vector3(0, 1, 0)).transform)
            .Set("effectCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)));
        player.AddComponent<CharacterCollectables>();
        player.AddComponent<WeaponManager>().weaponInfo = new WeaponInfo { damage = 10, effectModifier = 1.5f };
        player.AddComponent<InteractableItemSlot>().Set("slotTransform", Object("Hand", player.transform, new Vector3(0.3f, 1, 0.3f)).transform)
            .Set("slotFullTip", new Tip("Your hands are full.", 3));
        var sword = Trigger("Sword", Vector3.zero, new Vector3(0.8f, 1.2f, 1.2f), player.transform);
        // The sword box is centred 1 ahead at height 1. With size (0.8, 1.2, 1.2) it covers local
        // z 0.4..1.6 and y 0.4..1.6.
        sword.GetComponent<BoxCollider>().center = new Vector3(0, 1, 1);
        sword.AddComponent<Sword>().Set("weaponManager", player.GetComponent<WeaponManager>());
        var parachute = Object("Parachute", player.transform, new Vector3(0, 2.2f, 0));
        var canopy = Object("Canopy", parachute.transform);
        // The canopy starts inactive and is handed to the Parachute on its parent object.
        canopy.SetActive(false);
        var controller = player.AddComponent<PlatformerCharacterController>().Set("parachute", parachute.AddComponent<Parachute>().Set("canopy", canopy));
        controller.mover = mover;
        controller.groundDetector = groundDetector;
        // Because Grounded is set, OnStep fires only while the animator reports the player on the
        // ground. Each attack trigger opens and then closes the sword's damage window; for
        // example, Attack1 deals damage from 0.15 s to 0.35 s after the trigger, a 0.2 s window.
        player.AddComponent<AnimationClips>().Set("groundedParameter", "Grounded").events = new List<AnimationClips.ClipEvent>
        {
            new AnimationClips.ClipEvent("Attack1", 0.15f, "StartDealingDamage"), new AnimationClips.ClipEvent("Attack1", 0.35f, "StopDealingDamage"),
            new AnimationClips.ClipEvent("Attack2", 0.2f, "StartDealingDamage"), new AnimationClips.ClipEvent("Attack2", 0.5f, "StopDealingDamage"),
            new AnimationClips.ClipEvent("Execute", 0.3f, "StartDealingDamage"), new AnimationClips.ClipEvent("Execute", 0.6f, "StopDealingDamage"),
            new AnimationClips.ClipEvent("Roll", 0.5f, "OnRollFinished")
        };
        return player;
    }

    static void BuildGeometry()
    {
        var level = Object("Level");
        Box("Ground", level.transform, new Vector3(0, -0.5f, 10), new Vector3(40, 1, 60));
        // Cover that hides the alarm zone's right end from the enemy.
        Box("Cover", level.transform, new Vector3(2.5f, 1, 13.5f), new Vector3(2, 2, 1));
        // The wall stands behind the start. It is 6 wide, 3.5 tall and spans z -6..-5.
        Box("ClimbableWall", level.transform, new Vector3(0, 1.75f, -5.5f), new Vector3(6, 3.5f, 1), ClimbableLayer);
        // The ledge quad lies 0.01 above the wall's top at 3.5 and covers the same 6 by 1
        // footprint.
        var ledge = Object("Ledge", level.transform, new Vector3(0, 3.51f, -5.5f));
        var mesh = new Mesh();
        mesh.vertices = new[] { new Vector3(-3, 0, -0.5f), new Vector3(-3, 0, 0.5f), new Vector3(3, 0, 0.5f), new Vector3(3, 0, -0.5f) };
        mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
        ledge.AddComponent<MeshCollider>().sharedMesh = mesh;

        // PlatformAnimation swings this root 3 units along z with a 6-second period around its
        // start at (8, 0.5, 0). PlatformTop rides along as a child.
        var platform = Object("MovingPlatform", null, new Vector3(8, 0.5f, 0));
        platform.AddComponent<PlatformAnimation>();
        platform.AddComponent<MovingPlatformAnimated>();
        Box("PlatformTop", platform.transform, Vector3.zero, new Vector3(3, 0.5f, 3));
    }

    static void BuildEnemy(Vector3 position)
    {
        var enemy = Object("CoolGuy", null, position);
        // Turning 180° about y makes the enemy's local +z point toward the start, along world -z.
        enemy.transform.rotation = Quaternion.Euler(0, 180, 0);
        var capsule = enemy.AddComponent<CapsuleCollider>();
        capsule.center = new Vector3(0, 1, 0);
        capsule.radius = 0.4f;
        enemy.AddComponent<NavMeshAgent>();
        enemy.AddComponent<WeaponManager>();
        enemy.AddComponent<Animator>();
        enemy.AddComponent<EnemyAnimatorHelper>();
        enemy.AddComponent<PersistentObject>();
        var stats = ScriptableObject.CreateInstance<EnemyStats>();
        stats.maxHealth = 30;
        stats.weapon = new WeaponInfo { damage = 10, effectModifier = 0.5f };
        stats.maxHearingDistance = 16;
        stats.noticeSound = Clip("Notice");

        var detection = Object("Detection", enemy.transform, Vector3.zero, IgnoreRaycast);
        // The field of view: 8 ahead and to each side, none behind, where the CriticalStrikeMarker is.
        var sight = detection.AddComponent<BoxCollider>();
        sight.isTrigger = true;
        // After the turn, the sight box's local z range 0..8 covers world z 10..18. That range
        // includes the alarm zone at 11.5..12.5.
        sight.center = new Vector3(0, 0, 4);
        sight.size = new Vector3(16, 16, 8);
        var meter = Object("AwareMeter", detection.transform, new Vector3(0, 2.5f, 0)).AddComponent<MeshRenderer>();
        meter.materials = new[] { new Material() };
        var playerDetection = detection.AddComponent<PlayerDetection>().Set("awareMeter", meter).Set("awareMeterMaterial", new Material())
            .Set("emptyToFullRange", new Vector2(0, 1));
        // A mask of 1 selects only the Default layer, which is the layer the player is built on.
        playerDetection.visibleLayers = 1;
        playerDetection.visibleRange = 12;

        var healthBar = Object("HealthBar", enemy.transform, new Vector3(0, 2.3f, 0));
        var coolGuy = enemy.AddComponent<CoolGuy>().Set("healthBar", healthBar.AddComponent<HealthBar>().Set("slider", healthBar.AddComponent<Slider>()))
            .Set("_collider", capsule);
        coolGuy.stats = stats;
        coolGuy.playerDetection = playerDetection;
        enemy.AddComponent<CoolGuyBT>();
        var machete = Trigger("Machete", Vector3.zero, new Vector3(0.8f, 1.2f, 1.4f), enemy.transform);
        machete.GetComponent<BoxCollider>().center = new Vector3(0, 1, 1);
        machete.AddComponent<Machete>().Set("weaponManager", enemy.GetComponent<WeaponManager>());
        // The marker at local z -1 sits at world z 19, behind the enemy and outside the sight box.
        var marker = Trigger("CriticalStrikeMarker", new Vector3(0, 1, -1), new Vector3(1.5f, 2, 1.5f), enemy.transform);
        marker.AddComponent<CriticalStrikeMarker>().Set("enemy", coolGuy);
        // No grounded parameter is set here, so the enemy's steps depend on speed alone.
        enemy.AddComponent<AnimationClips>().events = new List<AnimationClips.ClipEvent>
        {
            new AnimationClips.ClipEvent("Attack", 0.3f, "StartDealingDamage"), new AnimationClips.ClipEvent("Attack", 0.5f, "StopDealingDamage"),
            new AnimationClips.ClipEvent("SecondaryAttack", 0.4f, "StartDealingDamage"), new AnimationClips.ClipEvent("SecondaryAttack", 0.7f, "StopDealingDamage"),
            new AnimationClips.ClipEvent("Kick", 0.2f, "OnKick")
        };
    }

    static void BuildAlarm(Vector3 position)
    {
        // The light is a child of the zone and starts inactive. The Alarm sits on its own object
        // and hears the zone through SendTriggerMessages.
        var zone = Trigger("AlarmZone", position, new Vector3(6, 2, 1));
        var light = Object("AlarmLight", zone.transform);
        light.SetActive(false);
        Object("Alarm").AddComponent<Alarm>().Set("triggerMessages", zone.AddComponent<SendTriggerMessages>())
            .Set("onAlarmTrigger", Listener(() => light.SetActive(true))).Set("onAlarmReset", Listener(() => light.SetActive(false)));
    }

    static void BuildObjectives(InteractableItem keyPrefab, ObjectiveDisplayManager objectiveUi, GameObject endMenu)
    {
        // The lever, chest and door are added in the same order as the labels of the first
        // objective group.
        var lever = NewObjective("Lever", new Vector3(-4, 1, 6), Objective.ObjectiveType.SimpleInteractable);
        var chest = NewObjective("KeyChest", new Vector3(-4, 1, 10), Objective.ObjectiveType.ItemGiveInteractable);
        // The chest's slot starts with the key prefab as its starting item. The door takes that
        // same prefab as its condition.
        chest.gameObject.AddComponent<InteractableItemSlot>().Set("slotTransform", chest.transform).startingItemPrefab = keyPrefab;
        var door = NewObjective("Door", new Vector3(4, 1, 10), Objective.ObjectiveType.ItemAsConditionInteractable);
        door.gameObject.AddComponent<InteractableItemSlot>().Set("slotTransform", door.transform).Set("slotFullTip", new Tip("The door is already open.", 3));
        door.interactableItem = keyPrefab;
        door.Set("conditionNotTrueTip", new Tip("The door is locked. Find the key.", 3));

        var manager = Object("ObjectiveManager").AddComponent<ObjectiveManager>().Set("odm", objectiveUi);
        manager.objectives.AddRange(new Objective[] { lever, chest, door });
        // Completing every objective activates the end menu built in BuildMenus.
        manager.onAllObjectivesComplete = Listener(() => endMenu.SetActive(true));
    }

    static InteractableObjective NewObjective(string name, Vector3 position, Objective.ObjectiveType type)
    {
        // Each objective is a 2 by 2 by 2 trigger box centred on its position.
        var objective = Trigger(name, position, new Vector3(2, 2, 2)).AddComponent<InteractableObjective>();
        objective.objectiveType = type;
        return objective;
    }
}
