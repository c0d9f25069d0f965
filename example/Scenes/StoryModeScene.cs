using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public static partial class Scenes
{
    /// <summary>
    /// StoryMode: Floor (top at y 0); Player (CharacterController, CharacterMovement, Model with the Animator)
    /// at the origin facing +z; MainCamera (ThirdPersonCamera, yaw 0); Area1 (z 6..10) and Area2 (z 14..18),
    /// trigger boxes straight ahead; Canvas/Joystick, Canvas/CameraTouch (MobileCameraTouch),
    /// Canvas/Indicator/{Message,WatchButton}, Canvas/VideoPanel/{Screen,SkipButton};
    /// CutsceneManager (VideoCutsceneManager, VideoPlayer: Intro 8 s, area videos 6 s, skip after 3 s,
    /// then GamePlay, which holds SudahStoryMode: the story's last step).
    /// </summary>
    static void StoryMode()
    {
        var floor = Kit.Add<BoxCollider>("Floor");
        floor.transform.position = new Vector3(0f, -0.5f, 0f);
        floor.size = new Vector3(60f, 1f, 60f);

        GameObject player = Kit.Obj("Player");
        player.tag = "Player";
        player.transform.position = new Vector3(0f, 1f, 0f);
        player.AddComponent<CharacterController>();
        var movement = player.AddComponent<CharacterMovement>();
        var animator = Kit.Add<Animator>("Model", player.transform);
        animator.runtimeAnimatorController = new RuntimeAnimatorController("PlayerAnimator",
            StoryClip("Idle", 2f), StoryClip("Walk", 1f), StoryClip("Run", 0.7f), StoryClip("Jump", 0.8f), StoryClip("Fall", 1f));
        movement.animator = animator;

        GameObject camObj = Kit.Obj("MainCamera");
        camObj.tag = "MainCamera";
        camObj.AddComponent<Camera>();
        camObj.transform.position = new Vector3(0f, 3f, -5f);
        camObj.transform.rotation = Quaternion.Euler(15f, 0f, 0f);
        var thirdPerson = camObj.AddComponent<ThirdPersonCamera>();
        thirdPerson.target = player.transform;
        movement.cam = camObj.transform;

        Transform canvas = Kit.Obj("Canvas").transform;
        canvas.gameObject.AddComponent<Canvas>();
        Kit.Image("CameraTouch", canvas).gameObject.AddComponent<MobileCameraTouch>().camScript = thirdPerson;
        movement.joystick = Kit.Image("Joystick", canvas).gameObject.AddComponent<Joystick>();
        Kit.Image("Handle", movement.joystick.transform);

        // The manager wires SkipButton and WatchButton itself in Start, so no Inspector click here.
        GameObject indicator = Kit.Obj("Indicator", canvas, false);
        var message = Kit.Text("Message", indicator.transform);
        Button watch = Kit.Button("WatchButton", indicator.transform, null, false);
        GameObject videoPanel = Kit.Obj("VideoPanel", canvas, false);
        Kit.Image("Screen", videoPanel.transform);
        Button skip = Kit.Button("SkipButton", videoPanel.transform, null, false);

        GameObject managerObj = Kit.Obj("CutsceneManager");
        var videoPlayer = managerObj.AddComponent<VideoPlayer>();
        videoPlayer.playOnAwake = false;
        var cutscenes = managerObj.AddComponent<VideoCutsceneManager>();
        cutscenes.globalVideoPlayer = videoPlayer;
        cutscenes.globalVideoPanel = videoPanel;
        cutscenes.indikatorParent = indicator;
        cutscenes.teksKeterangan = message;
        cutscenes.tombolLihatPenjelasan = watch;
        cutscenes.skipButton = skip;
        cutscenes.delaySkip = 3f;
        cutscenes.gunakanIntro = true;
        cutscenes.introClip = VideoClip.Create("Intro", 8);
        cutscenes.playerScript = movement;
        cutscenes.namaSceneTujuan = "GamePlay";
        cutscenes.daftarVideo = new List<VideoCutsceneManager.VideoData>
        {
            StoryArea("Area1", 8f, "Dermaga: tekan E untuk melihat cara mendayung", "Video_Dermaga"),
            StoryArea("Area2", 16f, "Pasar Terapung: tekan E untuk melihat aturan balapan", "Video_Pasar"),
        };
    }

    static AnimationClip StoryClip(string name, float length) => new AnimationClip { name = name, length = length };

    /// <summary>A 4x2x4 trigger box straight ahead of the start at z, with its 6 s video.</summary>
    static VideoCutsceneManager.VideoData StoryArea(string name, float z, string message, string clip)
    {
        var box = Kit.Add<BoxCollider>(name);
        box.isTrigger = true;
        box.transform.position = new Vector3(0f, 1f, z);
        box.size = new Vector3(4f, 2f, 4f);
        return new VideoCutsceneManager.VideoData
        {
            namaArea = name,
            pesanIndikator = message,
            triggerObject = box.gameObject,
            videoClipnya = VideoClip.Create(clip, 6),
        };
    }
}
