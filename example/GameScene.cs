// The Unity host's part: the mini-game scene "scene", built in code as the editor would have saved
// it. YouXi loads it additively with the lesson's game bundle open: the bundle names the game
// manager (GameManage or a variant) on its first line and the characters to find on the next ones
// (each also its sound, "字 [seconds]"). The scene holds that manager with its Animator, the
// characters to tap (GameCanvas/Zi0, Zi1, ...), AudioManager, GameData, MoviePlayerManager_game and
// the objects the variant's fields name (under Stage). Rounds take three characters (XiaoMa two).
// The Animator controller's clips carry the scene's animation events; AnimatorStates plays them as
// the engine's state machine would. Each character's DOTweenAnimation "1" calls Wait when done.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DG.Tweening;
using LuaTest;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the mini-game scene in code from the lesson's game bundle. Fields are filled by name
/// through reflection, so each manager variant receives only the fields it declares; the fields'
/// declared types decide which objects get made.
/// </summary>
public static class GameScene
{
    /// <summary>The game bundle the scene is built from: YouXi's, kept for InitScene's reload.</summary>
    public static AssetBundle Bundle;

    // Each variant's clips besides "start" (StartGame): "clip=event time,event:argument time;...".
    // pass<k> plays while SetAnim is k ('#' is k-1), wrong while it is 99, the others on their trigger.
    static readonly Dictionary<string, string> Controllers = new Dictionary<string, string>
    {
        ["GameManage"] = "pass=animStart .5,animEnd 1.5;wrong=animEndFalse 1;ToLook=playMidAudio .5,MiddleEnd 2",
        ["GameManage_multiple"] = "pass=animStartAndEnd 1;wrong=animEndFalse 1;ToLook=playMidAudioAndEnd 0;ToLook2=PlayVideo 1",
        ["GameManage_XiaoyYang"] = "pass=ShowSpray:# .2,eHide:# .3,animStartAndEnd .5,animPause:guo|0.5 .6;ToLook=playMidAudio .5,MiddleEnd 2",
        ["GameManage_TaiYang"] = "pass=HuaChange:# .3,animStart .5,animEnd 1.5;wrong=animEnd 1;ToLook=playMidAudioAndEnd 0",
        ["GameManage_XiaoNiu"] = "pass=animStartAndEnd .5,animEnd 1.5;wrong=animEndWrong 1;ToLook=playMidAudio .5,MiddleEnd 2",
        ["GameManage_Dog"] = "pass=animStart .5,animEnd 1.5;wrong=animEnd 1;ToLook=playMidAudioAndEnd 0",
        ["GameManage_LaChe"] = "pass=animStart .3,animPause:Water|0.3|1|0.3|0 .6;wrong=WaitWrong 0;ToLook=WaitplayMidAudioAndEnd 0;ToLook2=WaitplayMidAudioAndEnd2 0",
        ["GameManage_ShuYe"] = "pass=playAnimation:fall .2,animStart .5,animEnd 1.5;wrong=animEnd 1;ToLook=playMidAudio .5,MiddleEnd 2",
        ["GameManage_XiaoMa"] = "pass=animStart .5,animEnd 1.5;wrong=animEnd 1;ToLook=playMidAudio .5,MiddleEnd 2;59=;599=",
        ["GameManage_YueLiang"] = "pass=animStart .5,animEnd 1.5;wrong=animEnd 1;ToLook=ChangeYue .2,playMidAudioAndEnd .3",
        ["GameManage_Zhu"] = "pass=animStart .5;wrong=;ToLook=playMidAudio .5,MiddleEnd 2",
    };
    // The manager's scene objects hidden at the start (the others show; a character's start hidden, but startEnd).
    static readonly string[] HiddenAtStart = { "End", "flag", "spray", "langan2", "langan3", "yueliang2" };

