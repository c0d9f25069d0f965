/*
 * Plays the StoryMode scene with Harness input commands and checks movement, jumping, the camera
 * and the cutscene flow through the player, its animator and the cutscene manager. Every test
 * first calls Story, which launches the game and switches scene. It also fills the three fields
 * and, unless asked not to, waits for the intro's skip button and skips the intro. Distances are
 * checked as speed times input time, within a small tolerance.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Harness;

/// <summary>Jobs 38-39 (issue 10): StoryMode as the example host builds it.</summary>
public class StoryTests
{
    CharacterMovement player;
    Animator anim;
    VideoCutsceneManager cutscenes;

    Vector3 Pos => player.transform.position;

    void Story(bool skipIntro = true)
    {
        Harness.Launch();
        Assert.Equal("scene StoryMode", Harness.Do("scene StoryMode"));
        player = Get<CharacterMovement>("Player");
        anim = player.animator;
        cutscenes = Get<VideoCutsceneManager>("CutsceneManager");
        if (!skipIntro) return;
        // 3.1 seconds is past the moment the skip button appears, which the intro test places
        // between 2.3 and 2.6 seconds.
        Harness.Wait(3.1f);
        Assert.Equal("clicked", Harness.Do("click Canvas/VideoPanel/SkipButton"));
        Harness.Wait(0.2f);
    }

    [Fact]
    public void Job38_JoystickAndKeysWalkRunJumpAndCameraTurns()
    {
        Story();
        float z = Pos.z;
        Harness.Do("drag Canvas/Joystick 0 50 1");
        Assert.InRange(Pos.z - z, 2.8f, 3.2f);               // half deflection walks at 3 m/s
        z = Pos.z;
        Harness.Do("key W 0.5");
        Assert.InRange(Pos.z - z, 2.8f, 3.2f);               // a key runs at 6 m/s
        // Once the input is released, neither walking nor running stays set.
        Assert.False(anim.GetBool("IsWalking") || anim.GetBool("IsRunning"));

        Harness.Do("key Space");
        Harness.Wait(0.2f);
        // The player is above 1.5 at 0.2 s and falling at 0.7 s. After 1.8 s it is back on the
        // ground near height 1, with falling cleared.
        Assert.True(anim.IsTriggerSet("Jump"));
        Assert.True(Pos.y > 1.5f);
        Harness.Wait(0.5f);
        Assert.True(anim.GetBool("IsFalling"));
        Harness.Wait(1.1f);
        Assert.InRange(Pos.y, 0.95f, 1.05f);
        Assert.False(anim.GetBool("IsFalling"));

        Harness.Do("drag Canvas/CameraTouch 300 0");         // 300 px x 0.1 = 30 degrees of yaw
        Harness.Wait(1f);
        Assert.InRange(player.cam.eulerAngles.y, 28f, 32f);
        Vector3 before = Pos;
        Harness.Do("key W 0.5");
        Vector3 moved = Pos - before;
        // Atan2 of the x and z offsets gives the travel heading, so W must move about 30 degrees
        // off the z axis, following the turned camera.
        Assert.InRange(Mathf.Atan2(moved.x, moved.z) * Mathf.Rad2Deg, 27f, 33f);
    }

    [Fact]
    public void Job39_IntroAreasAndVideosThenGamePlayAndStoryMarkedDone()
    {
        Story(skipIntro: false);
        Assert.False(player.canMove);
        Harness.Do("key W 0.5");
        Assert.Equal(0f, Pos.z, 2);                          // no walking during the intro
        Harness.Wait(2.3f);
        Assert.StartsWith("no active object", Harness.Do("show Canvas/VideoPanel/SkipButton"));
        Harness.Do("key Space");                             // too early to skip
        Assert.Contains("active=True", Harness.Do("show Canvas/VideoPanel"));
        Harness.Wait(0.3f);
        Assert.Contains("active=True", Harness.Do("show Canvas/VideoPanel/SkipButton"));
        Harness.Do("key Space");
        Assert.StartsWith("no active object", Harness.Do("show Canvas/VideoPanel"));
        Assert.True(player.canMove);

        Harness.Do("key W 1");                               // into Area1
        Assert.Contains("Dermaga", Harness.Do("show Canvas/Indicator/Message"));
        Harness.Do("key E");
        Assert.False(player.canMove);
        Assert.StartsWith("no active object", Harness.Do("show Canvas/Indicator"));
        Harness.Wait(6.1f);                                  // plays to its end
        Assert.True(player.canMove);
        Assert.Null(Find("Area1"));
        // Finishing the first video removes Area1 and marks that video as watched.
        Assert.True(cutscenes.daftarVideo[0].sudahTonton);

        Harness.Do("key W 1.4");                             // into Area2
        Assert.Contains("Pasar", Harness.Do("show Canvas/Indicator/Message"));
        Assert.Equal("clicked", Harness.Do("click Canvas/Indicator/WatchButton"));
        Harness.Wait(3.1f);
        Assert.Equal("clicked", Harness.Do("click Canvas/VideoPanel/SkipButton"));
        // Right after the last video is skipped the scene is still StoryMode; GamePlay loads a
        // further 1.6 seconds later.
        Assert.Equal("StoryMode", Scene);
        Assert.Equal(0, PlayerPrefs.GetInt("SudahStoryMode"));   // done only once the race is reached
        Harness.Wait(1.6f);
        Assert.Equal("GamePlay", Scene);

        Assert.Equal(1, PlayerPrefs.GetInt("SudahStoryMode"));
        Harness.Do("scene MainMenu");                        // Play no longer sends this player to the story
        Assert.Equal("clicked", Harness.Do("click Canvas/MainPanel/Play"));
        Harness.Wait(0.1f);
        Assert.Equal("MainMenu", Scene);
    }

    [Theory]
    [InlineData(76f, true, 6f)]
    public void RunsOnlyPastThreeQuartersOfTheStick(float dy, bool runs, float speed)
    {
        // A 50 px drag is half deflection, so the full radius is 100 px and 76 px is just past
        // three quarters. Running at 6 m/s for 0.5 s gives 3 m, plus or minus 0.15.
        Story();
        GameObject stick = Find("Canvas/Joystick");
        float z = Pos.z;
        UIHost.PointerDown(stick, Vector2.zero);
        UIHost.Drag(stick, new Vector2(0f, dy));
        Harness.Wait(0.5f);
        Assert.Equal(runs, anim.GetBool("IsRunning"));
        Assert.Equal(!runs, anim.GetBool("IsWalking"));
        Assert.InRange(Pos.z - z, speed * 0.5f - 0.15f, speed * 0.5f + 0.15f);
        UIHost.PointerUp(stick, new Vector2(0f, dy));
    }

    [Theory]
    [InlineData(0.1f, true)]
    [InlineData(0.3f, false)]
    public void JumpAcceptedOnlyWithinCoyoteTimeAfterLeavingGround(float afterLeaving, bool jumps)
    {
        Story();
        // Placing the player past the floor's edge starts a fall. A jump 0.1 s later is accepted,
        // and one 0.3 s later is refused.
        player.transform.position = new Vector3(31f, 1f, 0f);  // past the floor's edge
        Harness.Wait(afterLeaving);
        Harness.Do("key Space");
        Assert.Equal(jumps, anim.IsTriggerSet("Jump"));
        if (!jumps) return;
        // Clearing the trigger makes the next check see only a new jump.
        anim.ResetTrigger("Jump");
        Harness.Do("key Space");                             // no second jump in the same window
        Assert.False(anim.IsTriggerSet("Jump"));
    }

    [Fact]
    public void WatchedVideoCountsOnceEvenWhenItsAreaComesBack()
    {
        Story();
        Harness.Do("key W 1");
        Harness.Do("key E");
        Harness.Wait(6.1f);
        GameObject area1 = cutscenes.daftarVideo[0].triggerObject;
        Assert.False(area1.activeSelf);

        // Re-enabling the watched Area1 lets its video play again, but the extra 2 seconds pass
        // with no scene change, so the replay does not count. Only the Area2 video then leads to
        // GamePlay.
        area1.SetActive(true);
        Harness.Wait(0.1f);
        Harness.Do("key E");
        Assert.False(player.canMove);
        Harness.Wait(6.1f + 2f);
        Assert.Equal("StoryMode", Scene);

        Harness.Do("key W 1.4");
        Harness.Do("key E");
        Harness.Wait(6.1f + 1.6f);
        Assert.Equal("GamePlay", Scene);
    }
}
