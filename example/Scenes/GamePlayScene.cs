/*
 * Builds the GamePlay race scene. It makes placeholder prefabs first, then the world track, the
 * player boat and two enemy boats, the camera, the HUD, the skills, the shop and the finish panel,
 * in that order. Components are linked by setting public fields directly or by naming other fields
 * through Kit.Set. Helpers below build each repeated piece. Objects passed through
 * EngineHost.MakePrefab are handed to components as prefabs, while objects built under a parent
 * stay in the scene.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// GamePlay, a 100 m race along +Z from World/StartPoint (z 0) to World/EndPoint (z 100):
    /// PlayerBoat (x 0; 10 m/s paddling, 15 with the quick boost, 25 boosted) against EnemyBoat_1 (x -5) and
    /// EnemyBoat_2 (x 5) at 5 m/s (12 boosted), so a player who paddles from "Go!" wins (about 10 s, 14 s
    /// even after a goat's 4 s stun) and one who waits loses (the first enemy crosses after about 16 s).
    /// Both sides held (A and D, or both on-screen paddles) paddle straight; one side turns the boat.
    /// The enemies throw 12 s after the scene starts, then every 12 s, at a player within 50 m.
    /// World/MysteryBoxes/Box_1..3; World/Track/Segment_0 (MapSegment, z 20-80) with MapManager; MainCamera
    /// (CameraFollow). Canvas: Progress (Slider, Track/EnemyIcon_1..2), Countdown/Text, DanceButtons/Dance_1..3,
    /// Energy, Skills (Boost, Throw, Shield with Cooldown/Time), Controls/PaddleLeft|PaddleRight (held),
    /// CameraStatus, SkillShop (BuyEnergy, BuyShield, BuyThrow), SkillPopup/Panel (Message, ItemDetail,
    /// Confirmation/Confirm|Cancel), FinishPanel/Panel (ResultText, ScoreBox/Value, CoinBox/Value,
    /// TapToContinue, TapText, ReturnCountdown). Managers: GameManager, RewardSystem, SkillController,
    /// ShopSkillManager, PurchaseManager.
    /// </summary>
    static void GamePlay()
    {
        // The HUD canvas comes first: DangerDetector parents its warning to the first Canvas it finds.
        Transform canvas = Kit.Obj("Canvas").transform;
        // The Canvas component is what makes this object the first Canvas; the object alone would
        // not count.
        canvas.gameObject.AddComponent<Canvas>();

        // Assets: throwables, shield and stun visuals, booster VFX, warning panel, track segment.
        GameObject fruit = Throwable("Fruit", ThrowableType.Fruit);
        GameObject rock = Throwable("Rock", ThrowableType.Rock);
        GameObject goat = Throwable("Goat", ThrowableType.Goat);
        GameObject shieldVisual = ShieldVisual("ShieldVisual");
        // The enemies get their own shield prefab, built the same way as the player's.
        GameObject enemyShieldVisual = ShieldVisual("EnemyShieldVisual");
        GameObject stun = EngineHost.MakePrefab(Kit.Obj("StunStars"));
        GameObject booster = Kit.Obj("BoosterVFX");
        booster.AddComponent<Canvas>();
        Kit.Image("Streaks", booster.transform).sprite = Kit.Sprite("SpeedLines");
        EngineHost.MakePrefab(booster);
        GameObject danger = Kit.Obj("EnemyIsComing");
        danger.AddComponent<Image>().sprite = Kit.Sprite("DangerFrame");
        Kit.Text("Text", danger.transform, "Enemy is coming!");
        EngineHost.MakePrefab(danger);
        // With no parent, Segment returns a prefab, which MapManager receives for the segments
        // after the first.
        GameObject segmentPrefab = Segment("Segment", null);

        Transform world = Kit.Obj("World").transform;
        Kit.Obj("StartPoint", world).tag = "StartPoint";
        GameObject end = Kit.Obj("EndPoint", world);
        end.tag = "EndPoint";
        // StartPoint stays at the origin, so placing EndPoint at z 100 gives the 100 m race.
        end.transform.position = new Vector3(0f, 0f, 100f);
        Transform track = Kit.Obj("Track", world).transform;
        GameObject firstSegment = Segment("Segment_0", track);
        // At z 20, with the segment's box centred 30 m in and 60 m deep, Segment_0 covers z 20 to
        // 80.
        firstSegment.transform.position = new Vector3(0f, 0f, 20f);
        var map = Kit.Add<MapManager>("MapManager", world);
        map.segmentPrefab = segmentPrefab;
        map.startingSegment = firstSegment.GetComponent<MapSegment>();

        Transform boxes = Kit.Obj("MysteryBoxes", world).transform;
        // All three boxes, at z 30, 42 and 55, sit inside the first segment.
        MysteryBoxAt("Box_1", boxes, new Vector3(0f, 0f, 30f));
        MysteryBoxAt("Box_2", boxes, new Vector3(-8f, 0f, 42f));
        MysteryBoxAt("Box_3", boxes, new Vector3(8f, 0f, 55f));

        // The player's boat.
        GameObject player = Kit.Obj("PlayerBoat");
        player.tag = "Player";
        var playerBody = player.AddComponent<Rigidbody>();
        playerBody.useGravity = false;
        playerBody.mass = 10f; // a collision impulse of 50 pushes it at 5 m/s
        playerBody.drag = 1f;  // the water slows a boat that is not paddled
        player.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 4f);
        var boatAudio = player.AddComponent<AudioSource>();
        var boat = player.AddComponent<BoatController>();
        var energy = player.AddComponent<EnergySystem>();
        var launcher = player.AddComponent<ThrowLauncher>();
        var shield = player.AddComponent<ShieldActivator>();
        var detector = player.AddComponent<DangerDetector>();
        boat.boatAnimator = Kit.Add<Animator>("Hull", player.transform);
        boat.rightPaddlerAnimators = new[] { Kit.Add<Animator>("PaddlerRight", player.transform) };
        boat.leftPaddlerAnimators = new[] { Kit.Add<Animator>("PaddlerLeft", player.transform) };
        CharacterAnimator(player.transform);
        boat.boatAudioSource = boatAudio;
        boat.paddlingSFX = AudioClip.Create("Paddle", 1.2f);
        boat.fastPaddlingSFX = AudioClip.Create("PaddleFast", 0.8f);
        boat.stunVisualPrefab = stun;
        boat.boosterVFXUIPrefab = booster;
        // The launch point is 1 m up and 3 m forward, 1 m past the front of the 4 m hull.
        launcher.launchPoint = LaunchPoint(player.transform);
        launcher.fruitPrefab = fruit;
        launcher.rockPrefab = rock;
        launcher.goatPrefab = goat;
        shield.shieldVisualPrefab = shieldVisual;
        detector.dangerPanelPrefab = danger;
        detector.detectionRadius = 30f;

        // Both enemies share the enemy shield and stun prefabs and receive all three throwable
        // prefabs.
        Transform enemy1 = EnemyBoat("EnemyBoat_1", -5f, enemyShieldVisual, stun, fruit, rock, goat);
        Transform enemy2 = EnemyBoat("EnemyBoat_2", 5f, enemyShieldVisual, stun, fruit, rock, goat);

        // Camera.
        GameObject camObj = Kit.Obj("MainCamera");
        camObj.tag = "MainCamera";
        camObj.transform.position = new Vector3(0f, 6f, -14.21f);
        Camera camera = camObj.AddComponent<Camera>();
        var follow = camObj.AddComponent<CameraFollow>();
        follow.target = player.transform;
        follow.statusTextUI = Kit.Text("CameraStatus", canvas);

        // Progress, countdown and dance buttons.
        var progress = Kit.Add<ProgressGameplayStartFinish>("GameManager");
        progress.playerTransform = player.transform;
        Transform progressUI = Kit.Obj("Progress", canvas).transform;
        Kit.Set(progress, "progressSlider", Kit.Slider("Slider", progressUI));
        RectTransform iconTrack = Kit.Obj("Track", progressUI).AddComponent<RectTransform>();
        iconTrack.sizeDelta = new Vector2(400f, 20f);
        // The two enemy transforms and their two icons are given in the same order.
        Kit.Set(progress, "trackedEntities", new List<Transform> { enemy1, enemy2 });
        Kit.Set(progress, "entityIcons", new List<IconMover> { EnemyIcon("EnemyIcon_1", iconTrack), EnemyIcon("EnemyIcon_2", iconTrack) });
        GameObject countdown = Kit.Obj("Countdown", canvas);
        TextMeshProUGUI countdownText = Kit.Text("Text", countdown.transform);
        countdownText.gameObject.AddComponent<RectTransform>();
        Kit.Set(progress, "countdownPanel", countdown);
        Kit.Set(progress, "countdownText", countdownText);
        GameObject dances = Kit.Obj("DanceButtons", canvas);
        // Dance_1 to Dance_3 each get a DanceButtonSelector whose danceThresholdValue matches the
        // number in its name.
        for (int i = 1; i <= 3; i++)
            Kit.Set(Kit.Button("Dance_" + i, dances.transform).gameObject.AddComponent<DanceButtonSelector>(), "danceThresholdValue", i);
        Kit.Set(progress, "danceChildButtonsContainer", dances);

        energy.energySlider = Kit.Slider("Energy", canvas);

        // Skills and their UI.
        var skills = Kit.Add<SkillController>("SkillController");
        // For example, a shield lasts 3 s, then waits 6 s, and the player starts with two charges.
        skills.boostCooldownDuration = 5f;
        skills.throwCooldownDuration = 3f;
        skills.shieldDuration = 3f;
        skills.shieldCooldownDuration = 6f;
        skills.currentShieldCharges = 2;
        Transform skillUI = Kit.Obj("Skills", canvas).transform;
        Transform boost = Kit.Button("Boost", skillUI, skills.ActivateBoosterSkill).transform;
        (skills.boostCooldownUIObject, skills.boostCooldownDisplay, skills.boostCooldownImage) = Cooldown(boost);
        Transform throwButton = Kit.Button("Throw", skillUI, skills.ActivateThrowSkill).transform;
        skills.currentItemImage = Kit.Image("ItemImage", throwButton);
        skills.noItemSprite = Kit.Sprite("NoItem");
        skills.throwItemCounterDisplay = Kit.Text("Count", throwButton);
        (skills.throwCooldownUIObject, skills.throwCooldownDisplay, skills.throwCooldownImage) = Cooldown(throwButton);
        Transform shieldButton = Kit.Button("Shield", skillUI, skills.ActivateShieldSkill).transform;
        skills.shieldChargeCounterDisplay = Kit.Text("Count", shieldButton);
        (skills.shieldCooldownUIObject, skills.shieldCooldownDisplay, skills.shieldCooldownImage) = Cooldown(shieldButton);

        // On-screen paddles, held like the keys (an EventTrigger's PointerDown/PointerUp entries).
        Transform controls = Kit.Obj("Controls", canvas).transform;
        // Each paddle relays PointerDown and PointerUp to the boat, so the drag command's press
        // and release hold it for the drag's duration.
        Paddle("PaddleLeft", controls, boat.OnUIPointerDownLeft, boat.OnUIPointerUpLeft);
        Paddle("PaddleRight", controls, boat.OnUIPointerDownRight, boat.OnUIPointerUpRight);

        // The in-race shop, its popup and the purchase manager it calls.
        var popup = Kit.Add<FeedbackPopupSkill>("SkillPopup", canvas);
        GameObject popupPanel = Kit.Obj("Panel", popup.transform);
        Kit.Set(popup, "popupPanel", popupPanel);
        Kit.Set(popup, "messageText", Kit.Text("Message", popupPanel.transform));
        Kit.Set(popup, "itemDetailText", Kit.Text("ItemDetail", popupPanel.transform));
        GameObject confirmation = Kit.Obj("Confirmation", popupPanel.transform);
        Kit.Set(popup, "confirmationGroup", confirmation);
        Kit.Set(popup, "confirmButton", Kit.Button("Confirm", confirmation.transform));
        Kit.Set(popup, "cancelButton", Kit.Button("Cancel", confirmation.transform));
        Kit.Set(popup, "notificationDuration", 2f);
        var shop = Kit.Add<ShopSkillManager>("ShopSkillManager");
        shop.energySystem = energy;
        shop.skillController = skills;
        shop.throwLauncher = launcher;
        shop.skillPopup = popup;
        Transform shopUI = Kit.Obj("SkillShop", canvas).transform;
        Kit.Button("BuyEnergy", shopUI, shop.BuyEnergyFull);
        Kit.Button("BuyShield", shopUI, shop.BuyShieldCharge);
        Kit.Button("BuyThrow", shopUI, shop.BuyRandomThrowItem);
        // PurchaseManager is added with no fields set.
        Kit.Add<PurchaseManager>("PurchaseManager");

        // Finish: rewards and the result panel that returns to MainMenu.
        var finish = Kit.Add<FinishPanelController>("FinishPanel", canvas);
        Transform panel = Kit.Obj("Panel", finish.transform).transform;
        Kit.Set(finish, "finishPanelRoot", panel.gameObject);
        Kit.Set(finish, "initialWaitTime", 3f);
        Kit.Set(finish, "autoReturnDelay", 6f);
        Kit.Set(finish, "lobbySceneName", "MainMenu");
        Kit.Set(finish, "backgroundImage", Kit.Image("Background", panel));
        Kit.Set(finish, "decorativeBackgroundImage", Kit.Image("Decoration", panel));
        Kit.Set(finish, "winOnlyDecoration", Kit.Obj("Confetti", panel));
        Kit.Set(finish, "resultTextImage", Kit.Image("ResultText", panel));
        Image scoreBox = Kit.Image("ScoreBox", panel), coinBox = Kit.Image("CoinBox", panel);
        Kit.Set(finish, "scoreBoxImage", scoreBox);
        Kit.Set(finish, "coinBoxImage", coinBox);
        Kit.Set(finish, "backToLobbyButton", Kit.Button("TapToContinue", panel));
        Kit.Set(finish, "tapToContinueTMP", Kit.Text("TapText", panel));
        Kit.Set(finish, "autoReturnCountdownTMP", Kit.Text("ReturnCountdown", panel));
        // Each sprite field gets a placeholder named after the field, with its first letter
        // upper-cased and "Sprite" removed. "winScoreBoxSprite" becomes "WinScoreBox", and
        // "winTextSpriteEN" becomes "WinTextEN".
        foreach (string art in new[] { "winScoreBoxSprite", "loseScoreBoxSprite", "winCoinBoxSprite", "loseCoinBoxSprite",
                     "winTextSpriteEN", "winTextSpriteID", "loseTextSpriteEN", "loseTextSpriteID", "winBackgroundSprite",
                     "loseBackgroundSprite", "winDecorativeSprite", "loseDecorativeSprite" })
            Kit.Set(finish, art, Kit.Sprite(char.ToUpper(art[0]) + art.Substring(1).Replace("Sprite", "")));
        Kit.Set(finish, "audioSource", finish.gameObject.AddComponent<AudioSource>());
        Kit.Set(finish, "winSFX", AudioClip.Create("WinFanfare", 3f));
        Kit.Set(finish, "loseSFX", AudioClip.Create("LoseTrombone", 2.5f));
        var reward = Kit.Add<RewardSystem>("RewardSystem");
        // The reward texts are placed inside the score and coin boxes of the finish panel.
        reward.scoreText = Kit.Text("Value", scoreBox.transform);
        reward.coinText = Kit.Text("Value", coinBox.transform);
        reward.gameData = Data;
        // The finish controller and reward system are linked only after both have been built and
        // configured.
        Kit.Set(progress, "finishPanelController", finish);
        Kit.Set(progress, "rewardSystem", reward);

        // The decorative looks go under World and use this scene's camera.
        GamePlayLooks(world, camera);
        // The story leads here, so reaching the race marks it done (SudahStoryMode).
        Kit.Add<SudahStoryMode>("StoryProgress");
    }

    /// <summary>
    /// Makes a prefab of a 0.6 m trigger cube with no gravity, tagged Throwable. Its item data has
    /// the icon "&lt;name&gt;Icon" and the item name, and its object type is the given one: "Rock"
    /// gets "RockIcon".
    /// </summary>
    static GameObject Throwable(string name, ThrowableType type)
    {
        GameObject go = Kit.Obj(name);
        go.tag = "Throwable";
        go.AddComponent<Rigidbody>().useGravity = false;
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(0.6f, 0.6f, 0.6f);
        var data = go.AddComponent<ThrowableItemData>();
        data.uiSprite = Kit.Sprite(name + "Icon");
        data.itemName = name;
        go.AddComponent<ThrowableObject>().objectType = type;
        return EngineHost.MakePrefab(go);
    }

    // A trigger wider than the boat by 2 m on each side, so a throwable meets it before the hull.
    static GameObject ShieldVisual(string name)
    {
        GameObject go = Kit.Obj(name);
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        // Against the 2×1×4 m hull, 6×3×8 m is also 2 m longer at each end and 1 m higher and
        // lower.
        box.size = new Vector3(6f, 3f, 8f);
        go.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material("ShieldBubble") };
        return EngineHost.MakePrefab(go);
    }

    // 60 m of water (layer Water, which throwables fly through) whose trigger asks for the next one at its end.
    static GameObject Segment(string name, Transform parent)
    {
        GameObject go = Kit.Obj(name, parent);
        go.layer = 4;
        var box = go.AddComponent<BoxCollider>();
        // A centre of 30 with a depth of 60 covers local z 0 to 60, and SpawnPoint sits at local z
        // 60, the segment's far end.
        box.center = new Vector3(0f, 0f, 30f);
        box.size = new Vector3(40f, 2f, 60f);
        var segment = go.AddComponent<MapSegment>();
        segment.SpawnPoint = Kit.Obj("SpawnPoint", go.transform).transform;
        segment.SpawnPoint.localPosition = new Vector3(0f, 0f, 60f);
        Kit.Add<MeshRenderer>("Water", go.transform).sharedMaterials = new[] { new Material("RiverWater") };
        // The same builder makes the prefab (no parent) and the scene's first segment (a parent),
        // which stays in Track.
        return parent == null ? EngineHost.MakePrefab(go) : go;
    }

    static void MysteryBoxAt(string name, Transform parent, Vector3 position)
    {
        // A 2 m trigger cube tagged MysteryBox at the given world position.
        GameObject go = Kit.Obj(name, parent);
        go.tag = "MysteryBox";
        go.transform.position = position;
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(2f, 2f, 2f);
        go.AddComponent<MysteryBox>();
    }

    /// <summary>
    /// The params array receives the fruit, rock and goat prefabs that GamePlay passes.
    /// </summary>
    static Transform EnemyBoat(string name, float x, GameObject shieldVisual, GameObject stun, params GameObject[] throwables)
    {
        GameObject go = Kit.Obj(name);
        go.tag = "EnemyAI";
        go.transform.position = new Vector3(x, 0f, 0f);
        var body = go.AddComponent<Rigidbody>();
        body.useGravity = false;
        body.mass = 50f; // a collision impulse of 50 pushes it at 1 m/s
        go.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 4f);
        var ai = go.AddComponent<EnemyAIController>();
        ai.maxForwardSpeed = 5f;
        ai.maxBoostSpeed = 12f;
        ai.minEnergyToBoost = 60f;
        ai.boostProximityToEndPoint = 30f;
        ai.boostProximityToPlayer = 40f;
        ai.shieldDuration = 3f;
        ai.shieldCooldown = 10f;
        // An enemy starts with one shield charge and a 10 s cooldown, against the player's two
        // charges and 6 s.
        ai.currentShieldCharges = 1;
        // The EndPoint is a point on the line; 0 lets the boat cross the line before it stops.
        ai.finishDistanceThreshold = 0f;
        ai.stunVisualPrefab = stun;
        ai.boatAnimator = Kit.Add<Animator>("Hull", go.transform);
        ai.rightPaddlerAnimators = new[] { Kit.Add<Animator>("PaddlerRight", go.transform) };
        ai.leftPaddlerAnimators = new[] { Kit.Add<Animator>("PaddlerLeft", go.transform) };
        CharacterAnimator(go.transform);
        go.AddComponent<AI_TargetingSystem>();
        go.AddComponent<EnemyShieldActivator>().shieldVisualPrefab = shieldVisual;
        var thrower = go.AddComponent<EnemyThrowLauncher>();
        thrower.launchPoint = LaunchPoint(go.transform);
        thrower.throwablePrefabs = throwables;
        // The 12 s interval gives the throw timing stated in GamePlay's summary.
        thrower.throwInterval = 12f;
        go.AddComponent<EnemyAISkillReceiver>().throwLauncher = thrower;
        return go.transform;
    }

    static void CharacterAnimator(Transform boat)
    {
        var character = Kit.Add<Animator>("Character", boat);
        character.gameObject.tag = "Character";
        // The Rower controller has a 1 s Row clip and four dance clips of 2 s each.
        character.runtimeAnimatorController = new RuntimeAnimatorController("Rower",
            new AnimationClip { name = "Row", length = 1f }, new AnimationClip { name = "DanceAlt", length = 2f },
            new AnimationClip { name = "Dance1", length = 2f }, new AnimationClip { name = "Dance2", length = 2f },
            new AnimationClip { name = "Dance3", length = 2f });
    }

    static Transform LaunchPoint(Transform boat)
    {
        Transform point = Kit.Obj("LaunchPoint", boat).transform;
        point.localPosition = new Vector3(0f, 1f, 3f);
        return point;
    }

    static IconMover EnemyIcon(string name, Transform track)
    {
        GameObject go = Kit.Obj(name, track);
        go.AddComponent<RectTransform>();
        go.AddComponent<Image>().sprite = Kit.Sprite("EnemyHead");
        return go.AddComponent<IconMover>();
    }

    /// <summary>
    /// The Fill image is made before the Time text, but the tuple returns the text second to match
    /// the caller's field order.
    /// </summary>
    static (GameObject, TextMeshProUGUI, Image) Cooldown(Transform button)
    {
        GameObject go = Kit.Obj("Cooldown", button);
        Image fill = Kit.Image("Fill", go.transform);
        return (go, Kit.Text("Time", go.transform), fill);
    }

    static void Paddle(string name, Transform parent, UnityAction down, UnityAction up)
    {
        GameObject go = Kit.Obj(name, parent);
        go.AddComponent<Image>().sprite = Kit.Sprite(name);
        var relay = go.AddComponent<PressRelay>();
        relay.onDown.AddListener(down);
        relay.onUp.AddListener(up);
    }

    /// <summary>What Unity's EventTrigger does for a held button: PointerDown and PointerUp entries.</summary>
    sealed class PressRelay : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Both events are created here so that AddListener can be called as soon as the component
        /// is added.
        /// </summary>
        public UnityEvent onDown = new UnityEvent(), onUp = new UnityEvent();
        public void OnPointerDown(PointerEventData eventData) => onDown.Invoke();
        public void OnPointerUp(PointerEventData eventData) => onUp.Invoke();
    }
}