    /// <summary>
    /// Works from YouXi's bundle. The first asset name picks the manager type and the remaining
    /// names are the characters, split into rounds. Then it creates the manager, audio, data,
    /// characters, buttons and Stage objects, and finally the video player.
    /// </summary>
    public static void Build()
    {
        // When no YouXi is in the loaded scenes, Bundle keeps the value stored by an earlier
        // build, so InitScene's reload builds from the same bundle.
        var yx = Object.FindObjectOfType<YouXi>();
        if (yx != null) Bundle = yx.ab;
        // Nothing is built if there is no bundle, if the first asset name does not resolve to a
        // type in YouXi's assembly, or if that type has no clip spec in Controllers.
        string[] assets = Bundle?.GetAllAssetNames();
        Type type = assets == null ? null : typeof(YouXi).Assembly.GetType(assets[0]);
        if (type == null || !Controllers.ContainsKey(type.Name)) return;
        string[] zi = assets.Skip(1).ToArray();
        // rounds is a ceiling division. For example, 7 characters with size 3 give (7 + 2) / 3 = 3
        // rounds, and 5 characters for XiaoMa (size 2) also give 3.
        int size = type == typeof(GameManage_XiaoMa) ? 2 : 3, rounds = (zi.Length + size - 1) / size;
        // Gives each round's character count, with only the last round able to be short. For 7
        // characters in rounds of 3 this is 3, 3, 1; for 5 in rounds of 2 it is 2, 2, 1.
        int[] num = Enumerable.Range(0, rounds).Select(r => Math.Min(size, zi.Length - r * size)).ToArray();

        new GameObject("Main Camera", typeof(Camera));
        var stage = new GameObject("Stage");
        var canvas = new GameObject("GameCanvas", typeof(Canvas));
        // The Animator, the manager and AnimatorStates share one object, so the clip events that
        // AnimatorStates sends with SendMessage reach the manager's methods.
        var go = new GameObject(type.Name, typeof(Animator), type, typeof(AnimatorStates));
        var m = go.GetComponent(type);
        var anim = go.GetComponent<Animator>();
        // passes is one more than the character count, so 7 characters yield clips pass1 to pass8
        // alongside start, wrong and the trigger clips.
        anim.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = Clips(Controllers[type.Name], zi.Length + 1) };
        Set(m, "player", anim);

        var am = new GameObject("AudioManager", typeof(AudioManager)).GetComponent<AudioManager>();
        am.audioSource2 = Child(am.gameObject, "Source2", true, typeof(AudioSource)).GetComponent<AudioSource>();
        Set(m, "AudioPlayer", am);
        string[] names = num.Select((_, r) => "round" + (r + 1)).ToArray();
        // The fixed sound names plus one "round<n>" per round become dictionary keys. Each value
        // is a one-second mono clip at 44,100 Hz named after its key.
        Set(m, "AudioClips", new[] { "play1", "play2", "anjian", "wrong", "ye", "caomei", "浇水", "guohe", "59", "599" }.Concat(names)
            .ToDictionary(n => n, n => AudioClip.Create(n, 44100, 1, 44100, false)));
        var data = ScriptableObject.CreateInstance<GameData>();
        // Each character gets a 4×4 texture named after it and the audio clip the bundle holds
        // under the same name.
        data.Characters = zi.Select(z => new CharacterData
        { CharacterName = z, NormalSpritePath = new Texture2D(4, 4) { name = z }, CharAudio = Bundle.LoadAsset<AudioClip>(z) }).ToArray();
        Set(m, "data", data);
        Set(m, "num", num);
        Set(m, "names", names);
        Set(m, "waitTime", 1f);
        Set(m, "waitTimeEnd", 1f);
        // Only the GameManage_multiple variant gets isLook2 set to true.
        Set(m, "isLook2", type == typeof(GameManage_multiple));
        Set(m, "cs", new[] { canvas.GetComponent<Canvas>() });
        // The colour ramps with i: i = 0 gives (0, 1, 0.5) and i = 9 gives (1, 0, 0.5). The
        // material is named with the prefix plus the index, for example TargetM4.
        Material Mat(string n, int i) => new Material(Shader.Find("Standard")) { name = n + i, color = new Color(i / 9f, 1 - i / 9f, 0.5f) };
        // YanSe holds one single-material array per round, TargetM holds nine materials, and
        // matert holds one material per round.
        Set(m, "YanSe", Enumerable.Range(0, rounds).Select(r => new[] { Mat("YanSe", r) }).ToArray());
        Set(m, "TargetM", Enumerable.Range(0, 9).Select(i => Mat("TargetM", i)).ToArray());
        Set(m, "matert", Enumerable.Range(0, rounds).Select(r => Mat("matert", r)).ToArray());

