/*
 * Plays video on a RawImage through a RenderTexture, routing sound to the attached AudioSource.
 * Videos start by prefixed path, raw local path or VideoClip. Same-prefixed-path replays restart
 * at frame 0, and new path loads pass an isClick gate that ShowPlayer reopens half a second after
 * the first frame. The brightness, volume and progress sliders each hide the other two when used
 * and hide themselves after two seconds through a named coroutine that restarts on every change.
 * While isCanUpdatePlayProgress is set, Update writes the playback position into the progress
 * slider after stripping its listeners so the write does not seek. Drag handlers re-add the seek
 * listener and pause those writes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// This class's method will be called by every Event
/// </summary>
/// 
[RequireComponent(typeof(VideoPlayer))]
[RequireComponent(typeof(AudioSource))]
public class MoviePlayerManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recently awakened instance is the one exposed.
    /// </summary>
    private static MoviePlayerManager instance;
    public static MoviePlayerManager Instance
    {
        get
        {
            return instance;
        }

    }
    public AudioSource audioSource;
    public VideoPlayer player;
    public RawImage MovieScreen;
    public RawImage MovieScreen_FULL;
    //亮度的滑动条
    public Slider LightnessSlider;
    //音量的滑动条
    public Slider VolumeSlider;
    //进度条的滑动条
    public Slider PlaySlider;
    [HideInInspector]//使用非绑定的情况给滚动条初始化赋值时不更新滚动条
    public bool isCanUpdatePlayProgress = false;
    /// <summary>
    /// Only toggles the RawImage's enabled flag; the GameObject's active state is set separately by
    /// ShowPlayer.
    /// </summary>
    public bool IsVideo { set { MovieScreen.enabled = value; } }
    //视频的资源输出
    public RenderTexture render;
    public string oldVideoPath;
    public GameObject imageBg;
    private void Awake()
    {
        instance = this;
        player = GetComponent<VideoPlayer>();
        audioSource = GetComponent<AudioSource>();
    }

    // Use this for initialization
    private void Start()
    {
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
        // Deactivates itself at startup unless its parent is named "阅读".
        if (transform.parent.name != "阅读")
        {
            gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        CreateRenderTextures();
    }

    /// <summary>
    /// The texture is created once at 1280x720 with no depth buffer and reused on later enables;
    /// only the full-screen image is re-pointed every time.
    /// </summary>
    public void CreateRenderTextures()
    {
        Resources.UnloadUnusedAssets();
        if (render == null)
        {
            //先创建资源
            render = new RenderTexture(1280, 720, 0);

            //设置视频的输出为创建的资源
            player.targetTexture = render;

            //设置图片的资源为视频的输出
            MovieScreen.texture = render;
        }

        if (MovieScreen_FULL != null)
        {
            MovieScreen_FULL.texture = render;
        }

    }



    // Update is called once per frame
    private void Update()
    {
        if (isCanUpdatePlayProgress)
        {
            //初始化滚动条之前必须移除之前定义的事件
            PlaySlider.onValueChanged.RemoveAllListeners();
            // The slider shows the fraction played: frame 150 of 600 gives 0.25.
            PlaySlider.value = (float)player.frame / (float)player.frameCount;
        }
    }



    public void PlayVideoByVideoPath(string VideoPath)
    {

        // Both sides carry the same prefix, so this compares the paths themselves; a repeat path
        // replays from the start without consulting isClick.
        if ((Config.GetLocationResourceJie + VideoPath).Equals(Config.GetLocationResourceJie + oldVideoPath))
        {
            gameObject.SetActive(true);


            StopCoroutine(ShowPlayer(0));
            player.frame = 0;

            player.Play();
            // Passing 0 leaves isClick unchanged.
            StartCoroutine("ShowPlayer", 0);
        }
        else
        {


            // A new path is ignored until the previous load's ShowPlayer(1) has reopened the gate
            // or ClosePlayer has reset it.
            if (!isClick)
            {
                return;
            }

            isClick = false;
            //先显示视频库的界面
            gameObject.SetActive(true);

            //每次播放视频时都会关闭协程(如果以前的协程存在)
            StopCoroutine("ShowPlayer");

            //保存播放的视频的Url
            oldVideoPath = VideoPath;

            IsVideo = true;

            //不允许编辑播放进度条
            PlaySlider.gameObject.SetActive(false);
            //设置播放源路径
            player.url = Config.GetLocationResourceJie + VideoPath;

            //设置播放前确保加载第一帧图像
            player.waitForFirstFrame = true;
            player.EnableAudioTrack(1, true);
            player.audioOutputMode = VideoAudioOutputMode.AudioSource;//让视频通过音频源进行播放
            player.SetTargetAudioSource(0, audioSource);//注册音频源
            //开始播放视频
            player.Play();

            StartCoroutine("ShowPlayer", 1);
        }
    }

    /// <summary>
    /// Same setup as a new path, but the path is used unprefixed and the isClick gate always
    /// applies, even for the video already loaded.
    /// </summary>
    public void PlayVideoByVideoPathLocal(string VideoPath)
    {
        if (!isClick)
        {
            return;
        }

        isClick = false;

        IsVideo = true;

        //不允许编辑播放进度条
        PlaySlider.gameObject.SetActive(false);
        //设置播放源路径
        player.url = VideoPath;

        //设置播放前确保加载第一帧图像
        player.waitForFirstFrame = true;
        player.EnableAudioTrack(1, true);
        player.audioOutputMode = VideoAudioOutputMode.AudioSource;//让视频通过音频源进行播放
        player.SetTargetAudioSource(0, audioSource);//注册音频源
        //开始播放视频
        player.Play();
        gameObject.SetActive(true);
        StartCoroutine(ShowPlayer(1));
    }

    /// <summary>
    /// Waits a frame at a time until the player reports a frame above 0. It then reveals the screen
    /// and hides the placeholder, and with releaseClick 1 reopens the isClick gate after 0.5
    /// seconds.
    /// </summary>
    IEnumerator ShowPlayer(int releaseClick)
    {
        while (player.frame <= 0)
        {
            yield return 0;
        }

        MovieScreen.gameObject.SetActive(true);

        if (imageBg != null)
        {
            imageBg.SetActive(false);
        }

        if (releaseClick == 1)
        {
            yield return new WaitForSeconds(0.5f);

            isClick = true;
        }
    }
    /// <summary>
    /// Clip playback bypasses isClick and turns progress tracking on, which path playback does not.
    /// </summary>
    public void PlayVideoByVideoClip(VideoClip clip)
    {
        //设置播放的路径
        player.clip = clip;
        //开始播放视频
        player.Play();
        isCanUpdatePlayProgress = true;
        gameObject.SetActive(true);

    }


    //改变亮度
    public void ChangeLight(BaseEventData ed)
    {
        // Only mostly-vertical drags count. Each event nudges alpha by 0.01 times the normalized
        // vertical direction, so a delta of (3,10) adds about 0.0096.
        LightnessSlider.value = MovieScreen.color.a;
        Vector2 dir = (ed as PointerEventData).delta;
        if (Mathf.Abs(dir.y) > Mathf.Abs(dir.x))
        {
            LightnessSlider.gameObject.SetActive(true);
            MovieScreen.color = new Color(
                MovieScreen.color.r,
                MovieScreen.color.g,
                MovieScreen.color.b,
                MovieScreen.color.a + dir.normalized.y * 0.01f);

            LightnessSlider.value = MovieScreen.color.a;
            HideLightSlider();
        }
    }

    //改变亮度
    // @para light,亮度的系数,1为不会变暗或者变亮
    public void ChangeLight(float light)
    {
        MovieScreen.color = new Color(MovieScreen.color.r, MovieScreen.color.g, MovieScreen.color.b, light);
        HideLightSlider();
    }
    /// <summary>
    /// Stopping and restarting the named coroutine makes every change restart the two-second
    /// countdown.
    /// </summary>
    public void HideLightSlider()
    {
        VolumeSlider.gameObject.SetActive(false);
        PlaySlider.gameObject.SetActive(false);
        StopCoroutine("HideLightSliderEnumerator");
        StartCoroutine("HideLightSliderEnumerator");
    }
    IEnumerator HideLightSliderEnumerator()
    {
        yield return new WaitForSeconds(2);
        LightnessSlider.gameObject.SetActive(false);
    }


    //改变音量
    //@para ed,是系统本身的数据，记录者滑动条被拖动时，候选项什么地方被点击
    public void ChangeVolume(BaseEventData ed)
    {
        Vector2 dir = (ed as PointerEventData).delta;
        if (Mathf.Abs(dir.y) > Mathf.Abs(dir.x))
        {
            VolumeSlider.gameObject.SetActive(true);
            // The step is the normalized vertical direction times 0.01, so drag speed does not
            // change the rate.
            float deltaVolume = dir.normalized.y * 0.01f;
            player.GetComponent<AudioSource>().volume += deltaVolume;
            VolumeSlider.value = player.GetComponent<AudioSource>().volume;
            HideVolumeSlider();
        }
    }

    //改变音量
    public void ChangeVolume(float volume)
    {
        player.GetComponent<AudioSource>().volume = volume;
        HideVolumeSlider();
    }

    public void HideVolumeSlider()
    {
        LightnessSlider.gameObject.SetActive(false);
        PlaySlider.gameObject.SetActive(false);
        StopCoroutine("HideVolumeSliderEnumerator");
        StartCoroutine("HideVolumeSliderEnumerator");
    }

    IEnumerator HideVolumeSliderEnumerator()
    {
        yield return new WaitForSeconds(2);
        VolumeSlider.gameObject.SetActive(false);
    }


    //视频暂停和播放
    //@para ed,是系统本身的数据，记录者滑动条被拖动时，候选项什么地方被点击
    public void PlayOrStop(BaseEventData ed)
    {
        // Either way the progress slider appears and its two-second hide timer restarts.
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
    #region 视频进度条
    public void HidePlaySlider()
    {
        LightnessSlider.gameObject.SetActive(false);
        VolumeSlider.gameObject.SetActive(false);
        StopCoroutine("HidePlaySliderEnumerator");
        StartCoroutine("HidePlaySliderEnumerator");
    }

    IEnumerator HidePlaySliderEnumerator()
    {
        yield return new WaitForSeconds(2);
        PlaySlider.gameObject.SetActive(false);
    }

    /// <summary>
    /// des is the slider fraction, so 0.5 of 600 frames seeks to frame 300, with the cast
    /// truncating any fraction.
    /// </summary>
    public void PlayToFrame(float des)
    {
        float willPlayFrameCount = player.frameCount * des;
        player.frame = (long)willPlayFrameCount;
    }


    /// <summary>
    /// Update removed every listener, so the seek listener is re-added here. The hide timer is
    /// cancelled so the slider stays visible while dragged.
    /// </summary>
    public void PlaySliderBegainDrag(BaseEventData ed)
    {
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
        // Update resumes writing the position and removes the seek listener again on its next
        // frame.
        isCanUpdatePlayProgress = true;
        HidePlaySlider();
    }
    #endregion

    /// <summary>
    /// The gate used by the path-based play methods. It is cleared when a new load starts and set
    /// again by ShowPlayer(1) or ClosePlayer.
    /// </summary>
    public bool isClick = true;
    public void ClosePlayer()
    {

        player.Stop();
        // Deactivation stops running coroutines, so a pending ShowPlayer(1) would never reopen the
        // gate; it is reset here instead.
        isClick = true;
        gameObject.SetActive(false);
    }
}
