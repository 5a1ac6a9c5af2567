/*
 * Plays a video into a RawImage through a shared RenderTexture and drives three sliders for
 * brightness, volume and playback position. Awake takes the VideoPlayer and AudioSource from this
 * object and sets the singleton, and OnEnable prepares the texture. PlayVideoByVideoPath starts
 * the fixed video and calls the caller's action once the first frame arrives. Each slider handler
 * shows its own slider, hides the other two, and restarts a two-second timer that hides it again.
 * The isCanUpdatePlayProgress flag decides whether Update writes playback progress into PlaySlider
 * or the user's drag seeks instead.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// 视频播放管理
/// </summary>
[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(VideoPlayer))]
public class MoviePlayerManager_game : MonoBehaviour
{
    static MoviePlayerManager_game instance;
    public AudioSource audioSource;
    public VideoPlayer player;
    public RawImage MovieScreen;
    public RawImage MovieScreen_FULL;

    public Slider LightnessSlider;
    public Slider VolumeSlider;
    public Slider PlaySlider;
    [HideInInspector]
    public bool isCanUpdatePlayProgress;

    public static MoviePlayerManager_game Instance
    {
        get { return instance; }
    }
    /// <summary>
    /// Built in OnEnable and cleared from outside, so it is rebuilt on the next enable.
    /// </summary>
    public RenderTexture render;

    public bool IsVideo
    {
        // Write-only: it only toggles whether MovieScreen is drawn.
        set { MovieScreen.enabled = value; }
    }

    private void Awake()
    {
        instance = this;
        player = GetComponent<VideoPlayer>();
        audioSource = GetComponent<AudioSource>();
    }

    private void Start()
    {
        //滑动条监听函数
        if (LightnessSlider)
        {
            LightnessSlider.onValueChanged.AddListener(ChangeLight);
        }
        if (VolumeSlider)
        {
            VolumeSlider.onValueChanged.AddListener(ChangeVolume);
        }
        if (PlaySlider)
        {
            PlaySlider.onValueChanged.AddListener(PlayToFrame);
        }
    }
    void OnEnable()
    {
        Resources.UnloadUnusedAssets();
        if (render == null)
        {
            // 1280x720 with no depth buffer; the player and both screens share this one texture.
            render = new RenderTexture(1280, 720, 0);
            player.targetTexture = render;
            MovieScreen.texture = render;
        }
        if (MovieScreen_FULL != null)
        {
            MovieScreen_FULL.texture = render;
        }

    }

    private void Update()
    {
        if (isCanUpdatePlayProgress)
        {
            // Listeners are removed first so that setting the value does not trigger PlayToFrame
            // and seek the video; PlaySliderBegainDrag adds it back.
            PlaySlider.onValueChanged.RemoveAllListeners();
            // Example: frame 150 of 600 puts the slider at 0.25.
            PlaySlider.value = player.frame / (float)player.frameCount;
        }
    }


    public void PlayVideoByVideoPath(System.Action action)
    {
        // Name-based stop works only because ShowPlayer is started by name, so a second call
        // cancels the pending callback.
        StopCoroutine("ShowPlayer");

        IsVideo = true;
        PlaySlider.gameObject.SetActive(false);

        // Always plays the same file from StreamingAssets; action only decides what runs once the
        // first frame arrives.
        player.url = Application.streamingAssetsPath + "/yx.mp4";
        player.waitForFirstFrame = true;
        player.EnableAudioTrack(1, true);
        player.audioOutputMode = VideoAudioOutputMode.AudioSource;
        player.SetTargetAudioSource(0, audioSource);
        player.Play();
        StartCoroutine("ShowPlayer", action);

    }

    IEnumerator ShowPlayer(System.Action onFirstFrame)
    {
        // Polls every frame until the player reports a frame past 0, so MovieScreen never shows a
        // blank texture.
        while (player.frame <= 0)
        {
            yield return 0;
        }

        MovieScreen.gameObject.SetActive(true);
        onFirstFrame();
    }

    /// <summary>
    /// 播放视频通过视频剪辑
    /// </summary>
    /// <param name="clip"></param>
    public void PlayVideoByVideoClip(VideoClip clip)
    {
        player.clip = clip;
        player.Play();
        isCanUpdatePlayProgress = true;
        this.gameObject.SetActive(true);
    }
    /// <summary>
    /// 滑动屏幕亮度大小
    /// </summary>
    /// <param name="ed"></param>
    public void ChangeLight(BaseEventData ed)
    {
        LightnessSlider.value = MovieScreen.color.a;
        Vector2 OffsetPosition = (ed as PointerEventData).delta;
        // Reacts only to mostly vertical drags, and changes alpha by 0.01 per event whatever the
        // drag speed, because the delta is normalized.
        if (Mathf.Abs(OffsetPosition.y) > Mathf.Abs(OffsetPosition.x))
        {
            LightnessSlider.gameObject.SetActive(true);
            MovieScreen.color = new Color(
               MovieScreen.color.r,
               MovieScreen.color.g,
               MovieScreen.color.b,
               MovieScreen.color.a + OffsetPosition.normalized.y * 0.01f
               );
            LightnessSlider.value = MovieScreen.color.a;
            HideLightSlider();
        }
    }
    public void ChangeLight(float light)
    {
        MovieScreen.color = new Color(
               MovieScreen.color.r,
               MovieScreen.color.g,
               MovieScreen.color.b,
               light
               );
        HideLightSlider();
    }
    /// <summary>
    /// 隐藏亮度条
    /// </summary>
    public void HideLightSlider()
    {
        // All three Hide* methods follow this pattern: stop and restart their timer by name, so
        // repeated input keeps the slider visible for two seconds after the last event.
        VolumeSlider.gameObject.SetActive(false);
        PlaySlider.gameObject.SetActive(false);
        StopCoroutine("HideLightSliderEnumerator");
        StartCoroutine("HideLightSliderEnumerator");
    }
    private IEnumerator HideLightSliderEnumerator()
    {
        yield return new WaitForSeconds(2f);
        LightnessSlider.gameObject.SetActive(false);
    }
    /// <summary>
    /// 滑动屏幕声音大小
    /// </summary>
    /// <param name="ed"></param>
    public void ChangeVolume(BaseEventData ed)
    {
        Vector2 OffsetPosition = (ed as PointerEventData).delta;
        if (Mathf.Abs(OffsetPosition.y) > Mathf.Abs(OffsetPosition.x))
        {
            VolumeSlider.gameObject.SetActive(true);
            float value = OffsetPosition.normalized.y * 0.01f;
            player.GetComponent<AudioSource>().volume += value;
            VolumeSlider.value = player.GetComponent<AudioSource>().volume;
            HideVolumeSlider();
        }
    }
    public void ChangeVolume(float volume)
    {
        player.GetComponent<AudioSource>().volume = volume;
        HideVolumeSlider();
    }
    /// <summary>
    /// 声音条隐藏
    /// </summary>
    public void HideVolumeSlider()
    {
        LightnessSlider.gameObject.SetActive(false);
        PlaySlider.gameObject.SetActive(false);
        StopCoroutine("HideVolumeSliderEnumerator");
        StartCoroutine("HideVolumeSliderEnumerator");
    }
    private IEnumerator HideVolumeSliderEnumerator()
    {
        yield return new WaitForSeconds(2f);
        VolumeSlider.gameObject.SetActive(false);
    }
    /// <summary>
    /// 播放或暂停
    /// </summary>
    /// <param name="ed"></param>
    public void PlayOrStop(BaseEventData ed)
    {
        if (player.isPlaying)
        {
            player.Pause();
        }
        else
        {
            player.Play();
        }
        PlaySlider.gameObject.SetActive(true);
        HidePlaySlider();
    }
    /// <summary>
    /// 隐藏播放进度条
    /// </summary>
    public void HidePlaySlider()
    {
        LightnessSlider.gameObject.SetActive(false);
        VolumeSlider.gameObject.SetActive(false);
        StopCoroutine("HidePlaySliderEnumerator");
        StartCoroutine("HidePlaySliderEnumerator");
    }
    private IEnumerator HidePlaySliderEnumerator()
    {
        yield return new WaitForSeconds(2f);
        PlaySlider.gameObject.SetActive(false);
    }
    /// <summary>
    /// 跳转播放
    /// </summary>
    /// <param name="des"></param>
    public void PlayToFrame(float des)
    {
        // Example: 0.25 of 600 frames seeks to frame 150.
        float frame = player.frameCount * des;
        player.frame = (long)frame;
    }
    /// <summary>
    /// 滑动条影藏功能的函数
    /// </summary>
    /// <param name="ed"></param>
    public void PlaySliderBegainDrag(BaseEventData ed)
    {
        // Pauses the progress updates and restores the seek listener for the drag;
        // PlaySliderEndDragging turns the updates back on.
        isCanUpdatePlayProgress = false;
        PlaySlider.onValueChanged.AddListener(PlayToFrame);
        LightnessSlider.gameObject.SetActive(false);
        VolumeSlider.gameObject.SetActive(false);
        StopCoroutine("HidePlaySliderEnumerator");
    }
    public void PlaySliderDragging(BaseEventData ed)
    {
        isCanUpdatePlayProgress = false;
    }
    public void PlaySliderEndDragging(BaseEventData ed)
    {
        isCanUpdatePlayProgress = true;
        HidePlaySlider();
    }
    public void ClosePlayer()
    {
        player.Stop();
        this.gameObject.SetActive(false);
    }

}