        // Makes an active button with a Text child carrying the label. Its click is a persistent
        // call to the named method on target.
        Button Btn(GameObject p, string n, string label, Component target, string method)
        {
            var b = Child(p, n, true, typeof(Image), typeof(Button)).GetComponent<Button>();
            Child(b.gameObject, "Text", true, typeof(Text)).GetComponent<Text>().text = label;
            b.onClick.AddPersistentListener(target, method);
            return b;
        }
        // The list is built as an instance of allCharacters' own declared type. Its generic
        // argument gives the character component that this variant uses, for example
        // Character_multiple.
        var list = (IList)Activator.CreateInstance(type.GetField("allCharacters").FieldType);
        Type ct = list.GetType().GetGenericArguments()[0];
        // Only as many characters are made as the first round holds. That is the largest count,
        // because only the last round can be shorter.
        for (int i = 0; i < num[0]; i++)
        {
            var z = Child(canvas, "Zi" + i, true, typeof(RawImage), ct, typeof(DOTweenAnimation));
            var c = z.GetComponent(ct);
            var tween = z.GetComponent<DOTweenAnimation>();
            tween.id = "1";
            tween.duration = 0.5f;
            // When a character's tween "1" completes, it calls Wait on that character's component.
            tween.onComplete.AddPersistentListener(c, "Wait");
            var shake = Child(z, "Shake", true, typeof(DOTweenAnimation)).GetComponent<DOTweenAnimation>();
            shake.id = "1";
            shake.duration = 0.3f;
            // Each character gets its own Slot under Stage to hold the 3D objects its fields name.
            var slot = Child(stage, "Slot" + i, true);
            // Among the character's objects only startEnd starts shown, and every array or list
            // field gets a single object.
            Objects(c, slot, rounds, n => n == "startEnd", n => 1);
            Set(c, "isTatgetPosition", true);
            // For Character_multiple, luaOnClick3 shows the Model under the character's slot and
            // luaOnClick2 hides it again. The Model starts inactive.
            if (ct == typeof(Character_multiple))
                Lua(z, "function luaOnClick3() Model:SetActive(true) end function luaOnClick1() end function luaOnClick2() Model:SetActive(false) end",
                    ("Model", Child(slot, "Model", false, typeof(MeshRenderer))));
            list.Add(c);
        }
        Set(m, "allCharacters", list);
        Btn(canvas, "TryAgain", "再听一遍", m, "TryAgain");
        Btn(canvas, "Back", "返回", m, "Back");
        // The end panel starts hidden. Its Again button calls InitScene on the manager.
        var end = Child(canvas, "GameEnd", false, typeof(Image));
        Child(end, "Text", true, typeof(Text)).GetComponent<Text>().text = "真棒！";
        Btn(end, "Again", "再玩一次", m, "InitScene");
        Btn(end, "Back", "返回", m, "Back");
        Set(m, "GameEnd", end);
        // Every public Animation field gets its own active child under Stage, named after the
        // field.
        foreach (var f in type.GetFields().Where(f => f.FieldType == typeof(Animation)))
            f.SetValue(m, Child(stage, f.Name, true, typeof(Animation)).GetComponent<Animation>());
        // The manager's empty object fields are filled under Stage, and the names in HiddenAtStart
        // start hidden. Counts depend on the character count: with 6 characters, spray gets 6
        // objects, e gets 13, huaM gets 14 and every other array gets 1.
        Objects(m, stage, rounds, n => !HiddenAtStart.Contains(n), n => n == "spray" ? zi.Length : n == "e" ? zi.Length + 7 : n == "huaM" ? 2 * zi.Length + 2 : 1);
        // This runs after the loops above so that the anim field already refers to an object under
        // Stage. The hide and show components share one model array, and the show component's UI
        // list holds the end panel.
        if (m is GameManage_XiaoyYang xy)
        {
            var hide = xy.anim.gameObject.AddComponent<HideModel_XiaoYang>();
            var show = xy.anim.gameObject.AddComponent<ShowModel_XiaoYang>();
            show.hm = hide;
            show.model = hide.model = new[] { new[] { Mat("Sheep", 0) } };
            show.UI = new[] { end };
        }
        // Each luaOnClick1 on the manager raises n by one and writes it into the Round text, so
        // the first call shows 第1轮.
        if (m is GameManage_multiple)
        {
            var round = Child(canvas, "Round", true, typeof(Text));
            Lua(go, "n = 0 function luaOnClick1() n = n + 1 Round:GetComponent('Text').text = '第' .. n .. '轮' end", ("Round", round));
        }

