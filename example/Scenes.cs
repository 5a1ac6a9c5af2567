// The Unity host's part: the scenes, built in code as the editor would have saved them. Objects
// carry the app's components, their public fields are wired as in the inspector, and buttons whose
// methods no script wires call them through persistent (inspector) calls. Prefabs are templates
// kept active under the inactive root "Prefabs", so their copies start active.
using System;
using System.Linq;
using IAP;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the main scene's objects and wires them to one another, and registers both scenes'
/// builders.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The keys are the names that LoadScene is called with. SampleScene is loaded by Program, and
    /// "scene" is the mini-game.
    /// </summary>
    public static void Register()
    {
        SceneManager.Builders["SampleScene"] = BuildMain;
        SceneManager.Builders["scene"] = GameScene.Build;
    }

    /// <summary>
    /// A null parent leaves the object as a scene root. Passing false to SetParent keeps the local
    /// layout.
    /// </summary>
    static GameObject Ui(GameObject parent, string name, params Type[] comps)
    {
        var g = new GameObject(name, comps);
        if (parent != null) g.transform.SetParent(parent.transform, false);
        return g;
    }
    /// <summary>
    /// Returns the same object, so hiding can wrap a creation call.
    /// </summary>
    static GameObject Off(GameObject g) { g.SetActive(false); return g; }
    static T Add<T>(GameObject parent, string name) where T : Component => Ui(parent, name, typeof(T)).GetComponent<T>();
    /// <summary>
    /// A root manager object named after its component type.
    /// </summary>
    static T Mgr<T>() where T : Component => Add<T>(null, typeof(T).Name);
    static Text Txt(GameObject p, string name, string text) { var t = Add<Text>(p, name); t.text = text; return t; }
    static Image Img(GameObject p, string name) => Add<Image>(p, name);
    static InputField In(GameObject p, string name, bool password = false)
    {
        var f = Ui(p, name, typeof(Image), typeof(InputField)).GetComponent<InputField>();
        if (password) f.contentType = InputField.ContentType.Password;
        return f;
    }
    static Toggle Tg(GameObject p, string name, string label, bool on)
    {
        var t = Ui(p, name, typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
        // Setting the state without notification keeps listeners from firing during the build.
        t.SetIsOnWithoutNotify(on);
        Txt(t.gameObject, "Label", label);
        return t;
    }
    /// <summary>
    /// Without a label, no Text child is made.
    /// </summary>
    static Button Btn(GameObject p, string name, string label = null)
    {
        var b = Ui(p, name, typeof(Image), typeof(Button)).GetComponent<Button>();
        if (label != null) Txt(b.gameObject, "Text", label);
        return b;
    }
    // An inspector OnClick entry.
    static Button On(Button b, Object target, string method, object arg = null)
    {
        b.onClick.AddPersistentListener(target, method, arg);
        return b;
    }
    /// <summary>
    /// Both helpers return the button, so they nest. Show(Hide(b, x), y) adds the hide entry first
    /// and the show entry second.
    /// </summary>
    static Button Hide(Button b, GameObject g) => On(b, g, "SetActive", false);
    static Button Show(Button b, GameObject g) => On(b, g, "SetActive", true);
    // A dialog: child 0 "Panel" holding the message Text, then the buttons; each button closes it.
    static GameObject Dialog(GameObject p, string name, params string[] buttons)
    {
        // The dialog starts hidden. Its panel is child 0, the text is the panel's child 0, and the
        // buttons follow from index 1, each closing the dialog.
        var d = Off(Ui(p, name, typeof(Image)));
        var panel = Ui(d, "Panel", typeof(Image));
        Txt(panel, "Text", "");
        foreach (var b in buttons) Hide(Btn(panel, b, b), d);
        return d;
    }
    /// <summary>
    /// i counts the text at 0, so B(d, 1) is the dialog's first button.
    /// </summary>
    static Button B(GameObject dialog, int i) => dialog.transform.GetChild(0).GetChild(i).GetComponent<Button>();
    // The keyboard shift of Login, Register and Forget: the moved form (BgPoint), ztG, point1, point2.
    static GameObject Form(MonoBehaviour panel)
    {
        var g = panel.gameObject;
        var bg = Ui(g, "Bg");
        // The field names are shared by Login, Register and Forget, which have different types, so
        // the fields are set by reflection. The form Bg is returned for the caller to fill.
        void Set(string f, object v) => panel.GetType().GetField(f).SetValue(panel, v);
        Set("BgPoint", bg.transform);
        Set("ztG", Off(Img(g, "ztG").gameObject));
        Set("point1", Ui(g, "point1").transform);
        Set("point2", Ui(g, "point2").transform);
        return bg;
    }
    static MoviePlayerManager Player(GameObject p)
    {
        var m = Add<MoviePlayerManager>(p, "Video");
        var g = m.gameObject;
        // The screen and the three sliders start hidden, while imageBg shows.
        m.MovieScreen = Off(Ui(g, "MovieScreen", typeof(RawImage))).GetComponent<RawImage>();
        m.imageBg = Img(g, "imageBg").gameObject;
        Slider S(string n) => Off(Ui(g, n, typeof(Slider))).GetComponent<Slider>();
        m.LightnessSlider = S("LightnessSlider");
        m.VolumeSlider = S("VolumeSlider");
        m.PlaySlider = S("PlaySlider");
        // The screen's event triggers: a tap plays or pauses, a swipe on the left half sets the
        // brightness, on the right half the volume; the progress bar seeks while dragged.
        Trigger(m.MovieScreen.gameObject, m, (EventTriggerType.PointerClick, "PlayOrStop"));
        Trigger(Ui(m.MovieScreen.gameObject, "Left"), m, (EventTriggerType.Drag, "ChangeLight"));
        Trigger(Ui(m.MovieScreen.gameObject, "Right"), m, (EventTriggerType.Drag, "ChangeVolume"));
        Trigger(m.PlaySlider.gameObject, m, (EventTriggerType.BeginDrag, "PlaySliderBegainDrag"),
            (EventTriggerType.Drag, "PlaySliderDragging"), (EventTriggerType.EndDrag, "PlaySliderEndDragging"));
        return m;
    }
    /// <summary>
    /// Adds one EventTrigger, with one persistent entry per pair, in the order given.
    /// </summary>
    static void Trigger(GameObject g, Object target, params (EventTriggerType type, string method)[] entries)
    {
        var t = g.AddComponent<EventTrigger>();
        foreach (var (type, method) in entries)
        {
            var e = new EventTrigger.Entry { eventID = type };
            e.callback.AddPersistentListener(target, method);
            t.triggers.Add(e);
        }
    }
    // A lesson part's icon states, as CurrentBookNei indexes them: locked, to download, downloaded.
    static GameObject[] States(GameObject prefabs, string part)
    {
        // The download icon's fill starts at 0, and its status texts and the full icon's cover
        // start hidden.
        var xia = Ui(prefabs, part + "Xia", typeof(Image));
        var progress = Ui(xia, "Progress");
        Img(progress, "Fill").fillAmount = 0;
        Off(Txt(progress, "Downloading", "下载中").gameObject);
        Off(Txt(progress, "Paused", "已暂停").gameObject);
        var full = Ui(prefabs, part + "Full", typeof(Image));
        Off(Ui(full, "Cover", typeof(RawImage)));
        // The index order matters: 0 is locked, 1 is to download and 2 is downloaded.
        return new[] { Img(prefabs, part + "Suo").gameObject, xia, full };
    }

    static void BuildMain()
    {
        Ui(null, "Main Camera", typeof(Camera));
        Ui(null, "EventSystem", typeof(EventSystem));
        // Kept so the study panels and the Wait object can be handed to it further down.
        var threads = Mgr<ThreadManager>();
        Mgr<Download>();
        Mgr<Loom>();
        Mgr<GetCurrentTime>();
        Mgr<Timer>();
        var buyThis = Mgr<BuyThis>();
        Mgr<AndroidBuy>();
        Mgr<APPStoreClass>();

        // The alert canvas: bg for ShowAlert2, bg_C for ShowAlert (Yes), bg_C2 for ShowAlert(msg, two) (Yes_No).
        var alertGo = Ui(null, "Alert", typeof(Canvas), typeof(Alert));
        var alert = alertGo.GetComponent<Alert>();
        alert.AlertCanvas = alertGo.GetComponent<Canvas>();
        alert.AlertCanvas.enabled = false;
        // Sorting order 10 puts alerts above the main canvas, and the no-network canvas at 20 goes
        // above alerts.
        alert.AlertCanvas.sortingOrder = 10;
        alert.bg = Off(Img(alertGo, "bg").gameObject);
        alert.AlertText2 = Txt(alert.bg, "AlertText2", "");
        // Every alert button, whatever its label, only calls HideAlert.
        On(Btn(alert.bg, "OK", "确定"), alert, "HideAlert");
        alert.bg_C = Off(Img(alertGo, "bg_C").gameObject);
        alert.AlertText = Txt(alert.bg_C, "AlertText", "");
        alert.Yes = On(Btn(alert.bg_C, "Yes", "确定"), alert, "HideAlert");
        alert.bg_C2 = Off(Img(alertGo, "bg_C2").gameObject);
        alert.AlertText_C2 = Txt(alert.bg_C2, "AlertText_C2", "");
        alert.Yes_No = On(Btn(alert.bg_C2, "Yes_No", "确定"), alert, "HideAlert");
        On(Btn(alert.bg_C2, "No", "取消"), alert, "HideAlert");

        // The no-network canvas, shown by ConnectWIFI while the network is off.
        var cwGo = Ui(null, "ConnectWIFI", typeof(Canvas), typeof(ConnectWIFI));
        var cw = cwGo.GetComponent<ConnectWIFI>();
        cw.ConnectWIFI_UI = cwGo.GetComponent<Canvas>();
        cw.ConnectWIFI_UI.enabled = false;
        cw.ConnectWIFI_UI.sortingOrder = 20;
        cw.Alert_UI = alert.AlertCanvas;
        cw.Black_UI = Off(Img(cwGo, "Black").gameObject);
        Txt(cwGo, "Text", "网络连接失败，请检查网络设置");

        var canvas = Ui(null, "Canvas", typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));

        // Login; its form (Bg) is hidden while Register or Forget is open.
        var loginGo = Off(Ui(canvas, "Login", typeof(Image), typeof(Login)));
        var login = loginGo.GetComponent<Login>();
        var lbg = Form(login);
        login.InputUser = In(lbg, "InputUser");
        login.InputPasswd = In(lbg, "InputPasswd", true);
        login.Toggle_SavePasswd = Tg(lbg, "Toggle_SavePasswd", "记住密码", true);
        login.Button_Login = Btn(lbg, "Button_Login", "登录");
        login.Button_Register = Btn(lbg, "Button_Register", "注册");
        login.Button_ForgetPasswd = Btn(lbg, "Button_ForgetPasswd", "忘记密码");

        // The global:: prefix is needed because, inside this class, Register names the static
        // method rather than the component type.
        var regGo = Off(Ui(canvas, "Register", typeof(Image), typeof(global::Register)));
        var reg = regGo.GetComponent<global::Register>();
        var rbg = Form(reg);
        reg.UI_Login = login;
        reg.InputField_User = In(rbg, "InputField_User");
        reg.InputField_YZM = In(rbg, "InputField_YZM");
        reg.Button_GetYZM = Btn(rbg, "Button_GetYZM", "获取验证码");
        reg.InputField_PassWord = In(rbg, "InputField_PassWord", true);
        reg.InputField_PassWord_two = In(rbg, "InputField_PassWord_two", true);
        reg.Text_Location = Ui(rbg, "Text_Location", typeof(Text), typeof(Button)).GetComponent<Text>();
        reg.UI_useragreement = Tg(rbg, "UI_useragreement", "同意《用户服务协议》", false);
        reg.Button_Register = Btn(rbg, "Button_Register", "注册");
        // Back first hides Register and then shows Login's form, in the order the entries were
        // added.
        Show(Hide(Btn(regGo, "Back", "返回"), regGo), lbg);

        var fgGo = Off(Ui(canvas, "Forget", typeof(Image), typeof(Forget)));
        var fg = fgGo.GetComponent<Forget>();
        var fbg = Form(fg);
        fg.InputField_User = In(fbg, "InputField_User");
        fg.InputField_YZM = In(fbg, "InputField_YZM");
        fg.Button_GetYZM = Btn(fbg, "Button_GetYZM", "获取验证码");
        fg.InputField_OldPassWord = In(fbg, "InputField_OldPassWord", true);
        fg.InputField_NewPassWord = In(fbg, "InputField_NewPassWord", true);
        fg.Button_Submit = Btn(fbg, "Button_Submit", "提交");
        // Each form's references to the others are set here, after all three exist.
        fg.UI_Register = regGo;
        fg.LoginBgPoint = lbg;
        Show(Hide(Btn(fgGo, "Back", "返回"), fgGo), lbg);
        login.UI_Register = regGo;
        login.UI_ForgetPasswd = fgGo;
        reg.UI_ForgetPasswd = fgGo;

        // The address picker: Register opens it and calls Loading on child 0.
        var addrGo = Off(Ui(canvas, "Address", typeof(Image)));
        var sa = Add<SelectAddress>(addrGo, "Picker");
        var picker = sa.gameObject;
        // A tab is a Text that also takes clicks, with a Line image under it.
        Text Tab(string n) { var t = Ui(picker, n, typeof(Text), typeof(Button)).GetComponent<Text>(); Img(t.gameObject, "Line"); return t; }
        sa.Text_sheng = Tab("Text_sheng");
        sa.Text_shi = Tab("Text_shi");
        sa.Text_qu = Tab("Text_qu");
        sa.UI_Sheng = Ui(picker, "UI_Sheng");
        sa.UI_Content_Sheng = Ui(sa.UI_Sheng, "Content");
        sa.UI_Shi = Ui(picker, "UI_Shi");
        sa.UI_Content_Shi = Ui(sa.UI_Shi, "Content");
        sa.UI_Qu = Ui(picker, "UI_Qu");
        sa.UI_Content_Qu = Ui(sa.UI_Qu, "Content");
        sa.Button_CloseAddress = Btn(picker, "Button_CloseAddress", "关闭");
        sa.register = reg;
        reg.UI_Address = addrGo;

        // The main UI that Login opens: book city, user centre, download centre, lesson panels.
        var main = Off(Ui(canvas, "Main", typeof(StartOverride)));
        main.GetComponent<StartOverride>().cw = cw;
        login.UI_main = main;
        var bgm = Add<AudioSource>(main, "BGM");
        bgm.loop = true;
        // A looping 60-second stereo clip at 44,100 Hz, shared by the book city and the three
        // study panels.
        bgm.clip = AudioClip.Create("bgm", 44100 * 60, 2, 44100, false);

        var city = Ui(main, "Bookcity", typeof(Image), typeof(BookShow));
        var bookShow = city.GetComponent<BookShow>();
        login.UI_BookCity = city;
        bookShow.BGM = bgm;
        var shelf = Ui(city, "Shelf", typeof(ScrollRect), typeof(ScrollViewdData));
        var shelfView = Ui(shelf, "Viewport");
        ((RectTransform)shelfView.transform).sizeDelta = new Vector2(1920, 1080); // one book a screen
        var shelfContent = Ui(shelfView, "Content", typeof(HorizontalLayoutGroup));
        shelf.GetComponent<ScrollRect>().content = (RectTransform)shelfContent.transform;
        var svd = shelf.GetComponent<ScrollViewdData>();
        // The shelf script and BookShow are given the same Content object.
        svd.Content = bookShow.Content = shelfContent;
        svd.centerWai = Ui(shelf, "centerWai");
        var muteBtn = Btn(city, "Mute");
        var mute = muteBtn.GetComponent<Image>();
        mute.sprite = Resources.Load<Sprite>("sound2");
        // ChangeMute receives the mute button's own Image as its argument.
        On(muteBtn, bookShow, "ChangeMute", mute);
        var menu = Ui(city, "Menu", typeof(VerticalLayoutGroup));
        Btn(city, "XiaLa", "更多").gameObject.AddComponent<XiaLa>().UI_XiaLa = menu;

        var loading = Ui(city, "Loading", typeof(Image), typeof(ShowGameObject));
        bookShow.UI_Loading = login.UI_Loading = loading;
        var sgo = loading.GetComponent<ShowGameObject>();
        // The spinner text is G, and L is the Login object.
        sgo.G = Txt(loading, "Spinner", "加载中…").gameObject;
        sgo.L = loginGo;

        // 课: the lessons of one volume, with the volume's buy dialog and pay dialog.
        var ke = Off(Ui(city, "课", typeof(Image), typeof(CurrentBookKe)));
        var bookKe = ke.GetComponent<CurrentBookKe>();
        bookShow.UI_Ke = ke;
        bookKe.UI_Back = Btn(ke, "UI_Back", "返回");
        bookKe.Button_Buy = Btn(ke, "Button_Buy", "购买本册");
        bookKe.Content = Ui(ke, "Content", typeof(VerticalLayoutGroup));
        // The buy manager and the lesson list share one content transform.
        buyThis.content_UI = bookKe.Content.transform;
        bookKe.TanChuang = Dialog(ke, "TanChuang", "确定", "取消");
        // The first button, 确定, now runs two entries: closing the dialog, then ClickTanChuangYes.
        On(B(bookKe.TanChuang, 1), bookKe, "ClickTanChuangYes");
        // Each pay dialog button only closes the dialog.
        bookKe.TanChuang2 = Dialog(ke, "TanChuang2", "支付宝", "微信", "关闭");
        bookKe.fkk_UI = Off(Img(ke, "fkk_UI").gameObject);
        Txt(bookKe.fkk_UI, "Text", "正在使用移动网络下载");
        On(Btn(bookKe.fkk_UI, "Close", "知道了"), bookKe, "Back");
        // The iOS build's App Store buttons: 快乐识字 第一册 (chapter 12 = the whole volume) and its lesson 1.
        var store = Ui(ke, "AppStore");
        // Chapter numbers are unsigned; 12 stands for the whole volume, as noted above.
        foreach (var (n, ch) in new[] { ("第一册", 12u), ("口耳目", 1u) })
        {
            var pb = Btn(store, n, "App Store 购买快乐识字" + n).gameObject.AddComponent<PurchaseFuncBind>();
            pb.BookName = "快乐识字";
            pb.ChapterNo = ch;
            pb.Type = ContentType.All;
        }

        // 解锁课程弹框: child 1 the pay dialog, child 2 the confirm dialog (its button 2 confirms).
        var unlock = Ui(city, "解锁课程弹框");
        Off(Ui(unlock, "Tip"));
        Dialog(unlock, "PayDialog", "支付宝", "微信", "关闭");
        Dialog(unlock, "ConfirmDialog", "取消", "确定");

        var ucGo = Off(Ui(main, "UserCenter", typeof(Image), typeof(UserCenter)));
        var uc = ucGo.GetComponent<UserCenter>();
        uc.userMessage = Txt(ucGo, "userMessage", "");
        uc.logout = Btn(ucGo, "logout", "退出登录");
        uc.xiugai_UI = Off(Img(ucGo, "xiugai_UI").gameObject);
        uc.oldMiMa = In(uc.xiugai_UI, "oldMiMa", true);
        uc.newMiMa = In(uc.xiugai_UI, "newMiMa", true);
        uc.ensureMiMa = In(uc.xiugai_UI, "ensureMiMa", true);
        uc.ensureChange = Btn(uc.xiugai_UI, "ensureChange", "确定修改");
        Hide(Btn(uc.xiugai_UI, "Close", "关闭"), uc.xiugai_UI);
        // The change-password panel is shown first, and then initXiuGai runs.
        On(Show(Btn(ucGo, "ChangePassword", "修改密码"), uc.xiugai_UI), uc, "initXiuGai");
        var wx = Off(Ui(ucGo, "WeChat", typeof(Image), typeof(Jumpweixin)));
        var jump = wx.GetComponent<Jumpweixin>();
        jump.ixlatix365 = new Texture2D(4, 4) { name = "ixlatix365" };
        On(Btn(wx, "JumpWeiXin", "打开推广页"), jump, "JumpWeiXin");
        On(Btn(wx, "JumpWeiXinLLQ", "打开小程序"), jump, "JumpWeiXinLLQ");
        Hide(Btn(wx, "Close", "关闭"), wx);
        Show(Btn(ucGo, "Follow", "关注公众号"), wx);
        Hide(Btn(ucGo, "Back", "返回"), ucGo);

        var dcGo = Off(Ui(main, "下载中心UI", typeof(Image), typeof(DownloadCentre)));
        var dc = dcGo.GetComponent<DownloadCentre>();
        dc.Button_Ce = Ui(dcGo, "Button_Ce");
        // Each volume button gets a hidden Line underline. Line lists them in the same order as
        // the volume names.
        dc.Line = new[] { "第一册", "第二册", "第三册", "第四册" }
            .Select(n => Off(Img(Btn(dc.Button_Ce, n, n).gameObject, "Line").gameObject)).ToArray();
        dc.bemaking = Off(Txt(dcGo, "bemaking", "正在制作中").gameObject);
        dc.Content = Ui(Ui(dcGo, "List"), "Content", typeof(VerticalLayoutGroup));
        dc.goKe = ke;
        Hide(Btn(dcGo, "Back", "返回"), dcGo);
        Show(Btn(menu, "UserCenter", "用户中心"), ucGo);
        Show(Btn(menu, "Download", "下载中心"), dcGo);

        // StudyContent: children 0, 1, 2 are the character, game and reading panels.
        var study = Ui(main, "StudyContent");
        threads.studyContent = study;
        var rzGo = Off(Ui(study, "认字", typeof(Image), typeof(RenZi)));
        var rz = rzGo.GetComponent<RenZi>();
        rz.mpm = Player(rzGo);
        // The player's close button calls ClosePlayer on the player itself.
        On(Btn(rz.mpm.gameObject, "Close", "关闭"), rz.mpm, "ClosePlayer");
        var listP = Ui(rzGo, "List_P");
        rz.List_P = listP.transform;
        rz.list_UI = Ui(listP, "list_UI", typeof(GridLayoutGroup)).transform;
        rz.next_UI = Btn(rzGo, "next_UI").transform;
        rz.mute = On(Btn(rzGo, "mute"), rz, "Mute");
        rz.play = On(Btn(rzGo, "play"), rz, "ClickPlayButton");
        rz.reset = On(Btn(rzGo, "reset", "换色"), rz, "ClickResetButton");
        On(Btn(rzGo, "Full", "全文"), rz, "FullFunction");
        On(Btn(rzGo, "Back", "返回"), rz, "Back");
        // The full-text view starts hidden and carries its own AudioSource.
        rz.full_UI = Off(Ui(rzGo, "full_UI", typeof(Image), typeof(AudioSource)));
        rz.CaiTu = Img(rz.full_UI, "CaiTu");
        On(Btn(rz.full_UI, "Back", "返回"), rz, "BackPlay");
        rz.bgm = bgm;
        rz.mute_UI = mute;

        // GamePanel adds its objects after the Back button, so Back stays the panel's first child.
        var yxGo = Off(Ui(study, "游戏", typeof(YouXi)));
        var yx = yxGo.GetComponent<YouXi>();
        yx.UI_bookcity = city;
        yx.bgm = bgm;
        yx.mute_UI = mute;
        Hide(Btn(yxGo, "Back", "返回"), yxGo);
        GamePanel.Build(yxGo);

        var ydGo = Off(Ui(study, "阅读", typeof(Image), typeof(YueDu)));
        var yd = ydGo.GetComponent<YueDu>();
        yd.mpm = Player(ydGo);
        yd.yuSu_UI = Ui(ydGo, "yuSu_UI");
        // Each speed button hides the speed picker and then starts its video.
        On(Hide(Btn(yd.yuSu_UI, "Kuai", "快速朗读"), yd.yuSu_UI), yd, "PlayVideoKuai");
        On(Hide(Btn(yd.yuSu_UI, "Man", "慢速朗读"), yd.yuSu_UI), yd, "PlayVideoMan");
        On(Btn(ydGo, "Back", "返回"), yd, "Back");
        yd.bgm = bgm;
        yd.mute_UI = mute;

        // Looked up by name: "Down" holds the running downloads, "GameObject" is what each is
        // copied from, "Wait" child 0 is the unpacking spinner.
        Ui(canvas, "Down");
        Ui(canvas, "GameObject");
        var wait = Ui(canvas, "Wait");
        Off(Ui(wait, "Loading", typeof(Image), typeof(Wait)));
        // The label goes under Loading, the Wait object's child 0.
        Txt(wait.transform.GetChild(0).gameObject, "Text", "加载中…");
        threads.wait = yx.wait = wait;

        // The splash fades in for 2 s, then opens Login.
        var splash = Ui(canvas, "Splash", typeof(Image), typeof(HideImage));
        splash.GetComponent<HideImage>().main_UI = loginGo;
        // The background and both images start fully transparent, so the fade begins from nothing.
        foreach (var i in new[] { splash.GetComponent<Image>(), Img(splash, "Logo"), Img(splash, "Title") }) i.color = new Color(1, 1, 1, 0);

        // Prefabs.
        var pf = Off(Ui(null, "Prefabs"));
        var ce = Ui(pf, "BookCe", typeof(RawImage), typeof(Button), typeof(CurrentBookCe));
        var tao = Ui(pf, "BookTao", typeof(Image), typeof(CurrentBookTao));
        var bt = tao.GetComponent<CurrentBookTao>();
        bt.Prefab_bookCe = ce;
        bt.Button_free = Btn(tao, "Button_free", "免费试学");
        bt.Left = Btn(tao, "Left", "<");
        bt.Right = Btn(tao, "Right", ">");
        // The volume's books sit under the nested Scroll, Viewport and Content objects.
        bt.Content = Ui(Ui(Ui(tao, "Scroll"), "Viewport"), "Content", typeof(HorizontalLayoutGroup));
        bt.centerNai = Ui(tao, "centerNai");
        bookShow.Prefab_bookTao = tao;

        var nei = Ui(pf, "BookKe", typeof(Image), typeof(CurrentBookNei));
        var bn = nei.GetComponent<CurrentBookNei>();
        Txt(nei, "Name", "");
        Off(Ui(nei, "bt", typeof(RawImage)));
        bn.Icon1 = Btn(nei, "Icon1").gameObject;
        bn.Icon2 = Btn(nei, "Icon2").gameObject;
        bn.Icon3 = Btn(nei, "Icon3").gameObject;
        // The state icons for each part are kept under the Prefabs root, in the order States
        // returns them.
        bn.shizi = States(pf, "Rz");
        bn.youxi = States(pf, "Yx");
        bn.yuedu = States(pf, "Yd");
        bn.fkk = ke;
        bookKe.Prefab_Ke = nei;

        var rm = Ui(pf, "ResourceMessage", typeof(Image), typeof(ResourceMessage)).GetComponent<ResourceMessage>();
        Txt(rm.gameObject, "Title", "");
        rm.play = Btn(rm.gameObject, "play", "播放");
        rm.delete = Btn(rm.gameObject, "delete", "删除");
        dc.prefabs = rm.gameObject;

        // The character template is a button with an empty label.
        rz.Prefab_Zi = Btn(pf, "Zi", "").gameObject;
        var item = Ui(pf, "AddressItem");
        // Each address item's Mark sits under its Text.
        Ui(Txt(item, "Text", "").gameObject, "Mark");
        sa.Prefab_Text = item;
        sa.DuiHao = Img(pf, "DuiHao").gameObject;
    }
}
