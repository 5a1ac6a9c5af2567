/*
 * Drives the app end to end through App's commands (Start, Do, Until, Find) and checks the lesson
 * parts: the character list, the reading videos, the game with its scene, bundle and Lua model,
 * the shared video controls, and the splash, login and user-centre flow. The static constructor
 * registers one user and records a purchase on the server before any test runs. Open logs in,
 * picks a volume on the shelf and taps a part's icon until it is downloaded. Show taps the icon
 * again to unpack the part and waits for its panel. Time is simulated through Loop, except while
 * Show waits for unpacking.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LuaTest;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class LessonTests
{
    /// <summary>
    /// Hierarchy paths for GameObject.Find and App commands; RZ, YX and YD are the 认字, 游戏 and 阅读
    /// panels under StudyContent, which Open reaches as parts 0, 1 and 2.
    /// </summary>
    const string Phone = "13500000008", Main = "Canvas/Main/", City = Main + "Bookcity/", RZ = Main + "StudyContent/认字/", YD = Main + "StudyContent/阅读/", YX = Main + "StudyContent/游戏/";
    /// <summary>
    /// Jie is where downloaded lessons are unpacked under persistent data; the tests check that
    /// Back deletes a part's folder under Rysh.
    /// </summary>
    static readonly string Jie = App.Persistent + "/BookResourceJie/", Rysh = Jie + "快乐识字/第一册/日月水火/";

    // A user who bought 趣味阅读 第二册 一二三 (the server's record, as a paid purchase leaves it).
    static LessonTests()
    {
        // The password is sent as its MD5 hash, as App.Md5 gives it.
        App.Server("register", "PhoneNumber", Phone, "PassWord", App.Md5("abc123"));
        // Name joins book, volume and lesson with '|';
        // CharacterPagesHoldNineAndAMissingVideoIsReported opens exactly this lesson.
        App.Server("buy", "PhoneNumber", Phone, "Name", "趣味阅读|第二册|一二三", "Price", "2");
    }

    /// <summary>
    /// Every tap goes through App.Do as a "click &lt;path&gt;" command.
    /// </summary>
    static void Click(string path) => App.Do("click " + path);

    static void Login() => App.LogIn(Phone);

    /// <summary>Logs in, downloads a lesson part by its icon, opens it and returns its panel.</summary>
    static GameObject Open(int part, string book = "快乐识字", string lesson = "日月水火", string volume = "第一册")
    {
        App.Start();
        Login();
        // The volume is found under its book's own scroll list on the shelf.
        string ce = City + "Shelf/Viewport/Content/" + book + "/Scroll/Viewport/Content/" + volume;
        Assert.True(App.Until(() => GameObject.Find(ce) != null));
        Click(ce);
        // Icons are numbered from 1 and parts from 0, so part 1 gives Icon2, the same icon as
        // GameIcon.
        string icon = City + "课/Content/" + lesson + "/Icon" + (part + 1);
        Assert.True(App.Until(() => GameObject.Find(icon) != null));
        Click(icon);
        // Downloaded: the part's full icon (the game's only once its cover is in, as 222full).
        Assert.True(App.Until(() => App.Find(icon).transform.GetChild(0).name.Contains(part == 1 ? "222full" : "ull")));
        // The first tap only downloaded the part, so Show taps again to open it.
        return Show(icon, part);
    }

    /// <summary>Clicks a downloaded part's icon: the archive is unpacked and the part's panel opens.</summary>
    static GameObject Show(string icon, int part)
    {
        Click(icon);
        // GetChild(part) depends on StudyContent's children being in the same order as the icons.
        var panel = App.Find(Main + "StudyContent").transform.GetChild(part).gameObject;
        Loop.RealTime = true; // unpacking runs on worker threads, in real time
        Assert.True(App.Until(() => panel.activeInHierarchy));
        // Back to simulated time, with one step so the panel's first-frame setup has run before
        // the caller asserts.
        Loop.RealTime = false;
        Loop.Step();
        return panel;
    }
    const string GameIcon = City + "课/Content/日月水火/Icon2";

    /// <summary>
    /// Joins the names of the list's characters, leaving out the next button, so the first page
    /// reads "日月水火" and an empty list reads "".
    /// </summary>
    static string Page() => string.Concat(App.Find(RZ + "List_P/list_UI").transform.Cast<Transform>().Select(t => t.name).Where(n => n != "next_UI"));
    /// <summary>
    /// The lesson panels stop the background music and Back starts it again, as the tests check.
    /// </summary>
    static AudioSource Bgm => App.Find(Main + "BGM").GetComponent<AudioSource>();

    [Fact]
    public void CharacterLessonPlaysEachCharacterThenTheLessonVideoAndBackCleansUp()
    {
        var rz = Open(0).GetComponent<RenZi>();
        var player = rz.mpm.player;
        Assert.False(Bgm.isPlaying);
        Assert.Equal("日月水火", Page());
        // Each tap loads the character's pinyin-named video; the wait ends when it stops or, after
        // the last one, when rz.mp4 has taken over.
        foreach (var (zi, py) in new[] { ("日", "Ri"), ("月", "Yue"), ("水", "Shui"), ("火", "Huo") })
        {
            Click(RZ + "List_P/list_UI/" + zi);
            Assert.EndsWith("/RenZi/" + py + ".mp4", player.url);
            Assert.True(App.Until(() => !player.isPlaying || player.url.EndsWith("/rz.mp4"))); // the last one's last frame starts rz.mp4
        }
        Assert.True(App.Until(() => player.url.EndsWith("/rz.mp4") && player.isPlaying));

        Click(RZ + "mute");
        // Mute sets the player manager's AudioSource volume to exactly 0.
        Assert.Equal(0, rz.mpm.GetComponent<AudioSource>().volume);
        Click(RZ + "play");
        Assert.False(player.isPlaying);
        // The full view opens on the first character's IconC sprite; picking 月 swaps the sprite
        // and plays YueClip, and reset shows YueIconH.
        Click(RZ + "Full");
        Assert.Equal("RiIconC", rz.CaiTu.sprite.name);
        Click(RZ + "full_UI/list_UI/月");
        Assert.Equal("YueIconC", rz.CaiTu.sprite.name);
        var voice = rz.full_UI.GetComponent<AudioSource>();
        Assert.True(voice.isPlaying && voice.clip.name == "YueClip");
        Click(RZ + "reset");
        Assert.Equal("YueIconH", rz.CaiTu.sprite.name);
        Click(RZ + "full_UI/Back");
        // Leaving the full view puts list_UI back under List_P.
        Assert.True(!rz.full_UI.activeSelf && rz.list_UI.parent == rz.List_P);

        Click(RZ + "Back");
        // The bundle reference reads false once unloaded and destroyed, through Unity's object
        // bool.
        Assert.False(rz.gameObject.activeSelf || rz.ab || Directory.Exists(Rysh + "RenZi"));
        Assert.True(Bgm.isPlaying);
    }

    [Fact]
    public void CharacterPagesHoldNineAndAMissingVideoIsReported()
    {
        // The lesson bought in the static constructor, whose list holds more than one page.
        Open(0, "趣味阅读", "一二三", "第二册");
        string next = "click " + RZ + "List_P/list_UI/next_UI";
        Assert.Equal("一二三四五六七八九", Page());
        // Each page holds nine characters, and next_UI walks them in the order listed.
        foreach (var page in new[] { "十百千万上下左右大", "小多少中开关出入来", "十百千万上下左右大", "一二三四五六七八九" })
        {
            App.Do(next);
            Assert.Equal(page, Page());
        }
        // With one video gone, tapping its character shows an alert instead of playing.
        File.Delete(Jie + "趣味阅读/第二册/一二三/RenZi/Er.mp4");
        Click(RZ + "List_P/list_UI/二");
        Assert.Equal("文件丢失，请重新进入", App.AlertText);
        var thrown = new List<string>();
        // Collects exceptions logged while the panel reloads without its data file.
        Application.logMessageReceived += (m, _, t) => { if (t == LogType.Exception) thrown.Add(m); };
        var panel = App.Find(Main + "StudyContent/认字");
        // Toggling the panel runs its enable logic again, which rereads ZiData.txt; without that
        // file the list must be empty and nothing may throw.
        panel.SetActive(false);
        File.Delete(Jie + "趣味阅读/第二册/一二三/RenZi/ZiData.txt");
        panel.SetActive(true);
        Assert.Equal("", Page());
        Assert.Empty(thrown);
    }

    [Fact]
    public void ReadingPlaysFastThenClosingVideoThenSlowAndBackCleansUp()
    {
        var yd = Open(2).GetComponent<YueDu>();
        var player = yd.mpm.player;
        // The fast version ends in K; when it finishes, yd.mp4 is loaded paused and the speed
        // choice shows again.
        Click(YD + "yuSu_UI/Kuai");
        Assert.EndsWith("/YueDu/RiYueShuiHuoK.mp4", player.url);
        Assert.True(App.Until(() => player.url.EndsWith("/yd.mp4")) && App.Until(() => yd.yuSu_UI.activeSelf));
        Assert.False(player.isPlaying);
        Click(YD + "yuSu_UI/Man");
        Assert.EndsWith("/YueDu/RiYueShuiHuoM.mp4", player.url);
        // The slow version, ending in M, has 150 frames.
        Assert.Equal(150ul, player.frameCount);
        Click(YD + "Back");
        Assert.False(player.isPlaying || Directory.Exists(Rysh + "YueDu"));
        Assert.True(Bgm.isPlaying);
    }

    [Fact]
    public void GameLoadsItsBundleAndSceneOverTheHiddenBookCityAndBackUnloadsThem()
    {
        var yx = Open(1).GetComponent<YouXi>();
        // The game loads a scene named "scene" and hides the book city, so Find, which skips
        // inactive objects, returns null.
        Assert.True(SceneManager.GetSceneByName("scene").isLoaded);
        Assert.Equal("GameManage_TaiYang", yx.ab.GetAllAssetNames()[0]);
        Assert.Null(GameObject.Find(Main + "Bookcity"));
        Assert.False(Bgm.isPlaying);
        // Kept in a local so the bundle can still be checked after Back.
        var ab = yx.ab;
        Click(YX + "Back");
        Assert.False(SceneManager.GetSceneByName("scene").isLoaded || ab || Directory.Exists(Rysh + "YouXi"));
        Assert.True(GameObject.Find(Main + "Bookcity") != null && Bgm.isPlaying);
    }

    [Fact]
    public void PlayerControlsRestartPauseSeekBrightnessVolumeAndClose()
    {
        var m = Open(0).GetComponent<RenZi>().mpm;
        var p = m.player;
        string V = RZ + "Video/";
        Click(RZ + "List_P/list_UI/日");
        App.Do("wait 1");
        // One second after starting, the frame is between 20 and 40.
        Assert.InRange(p.frame, 20, 40);
        // Tapping the same character again restarts its video from the start.
        Click(RZ + "List_P/list_UI/日");
        Assert.True(p.isPlaying && p.frame <= 1);
        // Tapping the screen toggles pause.
        Click(V + "MovieScreen");
        Assert.False(p.isPlaying);
        // Half of the seek slider gives frame 30 for this clip.
        App.Do("slide " + V + "PlaySlider 0.5");
        Assert.Equal(30, p.frame);
        // An upward drag on the left half shows the brightness slider at 0.99, and that slider
        // sets the screen's alpha.
        App.Do("drag " + V + "MovieScreen/Left 0 -20");
        Assert.Equal(0.99f, m.LightnessSlider.value, 3);
        App.Do("slide " + V + "LightnessSlider 0.4");
        Assert.Equal(0.4f, m.MovieScreen.color.a);
        // An upward drag on the right half hides the brightness slider and shows the volume slider
        // at 0.99.
        App.Do("drag " + V + "MovieScreen/Right 0 -20");
        Assert.False(m.LightnessSlider.gameObject.activeSelf);
        Assert.Equal(0.99f, m.audioSource.volume, 3);
        App.Do("slide " + V + "VolumeSlider 0.3");
        Assert.Equal(0.3f, m.audioSource.volume);
        // Left idle, the volume slider is hidden 2.1 seconds later.
        App.Do("wait 2.1");
        Assert.False(m.VolumeSlider.gameObject.activeSelf);
        Click(V + "MovieScreen");
        Assert.True(p.isPlaying);
        Click(V + "Close");
        Assert.False(p.isPlaying || m.gameObject.activeSelf);
        // A new character plays after a brightness swipe or a close in the last one's first half second.
        Click(RZ + "List_P/list_UI/月");
        App.Do("wait 0.2");
        App.Do("drag " + V + "MovieScreen/Left 0 -20");
        App.Do("wait 1");
        // 水 is tapped about 1.2 seconds after 月, with a brightness swipe between them, and must
        // still start.
        Click(RZ + "List_P/list_UI/水");
        Assert.EndsWith("/Shui.mp4", p.url);
        Click(V + "Close");
        App.Do("wait 1");
        Click(RZ + "List_P/list_UI/火");
        Assert.EndsWith("/Huo.mp4", p.url);

        // The mini-game's player: yx.mp4, the game's action once shown, PlayVideoGame hides it at its end.
        var go = new GameObject("GameVideo");
        // Built inactive so every reference is set before its components wake up on activation.
        go.SetActive(false);
        var g = go.AddComponent<MoviePlayerManager_game>();
        var screen = new GameObject("Screen", typeof(RawImage), typeof(PlayVideoGame));
        screen.transform.SetParent(go.transform);
        screen.SetActive(false);
        g.MovieScreen = screen.GetComponent<RawImage>();
        // Relies on the game object having a VideoPlayer once the manager is added.
        screen.GetComponent<PlayVideoGame>().player = go.GetComponent<VideoPlayer>();
        g.PlaySlider = new GameObject("PlaySlider", typeof(Slider)).GetComponent<Slider>();
        go.SetActive(true);
        int shown = 0;
        // The callback counts how often the game's action runs; it must run once, with the screen
        // shown and then hidden.
        g.PlayVideoByVideoPath(() => shown++);
        Assert.EndsWith("/yx.mp4", g.player.url);
        Assert.True(App.Until(() => shown == 1) && screen.activeSelf && App.Until(() => !screen.activeSelf));
        // Closing deactivates the whole player object.
        g.ClosePlayer();
        Assert.False(go.activeSelf);
    }

    [Fact]
    public void LuaModelGetsItsNamesRunsItsLifecycleAndButtonsAndRegisters()
    {
        var logs = new List<string>();
        // Records every log line so the model's ondestroy message can be found later.
        Application.logMessageReceived += (m, _, _) => logs.Add(m);
        Manage.ManageLuaBehaviour.dic.Clear(); // as in a fresh process: the first "model" registers
        Open(1);
        string M = YX + "Model/";
        var lua = App.Find(YX + "Model").GetComponent<LuaBehaviour>();
        var label = App.Find(M + "Label").GetComponent<Text>();
        var cube = App.Find(M + "Cube");
        // The model registers itself in the dictionary under "model".
        Assert.Same(lua, Manage.ManageLuaBehaviour.dic["model"]);
        // Each button does one visible thing and appends its number and action to the label, which
        // ends up recording the full sequence.
        Click(M + "B2");
        Assert.False(cube.activeSelf);
        Click(M + "B1");
        Click(M + "B3");
        Assert.Equal("red", cube.GetComponent<MeshRenderer>().material.name);
        Click(M + "B4");
        Assert.True(lua.GetComponent<AudioSource>().isPlaying);
        foreach (var b in "5678") Click(M + "B" + b);
        Click(YX + "Back");
        // Lifecycle order: awake, onenable and start on opening, then each button press, then
        // ondisable on Back.
        Assert.Equal("awake onenable start 2:hide 1:show 3:red 4:ding 5 6 7 8 ondisable", label.text);
        // Reopening the downloaded part enables the same model again instead of creating a new
        // one.
        Show(GameIcon, 1);
        Assert.EndsWith("ondisable onenable", label.text);
        Click(M + "B9");
        // B9 destroys the model, so the reference reads false through Unity's object bool.
        Assert.False(lua);
        Assert.Contains("model ondestroy", logs);
        // A fresh Open loads a new scene, whose model takes the "model" key.
        Open(1); // a new scene's model registers in the destroyed one's place
        Assert.Same(App.Find(M.TrimEnd('/')).GetComponent<LuaBehaviour>(), Manage.ManageLuaBehaviour.dic["model"]);
    }

    [Fact]
    public void GamePanelMovesCameraCloudAndBalloonAndPlaysVoiceAndPoster()
    {
        var panel = Open(1).transform;
        var move = panel.GetComponentInChildren<CameraTween>();
        var zoom = panel.GetComponentInChildren<CameraTween_distance>();
        var cam = move.camera1.transform;
        // The camera tween's end point, with a tolerance of 0.1.
        bool AtPoint() => Vector3.Distance(cam.position, new Vector3(0, 2, -10)) < 0.1f;
        var cloud = panel.Find("Cloud");
        var balloon = panel.Find("Balloon");
        var poster = panel.GetComponentInChildren<VideoPlayer>();
        var voice = panel.Find("Voice").GetComponent<AudioSource>();
        Assert.True(voice.isPlaying && voice.clip.name == "欢迎");
        // The poster video stops by itself on its early frame 2.
        Assert.True(App.Until(() => !poster.isPlaying));
        Assert.Equal(2, poster.frame);
        // At 0.9 seconds the balloon is above 20 and the cloud has not reached x 100; half a
        // second later the balloon is lower.
        App.Do("wait 0.9");
        float top = balloon.position.y;
        Assert.True(top > 20 && cloud.position.x < 100);
        App.Do("wait 0.5");
        Assert.True(balloon.position.y < top);
        // Both camera tweens disable themselves when done, leaving the camera at its point with
        // orthographic size 4.5.
        Assert.True(App.Until(() => !move.enabled && !zoom.enabled) && AtPoint());
        Assert.Equal(4.5f, move.camera1.GetComponent<Camera>().orthographicSize, 1);
        Assert.True(App.Until(() => cloud.position.x == 100));
        Click(YX + "Poster/Play");
        Assert.True(poster.isPlaying);
        // Back stops the poster and voice and puts the balloon back at y 0.
        Click(YX + "Back");
        Assert.False(poster.isPlaying || voice.isPlaying);
        Assert.Equal(0, balloon.position.y);
        // The camera is moved away, so reopening must re-enable the tween and bring it back to its
        // point.
        cam.position = Vector3.zero;
        Show(GameIcon, 1);
        Assert.True(move.enabled && poster.isPlaying);
        Assert.True(App.Until(AtPoint));
    }

    [Fact]
    public void SplashOpensLoginLoadingTimesOutToLoginAndWeChatSavesThePictureAndOpensTheLink()
    {
        var logs = new List<string>();
        Application.logMessageReceived += (m, _, _) => logs.Add(m);
        App.Start();
        var splash = App.Find("Canvas/Splash").GetComponent<Image>();
        App.Do("wait 1");
        // One second in, the splash is partly faded.
        Assert.InRange(splash.color.a, 0.1f, 0.9f);
        Login();
        Assert.False(splash.gameObject.activeSelf);
        Assert.True(App.Until(() => GameObject.Find(City + "Loading") != null));
        // With the network off, Loading is still shown at 9.5 seconds and gone by 10, back at
        // Login, with an alert and "否" stored under "成功登录".
        App.Do("net off");
        App.Do("wait 9.5");
        Assert.NotNull(GameObject.Find(City + "Loading"));
        App.Do("wait 0.5");
        Assert.True(GameObject.Find("Canvas/Login") != null && GameObject.Find(City + "Loading") == null);
        Assert.Equal("请检查网络", App.AlertText);
        Assert.Equal("否", PlayerPrefs.GetString("成功登录"));

        App.Do("net on");
        Login();
        Assert.True(App.Until(() => GameObject.Find(City + "Menu/UserCenter") != null));
        string pic = "/storage/emulated/0/DCIM/Camera/ixlatix365.jpg";
        // Deleted first, so the later check shows Follow wrote the picture.
        if (File.Exists(pic)) File.Delete(pic);
        Click(City + "Menu/UserCenter");
        Click(Main + "UserCenter/Follow");
        Assert.True(File.Exists(pic));
        // Saving the picture also logs a media scan of the same path.
        Assert.Contains("Android stand-in: media scan of " + pic, logs);
        Click(Main + "UserCenter/WeChat/JumpWeiXin");
        // The WeChat button opens its link through Application.OpenURL, which is logged.
        Assert.Contains("Application.OpenURL http://www.kids-school.example/tuiguang", logs);
    }
}