        var video = new GameObject("Video", typeof(MoviePlayerManager_game)).GetComponent<MoviePlayerManager_game>();
        video.MovieScreen = Child(video.gameObject, "MovieScreen", false, typeof(RawImage), typeof(PlayVideoGame)).GetComponent<RawImage>();
        // The screen's PlayVideoGame drives the VideoPlayer taken from the Video object itself.
        video.MovieScreen.GetComponent<PlayVideoGame>().player = video.GetComponent<VideoPlayer>();
        video.PlaySlider = Child(video.gameObject, "PlaySlider", false, typeof(Slider)).GetComponent<Slider>();
    }

    /// <summary>
    /// Looks up only public instance fields. When the type lacks the field, the call does nothing,
    /// which lets one Build serve every variant.
    /// </summary>
    static void Set(object o, string field, object value) => o.GetType().GetField(field)?.SetValue(o, value);

    /// <summary>
    /// The parent's local layout is kept, and the active state is set at creation.
    /// </summary>
    static GameObject Child(GameObject parent, string name, bool active, params Type[] comps)
    {
        var g = new GameObject(name, comps);
        g.transform.SetParent(parent.transform, false);
        g.SetActive(active);
        return g;
    }

    // The scene objects a script's GameObject fields name that are still empty: 3D models under parent.
    static void Objects(Component c, GameObject parent, int rounds, Func<string, bool> shown, Func<string, int> count)
    {
        // Makes k objects, named n when k is 1 and n0 to n(k-1) otherwise. Each gets a
        // MeshRenderer with its own Standard material, and shown(n) sets its active state.
        GameObject[] Make(string n, int k) => Enumerable.Range(0, k).Select(i =>
        {
            var g = Child(parent, k > 1 ? n + i : n, shown(n), typeof(MeshRenderer));
            g.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
            return g;
        }).ToArray();
        // Fields already set are left alone: a GameObject or array only when null, a list only
        // when empty. Jagged arrays are always replaced with one single-object array per round,
        // named field plus round, so a field guo over 3 rounds gives guo0, guo1 and guo2.
        foreach (var f in c.GetType().GetFields())
        {
            object v = f.GetValue(c);
            if (f.FieldType == typeof(GameObject) && v == null) f.SetValue(c, Make(f.Name, 1)[0]);
            else if (f.FieldType == typeof(GameObject[]) && v == null) f.SetValue(c, Make(f.Name, count(f.Name)));
            else if (f.FieldType == typeof(List<GameObject>) && ((List<GameObject>)v).Count == 0) f.SetValue(c, Make(f.Name, count(f.Name)).ToList());
            else if (f.FieldType == typeof(GameObject[][])) f.SetValue(c, Enumerable.Range(0, rounds).Select(r => Make(f.Name + r, 1)).ToArray());
        }
    }

    /// <summary>
    /// The scripts reach the given objects under the names paired with them (Model, Round). The
    /// audio and material tables are left empty.
    /// </summary>
    static void Lua(GameObject g, string script, params (string name, GameObject obj)[] objects)
    {
        var lb = g.AddComponent<LuaBehaviour>();
        lb.luaScript = new TextAsset(script);
        lb.LuaBehaviourName = "";
        lb.allGameObject = objects.Select(o => new AllGameObject { name = o.name, gObject = o.obj }).ToArray();
        lb.modelAudioClip = new ModelAudioClip[0];
        lb.modelMaterial = new ModelMaterial[0];
    }

    /// <summary>
    /// Prefixes a start clip whose StartGame event fires at 1 s. An entry reads "clip=name[:arg]
    /// time,...". For example, "ShowSpray:# .2" in pass3 becomes ShowSpray with int 2 at 0.2 s, and
    /// "wrong=" gives a clip with no events and length 0.
    /// </summary>
    static AnimationClip[] Clips(string spec, int passes)
    {
        var clips = new List<AnimationClip>();
        foreach (var s in ("start=StartGame 1;" + spec).Split(';'))
        {
            var p = s.Split('=');
            // Only pass expands into pass1 to passN; every other clip is made once, with k = 0.
            foreach (int k in p[0] == "pass" ? Enumerable.Range(1, passes) : new[] { 0 })
            {
                var clip = new AnimationClip { name = p[0] == "pass" ? "pass" + k : p[0] };
                foreach (var e in p[1].Split(',', StringSplitOptions.RemoveEmptyEntries))
                {
                    var w = e.Split(' ');
                    var f = w[0].Split(':');
                    // The invariant culture makes ".5" parse as half a second whatever the
                    // machine's locale.
                    var ev = new AnimationEvent { functionName = f[0], time = float.Parse(w[1], CultureInfo.InvariantCulture) };
                    if (f.Length > 1 && f[1] == "#") ev.intParameter = k - 1;
                    else if (f.Length > 1) ev.stringParameter = f[1];
                    clip.AddEvent(ev);
                    // A clip ends at its last event's time. In "animStart .5,animEnd 1.5" the
                    // length is 1.5 s.
                    clip.length = Math.Max(clip.length, ev.time);
                }
                clips.Add(clip);
            }
        }
        return clips.ToArray();
    }
}

