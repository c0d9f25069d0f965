/*
 * Plays an optional intro and then one cutscene per trigger area through a single shared
 * VideoPlayer and panel. Each frame while the player can move, it tests the player's collider
 * bounds against every active trigger, shows that area's message and offers the clip through a
 * button or the E key. PlayCutscene freezes the player and starts a timer that allows skipping.
 * Skipping and natural ends both reach FinishSequence, which restores control, marks the area
 * watched and hides its trigger. When the watched count reaches the list size, the target scene
 * loads after a pause.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class VideoCutsceneManager : MonoBehaviour
{
    [Header("Template UI & Player (Cukup 1)")]
    public VideoPlayer globalVideoPlayer;
    public GameObject globalVideoPanel;

    [Header("Sistem Indikator & Interaksi")]
    public GameObject indikatorParent;     // Panel Indikator (Teks + Tombol)
    public TextMeshProUGUI teksKeterangan; // Teks yang berubah sesuai area
    public Button tombolLihatPenjelasan;  // Tombol khusus di dalam indikator

    [Header("Video Intro (Opsional)")]
    public bool gunakanIntro = true;
    public VideoClip introClip;

    [Header("Daftar Video Trigger")]
    public List<VideoData> daftarVideo;
    public CharacterMovement playerScript;

    [Header("Mekanis Skip")]
    public Button skipButton;
    public float delaySkip = 5f;

    [Header("Scene Transition")]
    public string namaSceneTujuan = "GamePlay";

    /// <summary>
    /// Entry whose area the player stands in, set and cleared by HandleTriggerDetection every
    /// frame.
    /// </summary>
    private VideoData videoSiapPutar;
    /// <summary>
    /// Entry whose clip is playing; null during the intro, so the intro is never counted as
    /// watched.
    /// </summary>
    private VideoData videoSedangAktif;
    private Coroutine skipCoroutine;
    private bool isIntroPlaying = false;
    /// <summary>
    /// Gates the Space skip; true only once the skip delay has passed while a clip is still
    /// playing.
    /// </summary>
    private bool bolehSkipSekarang = false;
    /// <summary>
    /// Number of distinct entries watched, compared with daftarVideo.Count to decide the scene
    /// change.
    /// </summary>
    private int jumlahVideoSelesai = 0;

    [System.Serializable]
    public class VideoData
    {
        public string namaArea;
        [TextArea(2, 5)]
        public string pesanIndikator;
        public GameObject triggerObject;
        public VideoClip videoClipnya;
        [HideInInspector] public bool sudahTonton = false; // Terkunci permanen setelah tonton
    }

    void Start()
    {
        if (globalVideoPanel != null) globalVideoPanel.SetActive(false);
        if (skipButton != null) skipButton.gameObject.SetActive(false);
        if (indikatorParent != null) indikatorParent.SetActive(false);
        if (tombolLihatPenjelasan != null) tombolLihatPenjelasan.gameObject.SetActive(false);

        if (skipButton != null) skipButton.onClick.AddListener(SkipVideoManual);
        if (tombolLihatPenjelasan != null) tombolLihatPenjelasan.onClick.AddListener(MulaiVideoDariTombol);

        // loopPointReached fires when playback reaches the clip's end, sending natural endings
        // into FinishSequence.
        globalVideoPlayer.loopPointReached += OnVideoFinished;

        if (gunakanIntro && introClip != null)
        {
            isIntroPlaying = true;
            // The intro goes through the same path as area clips, so the player is frozen and
            // skipping is delayed in the same way.
            PlayCutscene(introClip);
        }
    }

    void Update()
    {
        // Detection and the E key run only while the player can move, which is false during any
        // cutscene, so no clip can start over one that is playing.
        if (playerScript != null && playerScript.canMove)
        {
            HandleTriggerDetection();

            // TEMBAK VIDEO PAKE INPUT MANUAL "E"
            if (videoSiapPutar != null && Input.GetKeyDown(KeyCode.E))
            {
                MulaiVideoDariTombol();
            }
        }

        // TEMBAK VIDEO SKIP PAKE INPUT MANUAL "SPACE"
        if (globalVideoPanel.activeSelf && bolehSkipSekarang && Input.GetKeyDown(KeyCode.Space))
        {
            SkipVideoManual();
        }
    }

    void HandleTriggerDetection()
    {
        bool adaPlayerDiAreaManapun = false;

        // Entries are checked in list order, and where areas overlap the first active trigger
        // containing the player wins.
        foreach (var videoData in daftarVideo)
        {
            if (videoData.triggerObject != null && videoData.triggerObject.activeSelf)
            {
                if (IsPlayerInTrigger(videoData.triggerObject))
                {
                    adaPlayerDiAreaManapun = true;
                    videoSiapPutar = videoData;
                    break;
                }
            }
        }

        if (adaPlayerDiAreaManapun)
        {
            if (indikatorParent != null) indikatorParent.SetActive(true);
            if (teksKeterangan != null) teksKeterangan.text = videoSiapPutar.pesanIndikator;
            if (tombolLihatPenjelasan != null) tombolLihatPenjelasan.gameObject.SetActive(true);

            // The cursor is freed inside an area so the on-screen button can be clicked.
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
        else
        {
            if (indikatorParent != null) indikatorParent.SetActive(false);
            if (tombolLihatPenjelasan != null) tombolLihatPenjelasan.gameObject.SetActive(false);

            // Outside every area the cursor is locked again, unless a clip panel is showing and
            // needs the skip button.
            if (!globalVideoPanel.activeSelf)
            {
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
            }
            videoSiapPutar = null;
        }
    }

    private bool IsPlayerInTrigger(GameObject trigger)
    {
        Collider areaCollider = trigger.GetComponent<Collider>();
        Collider playerCollider = playerScript.GetComponent<Collider>();
        // Compares axis-aligned bounding boxes rather than physics trigger events, so no Rigidbody
        // is needed, but a rotated collider is tested as its larger enclosing box; both objects
        // need a Collider.
        return areaCollider.bounds.Intersects(playerCollider.bounds);
    }

    public void MulaiVideoDariTombol()
    {
        if (videoSiapPutar != null)
        {
            // Clearing the intro flag makes FinishSequence count this clip.
            isIntroPlaying = false;
            videoSedangAktif = videoSiapPutar;
            if (indikatorParent != null) indikatorParent.SetActive(false);
            if (tombolLihatPenjelasan != null) tombolLihatPenjelasan.gameObject.SetActive(false);
            PlayCutscene(videoSiapPutar.videoClipnya);
        }
    }

    void PlayCutscene(VideoClip clip)
    {
        bolehSkipSekarang = false;
        playerScript.canMove = false;

        globalVideoPlayer.clip = clip;
        globalVideoPanel.SetActive(true);
        globalVideoPlayer.Play();

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        // Stopping the old timer keeps a previous clip's delay from enabling skipping early for
        // this one.
        if (skipCoroutine != null) StopCoroutine(skipCoroutine);
        skipCoroutine = StartCoroutine(TampilkanTombolSkip());
    }

    IEnumerator TampilkanTombolSkip()
    {
        if (skipButton != null) skipButton.gameObject.SetActive(false);
        // WaitForSeconds counts scaled time, so the delay stalls while timeScale is 0.
        yield return new WaitForSeconds(delaySkip);

        // A clip shorter than delaySkip has already ended here, so no skip button appears for it.
        if (globalVideoPlayer.isPlaying)
        {
            bolehSkipSekarang = true;
            if (skipButton != null) skipButton.gameObject.SetActive(true);
        }
    }

    public void SkipVideoManual()
    {
        globalVideoPlayer.Stop();
        FinishSequence();
    }

    void OnVideoFinished(VideoPlayer vp)
    {
        FinishSequence();
    }

    void FinishSequence()
    {
        // Stopping the timer keeps a pending skip button from appearing after the panel has
        // closed.
        if (skipCoroutine != null) StopCoroutine(skipCoroutine);

        globalVideoPanel.SetActive(false);
        playerScript.canMove = true;
        if (skipButton != null) skipButton.gameObject.SetActive(false);

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        // The sudahTonton guard counts each entry once; hiding its trigger removes the area from
        // detection from then on.
        if (!isIntroPlaying && videoSedangAktif != null && !videoSedangAktif.sudahTonton)
        {
            videoSedangAktif.sudahTonton = true;
            jumlahVideoSelesai++;

            if (videoSedangAktif.triggerObject != null)
            {
                videoSedangAktif.triggerObject.SetActive(false);
            }
        }

        // Checked after every clip, the intro included; with an empty list the count 0 already
        // reaches 0, so finishing the intro loads the next scene.
        if (jumlahVideoSelesai >= daftarVideo.Count)
        {
            StartCoroutine(PindahSceneDelay());
        }

        // Clearing both lets the next frame's detection pick an area afresh.
        videoSedangAktif = null;
        videoSiapPutar = null;
        bolehSkipSekarang = false;
    }

    IEnumerator PindahSceneDelay()
    {
        // Waits 1.5 seconds of scaled time before loading namaSceneTujuan.
        yield return new WaitForSeconds(1.5f);
        SceneManager.LoadScene(namaSceneTujuan);
    }
}
