/*
 * Drives the race in the GamePlay scene through a test harness, using xUnit facts and theories.
 * Each test calls StartRace, which logs a new player in over HTTP, relaunches the game with that
 * session, seeds UnityEngine.Random and loads GamePlay. The tests then advance time with Wait or
 * RunUntil, press keys with Hold and Release, and read scene objects by path with Find, Get and
 * Text. Keys pressed with Hold stay down across waits until Release, so every Hold has a matching
 * Release. Most tests call ToGo first, so input lands after the countdown has let the race start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Harness;

/// <summary>The race (jobs 27-37), the in-race shop (26) and FeedbackPopupSkill (12) in the GamePlay scene.</summary>
public class RaceTests
{
    /// <summary>
    /// Holding A alone turns the boat left, as the boat-control test checks. The tests hold A and D
    /// together to paddle straight ahead.
    /// </summary>
    const KeyCode A = KeyCode.A, D = KeyCode.D;

    /// <summary>
    /// A new player logged in over HTTP, whose session (the keys a login saves) relaunches the game;
    /// then GamePlay loads. Returns the user id.
    /// </summary>
    static int StartRace(string language = "en")
    {
        // NewSession returns the new user's id and the preferences a login stores. Passing those
        // preferences to Launch starts the game already logged in as that user.
        var (id, prefs) = NewSession();
        // The language is set before Launch, so the scene is built with the texts of the chosen
        // language. The countdown theory passes "en" with the labels "Ready?" and "Go!".
        LanguageSelector.CurrentLanguage = language;
        Harness.Launch(prefs);
        // id_user holds the id as a string, so the id is compared through ToString. If it does not
        // match within 5 s, the login or the profile fetch did not finish.
        Assert.True(RunUntil(() => Scenes.Data.id_user == id.ToString(), 5f)); // the profile is loaded
        // A fixed seed makes every value drawn from UnityEngine.Random repeat from run to run.
        UnityEngine.Random.InitState(7);
        // The harness replies with the command it ran, and that reply is asserted as the sign the
        // scene loaded.
        Assert.Equal("scene GamePlay", Harness.Do("scene GamePlay"));
        return id;
    }

    /// <summary>
    /// The wait of 5.05 s lets the countdown finish with a small margin, so the boats can move when
    /// the wait returns.
    /// </summary>
    static void ToGo() => Harness.Wait(5.05f);
    /// <summary>
    /// These properties look the boat up again on every access instead of caching it.
    /// </summary>
    static Transform Player => Find("PlayerBoat").transform;
    static EnergySystem Energy => Get<EnergySystem>("PlayerBoat");
    /// <summary>
    /// PressKey leaves a key down until ReleaseKey is called for it. A key that is never released
    /// stays held in every later wait of the same test.
    /// </summary>
    static void Hold(params KeyCode[] keys) { foreach (KeyCode k in keys) EngineHost.PressKey(k); }
    static void Release(params KeyCode[] keys) { foreach (KeyCode k in keys) EngineHost.ReleaseKey(k); }

    // ---- 27. Countdown and progress ----

    [Theory]
    [InlineData("en", "Ready?", "Go!")]
    public void CountdownHoldsTheRaceUntilGoThenSliderAndIconsFollowZ(string language, string ready, string go)
    {
        StartRace(language);
        // Both keys are held through the countdown to show that input has no effect until "Go!".
        Hold(A, D);
        var shown = new List<string>();
        RunUntil(() =>
        {
            GameObject text = Find("Canvas/Countdown/Text");
            // A label is added only when it differs from the last one recorded. A label shown for
            // many frames is therefore recorded once, and the list holds each step in order.
            if (text != null && (shown.Count == 0 || shown[^1] != Text("Canvas/Countdown/Text"))) shown.Add(Text("Canvas/Countdown/Text"));
            // The loop stops when the countdown text object is gone, which means the race has
            // started.
            return text == null;
        }, 6f);
        Assert.Equal(new[] { ready, "3", "2", "1", go }, shown);
        // Even with both keys held through the countdown, the boat's z is still within 0.3 of the
        // start.
        Assert.InRange(Player.position.z, -0.01f, 0.3f);
        Assert.Equal(0f, Find("EnemyBoat_1").transform.position.z, 1);

        Harness.Wait(2f);
        // Two seconds of paddling must put z between 19 and 26, which is about the plain 10 m/s
        // asserted below.
        Assert.InRange(Player.position.z, 19f, 26f);
        // The progress slider's value is the player's z itself, with no scaling.
        Assert.Equal(Player.position.z, Get<Slider>("Canvas/Progress/Slider").value, 2);
        float enemyZ = Find("EnemyBoat_2").transform.position.z;
        Assert.InRange(enemyZ, 9f, 11f);
        // Enemy icons map z over a 100 m track onto x from -200 to 200. For example, z 10 gives
        // -200 + 400 * 10 / 100 = -160.
        Assert.Equal(-200f + 400f * enemyZ / 100f, Find("Canvas/Progress/Track/EnemyIcon_2").transform.localPosition.x, 0);
    }

    // ---- 28. Boat control ----

    [Fact]
    public void KeysSteerAndPaddleWithQuickBoostCollisionPenaltyAndStun()
    {
        StartRace();
        ToGo();
        Rigidbody body = Get<Rigidbody>("PlayerBoat"), enemyBody = Get<Rigidbody>("EnemyBoat_1");
        AudioSource sound = Get<AudioSource>("PlayerBoat");
        float energy = Energy.CurrentEnergy;

        // Holding A turns the boat left: the right paddler paddles, the left one idles, and the
        // Paddle clip plays.
        Hold(A);
        Harness.Wait(0.2f);
        Assert.True(Player.forward.x < -0.2f && Player.position.x < 0f);
        Assert.True(Get<Animator>("PlayerBoat/PaddlerRight").GetBool("IsPaddling"));
        Assert.True(Get<Animator>("PlayerBoat/PaddlerLeft").GetBool("IsIdle"));
        Assert.True(sound.isPlaying);
        Assert.Equal("Paddle", sound.clip.name);
        // Turning left into EnemyBoat_1: the collision costs 20 energy and pushes the enemy away.
        Assert.True(RunUntil(() => Energy.CurrentEnergy < energy - 15f, 1f));
        // After the collision, the enemy must be moving further left within 0.1 s.
        Assert.True(RunUntil(() => enemyBody.velocity.x < -0.5f, 0.1f));
        Release(A);

        Hold(D); // long after the left press: plain speed
        Harness.Wait(0.1f);
        // A single paddle key pressed long after the other gives the plain speed of 10.
        Assert.Equal(10f, body.velocity.magnitude, 1);
        Release(D);
        // D was just released, so pressing A within 0.3 s of it gives the quick boost. Speed rises
        // to 15, the PaddleFast clip plays and the left paddler's IsPaddlingFast is set.
        Hold(A); // within 0.3 s of the right press: the quick boost
        Harness.Wait(0.1f);
        Assert.Equal(15f, body.velocity.magnitude, 1);
        Assert.Equal("PaddleFast", sound.clip.name);
        Assert.True(Get<Animator>("PlayerBoat/PaddlerLeft").GetBool("IsPaddlingFast"));
        Release(A);

        // During the 1 s stun the boat stays in place even with keys held, shows StunStars and
        // plays no sound. After 1.3 s the stars are gone and the boat has moved more than 1 m.
        Get<BoatController>("PlayerBoat").StunBoat(1f);
        Hold(A, D);
        Vector3 stunnedAt = Player.position;
        Harness.Wait(0.9f);
        Assert.Equal(stunnedAt, Player.position);
        Assert.NotNull(Find("PlayerBoat/StunStars(Clone)"));
        Assert.False(sound.isPlaying);
        Harness.Wait(0.4f);
        Assert.Null(Find("PlayerBoat/StunStars(Clone)"));
        Assert.True((Player.position - stunnedAt).magnitude > 1f);
        Release(A, D);

        // At rest with no key held, a push from behind carries the boat on until the water stops it.
        Get<BoatController>("PlayerBoat").StunBoat(0.1f);
        Harness.Wait(0.2f);
        // Placing EnemyBoat_1 4.5 m behind the resting player makes the physics overlap push the
        // player forward.
        Find("EnemyBoat_1").transform.position = Player.position - new Vector3(0f, 0f, 4.5f);
        float restZ = Player.position.z;
        Harness.Wait(1f);
        // With no key held, the push must carry the boat between 2 and 5 m within one second.
        Assert.InRange(Player.position.z - restZ, 2f, 5f);
    }

    // ---- 29. Energy and booster ----

    [Fact]
    public void EnergyRefillsToHundredAndBoosterDrainsItWithCooldown()
    {
        StartRace();
        ToGo();
        SkillController skills = Get<SkillController>("SkillController");
        UnityEngine.Object.Destroy(Find("World/MysteryBoxes/Box_1")); // its skill could refill the energy
        Hold(A, D);
        float start = Energy.CurrentEnergy;
        Harness.Wait(0.5f);
        // Half a second of regeneration adds 1.5, which is 3 energy a second.
        Assert.Equal(start + 1.5f, Energy.CurrentEnergy, 1);
        // Starting from 99.5, regeneration stops at 100 instead of passing it.
        Energy.SetEnergy(99.5f);
        Harness.Wait(0.5f);
        Assert.Equal(100f, Energy.CurrentEnergy);

        // LeftShift starts the booster, spawns its VFX and shows a 5 s cooldown. While it runs,
        // the boat reaches 25 m/s.
        Harness.Do("key LeftShift");
        Assert.True(skills.IsBoosterActive);
        Assert.NotNull(Find("BoosterVFX(Clone)"));
        Assert.Equal("5", Text("Canvas/Skills/Boost/Cooldown/Time"));
        Harness.Wait(0.5f);
        Assert.Equal(25f, Get<Rigidbody>("PlayerBoat").velocity.magnitude, 1);
        Release(A, D);
        Harness.Wait(0.5f);
        Assert.InRange(Energy.CurrentEnergy, 74f, 77f); // 25 a second drained, 1 regenerated
        // After about one second of cooldown, the label has counted down to 4.
        Assert.Equal("4", Text("Canvas/Skills/Boost/Cooldown/Time"));
        Harness.Do("key LeftShift"); // no toggling off during the cooldown
        Assert.True(skills.IsBoosterActive);

        // Draining about 75 energy at 25 a second takes about 3 s, so the booster must switch
        // itself off within 3.5 s. By then the energy is near zero.
        Assert.True(RunUntil(() => !skills.IsBoosterActive, 3.5f));
        Assert.Null(Find("BoosterVFX(Clone)"));
        Assert.InRange(Energy.CurrentEnergy, 0f, 0.1f);
        // With the energy empty, LeftShift does not restart the booster.
        Harness.Do("key LeftShift");
        Assert.False(skills.IsBoosterActive);
        // Once the cooldown panel has gone, LeftShift is accepted again and the cooldown restarts
        // at 5.
        Assert.True(RunUntil(() => Find("Canvas/Skills/Boost/Cooldown") == null, 2f));
        Harness.Do("key LeftShift");
        Assert.Equal("5", Text("Canvas/Skills/Boost/Cooldown/Time"));
    }

    // ---- 30. Shield ----

    [Fact]
    public void ShieldUsesAChargeHasACooldownAndDestroysThrowsThatMeetIt()
    {
        StartRace();
        ToGo();
        // Raising the shield uses a charge: the count drops from x2 to x1, a visual tagged
        // ShieldVisual appears and a 6 s cooldown starts.
        Harness.Do("key E");
        Assert.Equal("x1", Text("Canvas/Skills/Shield/Count"));
        GameObject visual = Find("PlayerBoat/ShieldVisual(Clone)");
        Assert.Equal("ShieldVisual", visual.tag);
        Assert.Equal("6", Text("Canvas/Skills/Shield/Cooldown/Time"));
        // A second E during the cooldown does not use another charge.
        Harness.Do("key E");
        Assert.Equal("x1", Text("Canvas/Skills/Shield/Count"));
        // The shield visual lasts less than 3 s.
        Harness.Wait(3f);
        Assert.Null(Find("PlayerBoat/ShieldVisual(Clone)"));

        Assert.True(RunUntil(() => Find("Canvas/Skills/Shield/Cooldown") == null, 3.2f));
        // After the cooldown, a third use spends the last charge and the count shows x0.
        Harness.Do("key E");
        Assert.Equal("x0", Text("Canvas/Skills/Shield/Count"));
        Assert.NotNull(Find("PlayerBoat/ShieldVisual(Clone)"));
        // The enemies throw 12 s after the scene starts; the raised shield destroys both throws.
        bool thrown = false, warned = false;
        // Logs returns the messages written while its action runs. The flags latch, and the
        // callback returns false, so the loop always runs the full 2.5 s.
        List<string> log = Logs(() => RunUntil(() =>
        {
            thrown |= GameObject.FindGameObjectsWithTag("Throwable").Length > 0;
            warned |= Find("Canvas/EnemyIsComing(Clone)") != null;
            return false;
        }, 2.5f));
        Assert.True(thrown && warned);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Throwable"));
        // One log message ends with this text for each of the two throws destroyed by the shield.
        Assert.Equal(2, log.Count(m => m.EndsWith("dihancurkan setelah menabrak Shield Visual MUSUH!")));
        Harness.Wait(0.3f);
        Assert.Null(Find("Canvas/EnemyIsComing(Clone)"));
    }

    // ---- 31. Throwing ----

    [Fact]
    public void SpaceThrowsTheHeldItemWhichHomesOnAnEnemyAndStunsIt()
    {
        StartRace();
        ToGo();
        ThrowLauncher launcher = Get<ThrowLauncher>("PlayerBoat");
        // AddItem with the rock prefab gives the player one throw. The short wait lets the skill
        // UI show the count and the RockIcon sprite.
        launcher.AddItem(launcher.rockPrefab);
        Harness.Wait(0.05f);
        Assert.Equal("x1", Text("Canvas/Skills/Throw/Count"));
        Assert.Equal("RockIcon", Get<Image>("Canvas/Skills/Throw/ItemImage").sprite.name);

        // Throwing clears the count, starts a 3 s cooldown and resets the item image to NoItem.
        Harness.Do("key Space");
        Assert.Equal("", Text("Canvas/Skills/Throw/Count"));
        Assert.Equal("3", Text("Canvas/Skills/Throw/Cooldown/Time"));
        Assert.Equal("NoItem", Get<Image>("Canvas/Skills/Throw/ItemImage").sprite.name);
        // The rock homes on EnemyBoat_1 and stuns it within half a second.
        Assert.True(RunUntil(() => Find("EnemyBoat_1/StunStars(Clone)") != null, 0.5f));
        Transform hit = Find("EnemyBoat_1").transform, other = Find("EnemyBoat_2").transform;
        float hitZ = hit.position.z, otherZ = other.position.z;
        // While EnemyBoat_1 is stunned, its z stays the same and EnemyBoat_2 goes on more than 8
        // m. About 2.2 s after the hit, the stun is over and EnemyBoat_1 moves again.
        Harness.Wait(1.8f);
        Assert.Equal(hitZ, hit.position.z);
        Assert.True(other.position.z > otherZ + 8f);
        Harness.Wait(0.4f);
        Assert.Null(Find("EnemyBoat_1/StunStars(Clone)"));
        Assert.True(hit.position.z > hitZ);
    }

    [Theory]
    [InlineData("Rock", 40f, 2f)]
    public void AThrowAtThePlayerTakesItsShareOfEnergyAndStunsByType(string type, float share, float stun)
    {
        StartRace();
        ToGo();
        Energy.SetEnergy(100f);
        Hold(A, D);
        // As EnemyThrowLauncher launches: from behind, seeking the Player tag.
        GameObject prefab = (GameObject)typeof(ThrowLauncher).GetField(type.ToLower() + "Prefab").GetValue(Get<ThrowLauncher>("PlayerBoat"));
        // The throw is placed 25 m behind the player and 0.5 m up.
        GameObject thrown = UnityEngine.Object.Instantiate(prefab, Player.position + new Vector3(0f, 0.5f, -25f), Quaternion.identity);
        thrown.GetComponent<ThrowableObject>().launcherObject = Find("EnemyBoat_1");
        // Launch gets a zero vector and the single target tag "Player". launcherObject is set
        // first, so the throw counts as coming from EnemyBoat_1.
        thrown.GetComponent<ThrowableObject>().Launch(Vector3.zero, new List<string> { "Player" });
        Assert.True(RunUntil(() => Find("Canvas/EnemyIsComing(Clone)") != null, 0.25f));
        // Unity's overloaded null check turns true once the thrown object is destroyed on hitting
        // the player.
        Assert.True(RunUntil(() => thrown == null, 1f));
        // For a Rock, 100 minus a share of 40 leaves 60 energy.
        Assert.Equal(100f - share, Energy.CurrentEnergy, 0);

        Vector3 hitAt = Player.position;
        // With a stun, the check comes 0.1 s before it ends and the boat must not have moved. With
        // no stun, the boat must have moved after 0.2 s.
        Harness.Wait(stun > 0f ? stun - 0.1f : 0.2f);
        Assert.Equal(stun > 0f, Player.position == hitAt);
        Harness.Wait(0.4f);
        // After the stun ends, the held keys carry the boat more than 1 m forward.
        Assert.True(Player.position.z > hitAt.z + 1f);
        Assert.Null(Find("Canvas/EnemyIsComing(Clone)"));
        Release(A, D);
    }

    // ---- 32. Mystery box ----

    [Fact]
    public void MysteryBoxesGiveThePlayerOrAnEnemyASkillAndVanish()
    {
        StartRace();
        // Each box is limited to one skill, so what it grants does not depend on chance.
        Get<MysteryBox>("World/MysteryBoxes/Box_1").possibleSkills = new[] { MysteryBox.SkillType.ThrowBonus };
        Get<MysteryBox>("World/MysteryBoxes/Box_2").possibleSkills = new[] { MysteryBox.SkillType.ShieldBonus };
        Get<MysteryBox>("World/MysteryBoxes/Box_3").possibleSkills = new[] { MysteryBox.SkillType.ThrowBonus };
        EnemyAIController enemy = Get<EnemyAIController>("EnemyBoat_1");
        ToGo();
        Hold(A, D);
        // Box_1 disappears when collected, and the player's throw count shows x1.
        Assert.True(RunUntil(() => Find("World/MysteryBoxes/Box_1") == null, 3.5f));
        Assert.Equal("x1", Text("Canvas/Skills/Throw/Count"));
        Release(A, D);
        Get<Rigidbody>("PlayerBoat").velocity = Vector3.zero; // the boat waits by Box_1, not drifting on
        // Box_2 lies 3 m off EnemyBoat_1's line: the enemy steers to it.
        Assert.True(RunUntil(() => Find("World/MysteryBoxes/Box_2") == null, 8f));
        // EnemyBoat_1 ends with 2 shield charges, while the player's shield count stays at x2.
        Assert.Equal(2, enemy.currentShieldCharges);
        Assert.Equal("x2", Text("Canvas/Skills/Shield/Count"));
        // EnemyBoat_2 takes Box_3's item and throws it as its next throw.
        Assert.Contains(Logs(() => Harness.Wait(20f)), m => m.StartsWith("Log: [EnemyBoat_2]: Musuh menggunakan Throw Skill"));
    }

    // ---- 33. Enemy AI ----

    [Fact]
    public void EnemiesSteerToTheEndPointBoostShieldThrowAndTheFirstAcrossStops()
    {
        StartRace();
        ToGo();
        Transform e1 = Find("EnemyBoat_1").transform, e2 = Find("EnemyBoat_2").transform, first = null;
        float fastest = 0f, last1 = 0f, last2 = 0f;
        bool shielded = false, threw = false;
        RunUntil(() =>
        {
            // Each step's gain in z is multiplied by 60 to give a speed. For example, a gain of
            // 0.2 m in one step gives 12, which passes the check of more than 10.
            fastest = Mathf.Max(fastest, Mathf.Max(e1.position.z - last1, e2.position.z - last2) * 60f);
            (last1, last2) = (e1.position.z, e2.position.z);
            shielded |= new[] { "EnemyBoat_1", "EnemyBoat_2" }.Any(e => Find(e + "/EnemyShieldVisual(Clone)")?.tag == "ShieldVisual");
            // A throw counts only if its launcher is tagged EnemyAI, so player throws are ignored.
            threw |= GameObject.FindGameObjectsWithTag("Throwable").Any(t => t.GetComponent<ThrowableObject>().launcherObject.CompareTag("EnemyAI"));
            // Because the assignment uses ??=, the first enemy seen at z 100 or more is kept for
            // the rest of the run.
            first ??= e1.position.z >= 100f ? e1 : e2.position.z >= 100f ? e2 : null;
            return false;
        }, 20f);
        Assert.True(fastest > 10f, "a boost at 12 m/s");
        Assert.True(shielded && threw);
        // The first across is stopped on the line, which it reached heading for the EndPoint.
        Assert.True(first.GetComponent<EnemyAIController>().hasFinished);
        Assert.InRange(first.position.z, 100f, 100.2f);
        Assert.InRange(first.position.x, -1f, 1f);
        // The player never paddles in this test, so its z stays at 0.
        Assert.Equal(0f, Player.position.z, 1);
    }

    // ---- 34. Finish: first across decides ----

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void FirstAcrossDecidesRewardsReachTheServerAndTheFinishReturnsToMainMenu(bool paddleFromGo)
    {
        int id = StartRace();
        ToGo();
        // When the player is meant to lose, the test waits for an enemy to cross z 100 before
        // paddling.
        if (!paddleFromGo)
            Assert.True(RunUntil(() => Find("EnemyBoat_1").transform.position.z >= 100f || Find("EnemyBoat_2").transform.position.z >= 100f, 20f));
        Hold(A, D);
        Assert.True(RunUntil(() => Find("Canvas/FinishPanel/Panel") != null, 25f));
        Release(A, D);
        string result = paddleFromGo ? "Win" : "Lose";
        Assert.Equal(result + "TextEN", Get<Image>("Canvas/FinishPanel/Panel/ResultText").sprite.name);
        Assert.Equal(result + "Background", Get<Image>("Canvas/FinishPanel/Panel/Background").sprite.name);
        Assert.Equal(paddleFromGo, Find("Canvas/FinishPanel/Panel/Confetti") != null);
        AudioSource sound = Get<AudioSource>("Canvas/FinishPanel");
        Assert.True(sound.isPlaying);
        Assert.Equal(paddleFromGo ? "WinFanfare" : "LoseTrombone", sound.clip.name);
        // Thousands separators are removed before parsing, so a value such as "1,100" reads as
        // 1100.
        int coins = int.Parse(Text("Canvas/FinishPanel/Panel/CoinBox/Value").Replace(",", ""));
        int score = int.Parse(Text("Canvas/FinishPanel/Panel/ScoreBox/Value").Replace(",", ""));
        if (paddleFromGo) Assert.InRange(coins, 1100, 2000);
        else Assert.Equal(500, coins);
        Assert.InRange(score, paddleFromGo ? 630 : 0, paddleFromGo ? 710 : 0); // 800 (win) or 100, less 10 a second
        // The tap prompt is absent at first and appears within 3.1 s.
        Assert.Null(Find("Canvas/FinishPanel/Panel/TapText"));

        Harness.Wait(3.1f);
        // The server profile and Scenes.Data both end at the starting 500 coins plus the reward.
        // The server's high_score equals the score shown.
        Assert.Equal(500 + coins, Profile(id).GetProperty("coin").GetInt32());
        Assert.Equal(score, Profile(id).GetProperty("high_score").GetInt32());
        Assert.Equal(500 + coins, Scenes.Data.coin);
        Assert.Equal("Tap anywhere to continue...", Text("Canvas/FinishPanel/Panel/TapText"));
        Assert.StartsWith("Returning to Lobby in: ", Text("Canvas/FinishPanel/Panel/ReturnCountdown"));
        // A win leaves by tapping Mouse0. A loss waits out the "Returning to Lobby" countdown, and
        // both paths end in MainMenu.
        if (paddleFromGo) Harness.Do("key Mouse0");
        else Harness.Wait(6.1f);
        Assert.Equal("MainMenu", Scene);
    }

    [Fact]
    public void AWinWithNoEnemyLeftOnTheTrackHasNoLeadBonus()
    {
        StartRace();
        ToGo();
        // Both enemies are destroyed, so the player is always first across and no enemy is left to
        // measure a lead against.
        UnityEngine.Object.Destroy(Find("EnemyBoat_1"));
        UnityEngine.Object.Destroy(Find("EnemyBoat_2"));
        Hold(A, D);
        Assert.True(RunUntil(() => Find("Canvas/FinishPanel/Panel") != null, 15f));
        Release(A, D);
        // 750 for the win and 10 a second in the lead; no enemy, no lead distance.
        Assert.InRange(int.Parse(Text("Canvas/FinishPanel/Panel/CoinBox/Value").Replace(",", "")), 750, 900);
    }

    [Theory]
    [InlineData(true, 20.04f, 12.4f, 3.2f, 922, 600)]
    [InlineData(false, 30.26f, 12.4f, 0f, 500, 0)]
    public void RewardSystemSumsWinAndLoseRewards(bool win, float duration, float leading, float lead, int coins, int score)
    {
        StartRace();
        RewardSystem rewards = Get<RewardSystem>("RewardSystem");
        // RewardSystem is called directly with fixed metrics. For the win: 750 + 10 * 12.4 = 874
        // coins, and the remaining 48 come from the 3.2 m lead. The score is 800 - 10 * 20.04 =
        // 599.6, shown as 600. For the loss: 100 - 302.6 is negative, so the score shown is 0, and
        // the coins are a flat 500.
        rewards.CalculateAndDisplayReward(new RewardSystem.RaceMetrics
            { isWin = win, raceDuration = duration, leadingDuration = leading, finalLeadDistance = lead });
        // Both texts use the "N0" format, so the expected values are formatted the same way.
        Assert.Equal(coins.ToString("N0"), rewards.coinText.text);
        Assert.Equal(score.ToString("N0"), rewards.scoreText.text);
    }

    // ---- 35. Dance ----

    [Fact]
    public void LeadersDanceAndADanceButtonSetsThePlayersDanceAndHidesTheButtons()
    {
        StartRace();
        ToGo();
        Animator player = Get<Animator>("PlayerBoat/Character"), enemy = Get<Animator>("EnemyBoat_1/Character");
        Hold(A, D);
        Harness.Wait(1f);
        Release(A, D);
        // After a second in the lead, the player dances with DanceSelector 0 and the enemy does
        // not.
        Assert.True(player.GetBool("IsDancing"));
        Assert.Equal(0f, player.GetFloat("DanceSelector"));
        Assert.False(enemy.GetBool("IsDancing"));
        // Dance_2 sets the player's DanceSelector to 2, and the dance buttons hide within 0.5 s.
        Assert.Equal("clicked", Harness.Do("click Canvas/DanceButtons/Dance_2"));
        Assert.Equal(2f, player.GetFloat("DanceSelector"));
        Harness.Wait(0.5f);
        Assert.Null(Find("Canvas/DanceButtons"));

        // Idle, the player is overtaken: the enemies lead and dance.
        Animator other = Get<Animator>("EnemyBoat_2/Character");
        // Left idle, the player is overtaken and stops dancing. A leading enemy then dances with a
        // selector between 1 and 3.
        Assert.True(RunUntil(() => !player.GetBool("IsDancing"), 4f));
        Assert.True(enemy.GetBool("IsDancing") || other.GetBool("IsDancing"));
        Assert.InRange((enemy.GetBool("IsDancing") ? enemy : other).GetFloat("DanceSelector"), 1f, 3f);
        Hold(A, D);
        // Once the player paddles back into the lead, the buttons return and the player dances
        // again.
        Assert.True(RunUntil(() => Find("Canvas/DanceButtons") != null, 2f));
        Assert.True(player.GetBool("IsDancing"));
        Release(A, D);
    }

    // ---- 36. Camera ----

    [Fact]
    public void CCyclesTheFourCameraPresetsWhileTheCameraFollows()
    {
        StartRace();
        // The status starts at (1/4), and four presses of C cycle back to it.
        Assert.Equal("(1/4)", Text("Canvas/CameraStatus"));
        foreach (string status in new[] { "(2/4)", "(3/4)", "(4/4)", "(1/4)" })
        {
            Harness.Do("key C");
            Assert.Equal(status, Text("Canvas/CameraStatus"));
        }
        ToGo();
        Hold(A, D);
        Harness.Wait(3f);
        Release(A, D);
        Harness.Wait(4f);
        Transform camera = Find("MainCamera").transform;
        // In the first preset, the camera follows 6 m above the boat and 14.21 m behind it,
        // looking forward.
        Vector3 offset = camera.position - Player.position;
        Assert.Equal(6f, offset.y, 0);
        Assert.Equal(-14.21f, offset.z, 0);
        Assert.True(camera.forward.z > 0.8f);

        // Top-down: straight above the boat the camera keeps its heading when the boat shifts a little.
        Harness.Do("key C");
        Harness.Wait(3f);
        Player.position += new Vector3(0.05f, 0f, 0f);
        Harness.Wait(1f);
        // In the top-down view, the camera's up vector still points along +z after the small
        // sideways shift.
        Assert.True((camera.rotation * Vector3.up).z > 0.99f);
    }

    // ---- 37. Endless track ----

    [Fact]
    public void EnteringASegmentSpawnsOneNextSegmentAtItsSpawnPoint()
    {
        StartRace();
        ToGo();
        Hold(A, D);
        // Only root objects named Segment(Clone) count, so the scene's own Segment_0 is excluded.
        Func<GameObject[]> spawned = () => EngineHost.Roots.Where(r => r.name == "Segment(Clone)").ToArray();
        var spawnedAtZ = new List<float>();
        RunUntil(() =>
        {
            // The player's z is recorded each time a new segment appears. The loop stops after the
            // second one.
            if (spawned().Length > spawnedAtZ.Count) spawnedAtZ.Add(Player.position.z);
            return spawnedAtZ.Count == 2;
        }, 12f);
        // Segment_0's trigger starts at z 20 and the clone's at z 80; the boat reaches 2 m ahead of its centre.
        Assert.Equal(2, spawnedAtZ.Count);
        Assert.InRange(spawnedAtZ[0], 18f, 18.3f);
        Assert.InRange(spawnedAtZ[1], 78f, 78.3f);
        // The first clone is placed at z 80 and the second at z 140, 60 m further on.
        Assert.Equal(new Vector3(0f, 0f, 80f), spawned()[0].transform.position);
        Assert.Equal(new Vector3(0f, 0f, 140f), spawned()[1].transform.position);
        Release(A, D);
    }

    // ---- 26. In-race shop ----

    [Fact]
    public void InRaceShopConfirmsPaysOnTheServerAndGrantsUntilCoinRunsShort()
    {
        int id = StartRace();
        SkillController skills = Get<SkillController>("SkillController");
        // Buy opens the item, confirms it and waits for the coin balance to reach its expected
        // value. It then checks the success message.
        void Buy(string button, int coinAfter)
        {
            Assert.Equal("clicked", Harness.Do("click Canvas/SkillShop/" + button));
            Harness.Do("click Canvas/SkillPopup/Panel/Confirmation/Confirm");
            Assert.True(RunUntil(() => Scenes.Data.coin == coinAfter, 5f));
            EngineHost.Step(); // the skill UI shows the grant in its next Update
            Assert.Equal("Purchase successful!", Text("Canvas/SkillPopup/Panel/Message"));
        }
        Harness.Do("click Canvas/SkillShop/BuyEnergy");
        Assert.Equal("Are you sure you want to purchase this item?", Text("Canvas/SkillPopup/Panel/Message"));
        Assert.Equal("Energy Full (100 Coin)", Text("Canvas/SkillPopup/Panel/ItemDetail"));
        // Cancelling leaves the server balance at 500 and the energy at its starting 50.
        Harness.Do("click Canvas/SkillPopup/Panel/Confirmation/Cancel");
        Harness.Wait(0.3f);
        Assert.Equal(500, Profile(id).GetProperty("coin").GetInt32());
        Assert.Equal(50f, Energy.CurrentEnergy);

        // The prices follow from the balances: energy costs 100 (500 to 400), a shield 50 (to 350,
        // with charges going from 2 to 3), a throw 150 (to 200) and energy again 100 (to 100).
        Buy("BuyEnergy", 400);
        Assert.Equal(100f, Energy.CurrentEnergy);
        Buy("BuyShield", 350);
        Assert.Equal(3, skills.currentShieldCharges);
        Buy("BuyThrow", 200);
        Assert.Equal("x1", Text("Canvas/Skills/Throw/Count"));
        Buy("BuyEnergy", 100);
        Assert.Equal(100, Profile(id).GetProperty("coin").GetInt32());

        // A 150-coin throw with only 100 coins shows "Insufficient balance." with no Confirmation
        // panel. The balance and the throw count stay the same.
        Harness.Do("click Canvas/SkillShop/BuyThrow");
        Assert.Equal("Insufficient balance.", Text("Canvas/SkillPopup/Panel/Message"));
        Assert.Null(Find("Canvas/SkillPopup/Panel/Confirmation"));
        Harness.Wait(0.3f);
        Assert.Equal(100, Profile(id).GetProperty("coin").GetInt32());
        Assert.Equal("x1", Text("Canvas/Skills/Throw/Count"));
    }

    // ---- 12. FeedbackPopupSkill ----

    [Fact]
    public void SkillPopupReportsTheAnswerAndItsNoticeHidesAfterTheDuration()
    {
        StartRace();
        FeedbackPopupSkill popup = Get<FeedbackPopupSkill>("Canvas/SkillPopup");
        var answers = new List<bool>();
        foreach (string button in new[] { "Confirm", "Cancel" })
        {
            // Passing answers.Add as the callback records true for Confirm and false for Cancel.
            // Each answer also closes the panel.
            popup.ShowConfirmation("Sure?", "Item (1 Coin)", answers.Add);
            Assert.Equal("Item (1 Coin)", Text("Canvas/SkillPopup/Panel/ItemDetail"));
            Harness.Do("click Canvas/SkillPopup/Panel/Confirmation/" + button);
            Assert.Null(Find("Canvas/SkillPopup/Panel"));
        }
        Assert.Equal(new[] { true, false }, answers);

        // A notification clears the item detail and shows no buttons. The message lasts between
        // 1.9 and 2.1 s.
        popup.ShowNotification("Hello");
        Assert.Equal("", Text("Canvas/SkillPopup/Panel/ItemDetail"));
        Assert.Null(Find("Canvas/SkillPopup/Panel/Confirmation"));
        Harness.Wait(1.9f);
        Assert.Equal("Hello", Text("Canvas/SkillPopup/Panel/Message"));
        Harness.Wait(0.2f);
        Assert.Null(Find("Canvas/SkillPopup/Panel"));

        // A confirmation opened during a notice is not closed by the notice's timer.
        popup.ShowNotification("Hello");
        Harness.Wait(1f);
        // The confirmation opens one second into the notice. It is still open 2.5 s after the
        // notice began, past the point where the notice would have closed.
        popup.ShowConfirmation("Sure?", "Item", answers.Add);
        Harness.Wait(1.5f);
        Assert.NotNull(Find("Canvas/SkillPopup/Panel/Confirmation"));
    }
}