/// <summary>The Animator's controller as the engine runs it: the state "start" on load, then pass k
/// while SetAnim is k, wrong while it is 99, a trigger's state when it is set; each state plays its
/// clip at the Animator's speed, sending the clip's events (also those added at run time) to the
/// scripts on this object, and is left when the clip ends.</summary>
public class AnimatorStates : MonoBehaviour
{
    /// <summary>
    /// The animator is set in Start, so Update relies on Start having run first.
    /// </summary>
    Animator animator;
    /// <summary>
    /// The state being played, or null while no state is active.
    /// </summary>
    AnimationClip clip;
    /// <summary>
    /// The name of the last finished pass or wrong clip. It stops that state from replaying while
    /// SetAnim keeps the same value.
    /// </summary>
    string done;
    /// <summary>
    /// The time spent in the current state, scaled by the animator's speed.
    /// </summary>
    float t;
    /// <summary>
    /// How many of the current clip's events, in time order, have already been sent.
    /// </summary>
    int fired;

    AnimationClip[] Clips => animator.runtimeAnimatorController.animationClips;

    void Start()
    {
        animator = GetComponent<Animator>();
        // When no start clip exists, Enter receives null and the object stays idle until SetAnim
        // or a trigger picks a state.
        Enter(Clips.FirstOrDefault(c => c.name == "start"));
    }

    void Enter(AnimationClip c)
    {
        clip = c;
        t = 0;
        fired = 0;
        if (c) animator.Play(c.name);
    }

    /// <summary>
    /// SetAnim 0 asks for "pass0", which no controller has, since passes start at pass1. In that
    /// case only a set trigger can start a state.
    /// </summary>
    void Update()
    {
        int k = animator.GetInteger("SetAnim");
        string want = k == 99 ? "wrong" : "pass" + k;
        // Once SetAnim moves away from a finished state, done is cleared, so returning to that
        // value plays the clip again.
        if (done != want) done = null;
        if (clip == null)
        {
            // The state that SetAnim asks for wins. Otherwise the first clip that is neither pass
            // nor wrong and whose trigger is set is chosen.
            var next = want == done ? null : Clips.FirstOrDefault(c => c.name == want);
            next ??= Clips.FirstOrDefault(c => !c.name.StartsWith("pass") && c.name != "wrong" && animator.GetBool(c.name));
            if (next == null) return;
            // Resetting the trigger consumes it, so one SetTrigger plays its state once.
            animator.ResetTrigger(next.name);
            Enter(next);
        }
        // An animator speed of 0 holds the state and its pending events where they are.
        t += Time.deltaTime * animator.speed;
        // Sorting again every frame takes in events added to the clip while it plays.
        var events = clip.events.OrderBy(e => e.time).ToArray();
        // A long frame sends every event whose time has passed, in time order.
        while (fired < events.Length && events[fired].time <= t)
        {
            var e = events[fired++];
            // Sends the string parameter when it is not null, and otherwise the boxed int
            // parameter.
            SendMessage(e.functionName, e.stringParameter ?? (object)e.intParameter);
        }
        // The state is left only when its time has passed the length and all its events have been
        // sent, so an event added later than the length still fires first.
        if (t >= clip.length && fired >= events.Length) { done = clip.name; clip = null; }
    }
}
