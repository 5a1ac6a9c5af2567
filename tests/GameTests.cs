/*
 * Plays each game manager variant in the game scene and checks its rounds, sounds and scenery. It
 * also follows the full path from a downloaded lesson into the game and back. Open writes a bundle
 * file naming the manager and the characters, loads the scene and stores the manager in G, which
 * Right, Ready, Flag and the tests read afterwards. Until runs frames and collects every clip the
 * AudioManager plays into Heard, which Open clears. PlayAll answers prompts until GameEnd shows,
 * then checks the rounds against the characters cut into slices of three, or of two for XiaoMa.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class GameTests
{
    const string Five = "日月水火口", Eleven = "金木水火土天人山川云雨";
    /// <summary>
    /// Names of clips heard since the last Open, held in one static set shared by all tests.
    /// </summary>
    static readonly HashSet<string> Heard = new HashSet<string>();

    /// <summary>
    /// The manager of the last opened game, dynamic so that fields are read by name; a test that
    /// restarts the game must set it again.
    /// </summary>
    static dynamic G;

    // Opens the game scene on a game bundle (the manager's name, then the characters), as YouXi hands it over.
    static dynamic Open(string variant, string zi)
    {
        string f = Path.Combine(App.Temp, "game.scene");
        // The manager's name goes on the first line, and each character on its own line after it.
        File.WriteAllLines(f, zi.Select(c => c.ToString()).Prepend(variant));
        GameScene.Bundle = AssetBundle.LoadFromFile(f);
        SceneManager.LoadScene("scene");
        // One step after loading lets the scene's objects exist before the manager is looked up.
        Loop.Step();
        Heard.Clear();
        return G = App.Find(variant).GetComponent(variant);
    }
    static GameObject Obj(string path) => GameObject.Find(path) ?? throw new Exception("no " + path);
    static GameObject End => Obj("GameCanvas").transform.Find("GameEnd").gameObject;
    static bool On(string stagePath) => Obj("Stage").transform.Find(stagePath).gameObject.activeSelf;
    static string Playing => Obj("AudioManager").GetComponent<AudioSource>().clip.name;
    // Runs frames, noting what the AudioManager plays.
    static bool Until(Func<bool> done, Action frame = null) => App.Until(() =>
    {
        if (Obj("AudioManager").GetComponent<AudioSource>().isPlaying) Heard.Add(Playing);
        frame?.Invoke();
        return done();
    });
    /// <summary>
    /// The flags are static fields of the character type, found as the generic argument of the
    /// allCharacters list.
    /// </summary>
    static bool Flag(string name) => (bool)((object)G.allCharacters).GetType().GetGenericArguments()[0].GetField(name).GetValue(null);
    // A tap counts once the prompt was read out and no animation plays.
    static bool Ready() => Flag("Responding") && !Flag("IsPlay") && (int)G.player.GetInteger("SetAnim") == 0;
    static string Right => G.RightCharacter;
    // The characters on screen: slot and character.
    static List<(int slot, string zi)> Shown() => Enumerable.Range(0, 3).Select(i => GameObject.Find("GameCanvas/Zi" + i)).Where(z => z != null)
        .Select(z => (int.Parse(z.name.Substring(2)), (string)((dynamic)z.GetComponents<MonoBehaviour>().First(c => c.GetType().Name.StartsWith("Character"))).thisCharacter)).ToList();
    /// <summary>
    /// Taps the first shown character that matches, using the slot number taken from its Zi name.
    /// </summary>
    static void Tap(Func<(int slot, string zi), bool> which) => App.Do("press GameCanvas/Zi" + Shown().First(which).slot);

    // Plays the game to its end: a wrong tap first, then each character the prompt names. Checks the
    // round rules on the way: each round shows its slice of the characters and asks each once.
    static void PlayAll(string zi, Action frame = null)
    {
        var rounds = new SortedDictionary<int, string>();
        // Each pass waits until the game ends or a prompt is ready, and the loop stops once it has
        // ended.
        while (Until(() => End.activeSelf || Ready() && !string.IsNullOrEmpty(Right), frame) && !End.activeSelf)
        {
            string right = Right;
            string shown = string.Join(",", Shown());
            if (rounds.Count == 0)
            {
                // Only the first round starts with a wrong tap. It must play wrong with SetAnim
                // 99, and afterwards the same prompt and the same characters come back.
                Tap(s => s.zi != right);
                Assert.Equal(("wrong", 99), (Playing, (int)G.player.GetInteger("SetAnim")));
                Assert.True(Until(Ready));
                Assert.Equal((right, shown), (Right, string.Join(",", Shown())));
            }
            int step = G._currentStep;
            // Each right answer is added to the string of its step, so a round's characters
            // collect under _currentStep.
            rounds[step] = (rounds.GetValueOrDefault(step) ?? "") + right;
            Tap(s => s.zi == right);
        }
        Assert.True(End.activeSelf);
        int size = ((object)G) is GameManage_XiaoMa ? 2 : 3;
        // Worked: Eleven in threes gives four rounds, 金木水, 火土天, 人山川 and 云雨; Five for XiaoMa in
        // twos gives 日月, 水火 and 口. Both sides are sorted, since order within a round is free.
        Assert.Equal(Enumerable.Range(0, (zi.Length + size - 1) / size).Select(r => string.Concat(zi.Skip(r * size).Take(size).OrderBy(c => c))),
            rounds.Values.Select(s => string.Concat(s.OrderBy(c => c))));
        Assert.EndsWith("/yx.mp4", Obj("Video").GetComponent<VideoPlayer>().url);
        // Heard must hold all three of play1, wrong and anjian.
        Assert.Subset(Heard, new HashSet<string> { "play1", "wrong", "anjian" });
    }

    [Fact]
    public void GameManagePlaysFourRoundsWithTheirColoursAndEnds()
    {
        var g = Open("GameManage", Eleven);
        var steps = new HashSet<int>();
        Color Colour() => ((GameObject)g.TangYuan[0]).GetComponent<Renderer>().material.color;
        // A step is noted only while the first TangYuan object has that step's first colour, so
        // each of the four steps must show its colour.
        PlayAll(Eleven, () => { if (g._currentStep < 4 && Colour().Equals(g.YanSe[g._currentStep][0].color)) steps.Add(g._currentStep); });
        Assert.Equal(new[] { 0, 1, 2, 3 }, steps.OrderBy(s => s));
        Assert.Equal(g.YanSe[0][0].color, Colour());
        // At the end the colour returns to step 0's, flag and End show, flag_end is hidden, and
        // playerTwo is back at init.
        Assert.Equal((true, false, true, "init"), (On("flag"), On("flag_end"), On("End"), (string)g.playerTwo.Playing));
    }

    [Fact]
    public void GameManageMultipleRunsItsLuaHooks()
    {
        var g = Open("GameManage_multiple", Five);
        var models = new HashSet<int>();
        // Every slot's Model must show on some frame, and none may be left showing at the end.
        PlayAll(Five, () => models.UnionWith(Enumerable.Range(0, 3).Where(i => On("Slot" + i + "/Model"))));
        Assert.Equal("第2轮", Obj("GameCanvas/Round").GetComponent<Text>().text);
        Assert.Equal(new[] { 0, 1, 2 }, models.OrderBy(i => i));
        Assert.DoesNotContain(Enumerable.Range(0, 3), i => On("Slot" + i + "/Model"));
        Assert.Equal("ToLook2", (string)g.player.CurrentState);

        // A first round shorter than the slots, and no colours: the spare slot stays hidden, the game ends.
        g = Open("GameManage_multiple", Five);
        // With num 2 then 3, the first round uses only slots 0 and 1; with YanSe empty, the game
        // must still run to GameEnd.
        g.num = new[] { 2, 3 };
        g.YanSe = new Material[0][];
        while (Until(() => End.activeSelf || Ready() && !string.IsNullOrEmpty(Right)) && !End.activeSelf)
        {
            Assert.DoesNotContain(Shown(), s => s.slot >= g.num[g._currentStep]);
            string right = Right;
            Tap(s => s.zi == right);
        }
        Assert.True(End.activeSelf);
    }

    [Fact]
    public void XiaoYangSpraysAndCrossesTheRiver()
    {
        var g = Open("GameManage_XiaoyYang", Five);
        int sprays = 0;
        // Tracks the most spray objects active at once, which is expected to reach 3.
        PlayAll(Five, () => sprays = Math.Max(sprays, ((GameObject[])g.spray).Count(s => s.activeSelf)));
        Assert.Equal(3, sprays);
        Assert.Contains("guohe", Heard);
        Assert.Equal("init", (string)g.anim.Playing);
        Assert.Equal(1f, ((Material)g.anim.GetComponent<ShowModel_XiaoYang>().model[0][0]).GetFloat("_AlphaScale"));
    }

    [Fact]
    public void TaiYangAsksTheLastRoundFromTheSecondPlaceAndRestartsOnAgain()
    {
        var g = Open("GameManage_TaiYang", "日月水火");
        bool potsHidden = false;
        // Round 1 holds only 火; during it the pots are hidden and the one character stands in slot
        // 1.
        PlayAll("日月水火", () => potsHidden |= g._currentStep == 1 && !On("HuaPen") && Shown().Count == 1 && Shown()[0].slot == 1);
        Assert.True(potsHidden && On("HuaPen"));
        Assert.Equal((g.TargetM[4], g.TargetM[7]), (g.huaM[8].GetComponent<MeshRenderer>().material, g.huaM[2].GetComponent<MeshRenderer>().material));
        App.Do("click GameCanvas/GameEnd/Again");
        Loop.Step();
        // Again builds a new manager, so G is looked up afresh before Ready and Right are used.
        G = Obj("GameManage_TaiYang").GetComponent<GameManage_TaiYang>();
        Assert.True(G != g && !End.activeSelf);
        Assert.True(Until(() => Ready() && !string.IsNullOrEmpty(Right)));
    }

    [Fact]
    public void XiaoNiuTakesDownTheSignsOfTheFoundCharacters()
    {
        Open("GameManage_XiaoNiu", Five);
        PlayAll(Five);
        for (int i = 0; i < 3; i++) Assert.Equal((false, false, true), (On("Slot" + i + "/flag"), On("Slot" + i + "/pai"), On("Slot" + i + "/flag_end_show")));
        Assert.Equal((true, false), (On("flag"), On("flag_end")));
    }

    [Fact]
    public void DogPaintsTheBallsForEachRound()
    {
        var g = Open("GameManage_Dog", Five);
        bool second = false;
        PlayAll(Five, () => second |= g._currentStep == 1 && Ready() && g.qiu[0].GetComponent<MeshRenderer>().material == g.matert[1]);
        Assert.True(second);
        Assert.Equal(g.matert[0], g.qiu[0].GetComponent<MeshRenderer>().material);
    }

    [Fact]
    public void LaCheHidesEachFoundCharactersFlagAndPullsTheCart()
    {
        var g = Open("GameManage_LaChe", Five);
        var c0 = ((List<Character_LaChe>)g.allCharacters)[0]; // two flags on the first place, one on the others
        // Cloning under the same parent lets the test see whether a found character hides all of
        // its flags together.
        c0.flag = new[] { c0.flag[0], UnityEngine.Object.Instantiate(c0.flag[0], c0.flag[0].transform.parent) };
        bool paused = false, split = false;
        // paused catches the player stopping at speed 0; split would catch the two flags differing
        // on any frame.
        PlayAll(Five, () => { paused |= g.player.speed == 0; split |= c0.flag[0].activeSelf != c0.flag[1].activeSelf; });
        Assert.True(paused && !split);
        Assert.DoesNotContain(Enumerable.Range(0, 3), i => On("Slot" + i + "/flag"));
        Assert.Subset(Heard, new HashSet<string> { "ye", "浇水", "caomei" });
        Assert.Equal(("ToLook2", false), ((string)g.player.CurrentState, On("flag_end")));
    }

    [Fact]
    public void ShuYeLetsALeafFallForEachFoundCharacter()
    {
        var g = Open("GameManage_ShuYe", "春夏秋冬风花");
        bool fell = false;
        // The leaf animation must reach fall on some frame and be back at init by the end.
        PlayAll("春夏秋冬风花", () => fell |= g.playerTwo.Playing == "fall");
        Assert.True(fell);
        Assert.Equal("init", (string)g.playerTwo.Playing);
    }

    [Fact]
    public void XiaoMaRaisesTheBarEachRound()
    {
        var g = Open("GameManage_XiaoMa", Five);
        var bars = new HashSet<string>();
        // Five characters in twos make three rounds, and each of the three bars must show at some
        // point.
        PlayAll(Five, () => bars.UnionWith(new[] { "langan1", "langan2", "langan3" }.Where(On)));
        Assert.Equal(new[] { "langan1", "langan2", "langan3" }, bars.OrderBy(b => b));
        Assert.Subset(Heard, new HashSet<string> { "59", "599" });
        Assert.Equal((true, false), (On("langan1"), On("langan3")));
    }

    [Fact]
    public void YueLiangChangesTheMoonAndShowsTheSign()
    {
        var g = Open("GameManage_YueLiang", Five);
        bool sign = false;
        PlayAll(Five, () => sign |= Enumerable.Range(0, 3).Any(i => On("Slot" + i + "/pai")));
        Assert.True(sign);
        Assert.Equal((false, true), (On("yueliang1"), On("yueliang2")));
    }

    [Fact]
    public void ZhuEndsEachAnimationWithTheEventItAdds()
    {
        var g = Open("GameManage_Zhu", "元宵汤灯甜");
        PlayAll("元宵汤灯甜");
        // Only the pass clips and wrong are checked, and each must end with the animEnd event.
        Assert.All(((AnimationClip[])g.player.runtimeAnimatorController.animationClips).Where(c => c.name.StartsWith("pass") || c.name == "wrong"),
            c => Assert.Equal("animEnd", c.events.Last().functionName));
        Assert.Equal(g.YanSe[0][0].color, ((GameObject)g.TangYuan[0]).GetComponent<Renderer>().material.color);
    }

    [Fact]
    public void TapsAndTryAgainCountOnlyAfterThePromptAndBetweenAnimations()
    {
        Open("GameManage", Five);
        Assert.True(Until(() => !string.IsNullOrEmpty(Right)));
        string right = Right;
        // A tap before the prompt is ready changes nothing: no animation starts, and the same
        // character is still asked.
        Tap(s => s.zi == right);
        Assert.Equal((false, right), (Flag("IsPlay"), Right));
        Assert.True(Until(Ready));
        // TryAgain replays the prompt, the asked character's own clip, and turns Responding off. A
        // second TryAgain half a second in does not restart the clip.
        App.Do("click GameCanvas/TryAgain");
        Assert.Equal((false, right), (Flag("Responding"), Playing));
        Loop.RunFor(0.5f);
        App.Do("click GameCanvas/TryAgain");
        Assert.True(Obj("AudioManager").GetComponent<AudioSource>().time > 0.5f);
        Assert.True(Until(Ready));
        // A right tap plays anjian. Further taps during it, right or wrong, do not restart the
        // clip, and TryAgain then changes neither the animation nor the three characters shown.
        Tap(s => s.zi == right);
        Assert.Equal("anjian", Playing);
        Loop.RunFor(0.2f);
        Tap(s => s.zi == right);
        Tap(s => s.zi != right);
        Assert.True(Obj("AudioManager").GetComponent<AudioSource>().time > 0.2f);
        App.Do("click GameCanvas/TryAgain");
        Assert.Equal(("anjian", 0, 3), (Playing, (int)G.player.GetInteger("SetAnim"), Shown().Count));
        Assert.True(Until(Ready));
        // Two of the three shown are not the asked character, so that character is still among
        // them.
        Assert.Equal(2, Shown().Count(s => s.zi != right));
    }

    [Fact]
    public void ADownloadedLessonsGameOpensInYouXiAndBackUnloadsIt()
    {
        App.Server("register", "PhoneNumber", "13600000001", "PassWord", App.Md5("abc123"));
        App.Start();
        App.LogIn("13600000001");
        const string City = "Canvas/Main/Bookcity/", Icon = City + "课/Content/日月水火/Icon2";
        Assert.True(App.Until(() => GameObject.Find(City + "Shelf/Viewport/Content/快乐识字/Button_free") != null));
        App.Do("click " + City + "Shelf/Viewport/Content/快乐识字/Button_free");
        Assert.True(App.Until(() => GameObject.Find(Icon) != null));
        App.Do("click " + Icon);
        Assert.True(App.Until(() => GameObject.Find(Icon + "/222full") != null));
        App.Do("click " + Icon);
        // Clicking the downloaded game part opens the scene with the TaiYang manager once the
        // first character slot exists.
        Assert.True(App.Until(() => GameObject.Find("GameManage_TaiYang") != null && GameObject.Find("GameCanvas/Zi0") != null));
        Assert.Equal("日月水火", string.Concat(((CharacterData[])Obj("GameManage_TaiYang").GetComponent<GameManage_TaiYang>().data.Characters).Select(c => c.CharacterName)));
        App.Do("click GameCanvas/Back");
        // Back unloads the scene, closes the 游戏 panel, returns to the book city and removes the
        // unpacked YouXi folder.
        Assert.Equal((false, false, true), (SceneManager.GetSceneByName("scene").isLoaded, GameObject.Find("Canvas/Main/StudyContent/游戏") != null, GameObject.Find(City) != null));
        Assert.False(Directory.Exists(Path.Combine(Config.GetLocationResourceJie, "快乐识字/第一册/日月水火/YouXi")));
    }
}
