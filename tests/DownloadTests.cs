/*
 * Drives the lesson download flow through the running app. It checks the result against the
 * server's archives, the local archive files, the unpacked folders and Download's static tables.
 * Open registers the account, records any bought lessons at the server, starts the app and opens
 * 快乐识字 第一册, so every test begins on that volume's lesson rows. The helpers read a part icon's
 * state from its children: the state child's name, and under it the fill image, the downloading
 * mark and the paused mark. Indexes take the form book|volume|lesson|part, so 口耳目's first part is
 * 0|0|1|0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Lesson downloads of 快乐识字 第一册 (lesson 日月水火 is free), driven through the host's commands.
public class DownloadTests
{
    /// <summary>
    /// Rz, Yx and Yd are the paths of the three part icons of 日月水火; Key names the 认字 archive in
    /// Download's progress tables.
    /// </summary>
    const string Ke = "Canvas/Main/Bookcity/课/Content/", Rz = Ke + "日月水火/Icon1", Yx = Ke + "日月水火/Icon2", Yd = Ke + "日月水火/Icon3";
    const string Dc = "Canvas/Main/下载中心UI/", Item = Dc + "List/Content/ResourceMessage(Clone)/", Key = "快乐识字|第一册|日月水火|认字.zip";

    static string Local(string part) => Path.Combine(App.Persistent, "BookResource/快乐识字/第一册/日月水火", part + ".zip");
    static byte[] Served(string part) => File.ReadAllBytes(Path.Combine(App.Temp, "server/bundles/快乐识字/第一册/日月水火", part + ".zip"));
    static string Jie(string folder) => Path.Combine(App.Persistent, "BookResourceJie/快乐识字/第一册/日月水火", folder);
    // A lesson part's icon state: RzXia(Clone) (to download), 111full (downloaded), RzSuo(Clone) (locked), ...
    static string State(string icon) => App.Find(icon).transform.GetChild(0).name;
    static Transform Progress(string icon) => App.Find(icon).transform.GetChild(0).GetChild(0);
    static float Fill(string icon) => Progress(icon).GetChild(0).GetComponent<Image>().fillAmount;
    static bool Downloading(string icon) => Progress(icon).GetChild(1).gameObject.activeSelf;
    static bool Paused(string icon) => Progress(icon).GetChild(2).gameObject.activeSelf;
    /// <summary>
    /// A locked icon also counts as done, since only a name containing Xia means the part can still
    /// be downloaded.
    /// </summary>
    static bool Done(params string[] icons) => icons.All(i => !State(i).Contains("Xia"));
    static string[] Titles() => App.Find(Dc + "List/Content").transform.Cast<Transform>().Select(t => t.GetChild(0).GetComponent<Text>().text).ToArray();
    /// <summary>
    /// False while the key is missing from the table.
    /// </summary>
    static bool FlagUp() => Download.DownloadProcessFlag.GetValueOrDefault(Key);

    // Registers (and buys lessons) at the server, starts the app, logs in, opens 快乐识字 第一册.
    static void Open(string phone, bool keepData = false, params string[] lessons)
    {
        App.Server("register", "PhoneNumber", phone, "PassWord", App.Md5("abc123"));
        // Each bought lesson is recorded at the server at price 4 before the app starts, so it is
        // already unlocked at login.
        foreach (var l in lessons) App.Server("buy", "PhoneNumber", phone, "Name", "快乐识字|第一册|" + l, "Price", "4", "DeviceID", "device-1");
        App.Start(keepData);
        App.LogIn(phone);
        string vol = "Canvas/Main/Bookcity/Shelf/Viewport/Content/快乐识字/Scroll/Viewport/Content/第一册";
        Assert.True(App.Until(() => GameObject.Find(vol) != null));
        App.Do("click " + vol);
        Assert.True(App.Until(() => GameObject.Find(Rz) != null));
    }

    [Fact]
    public void ADownloadShowsItsProgressThenTheCheckedArchiveAsDownloaded()
    {
        Open("13700000001");
        App.Do("click " + Rz);
        // A started download shows a fill of 0.1 and the downloading mark at once.
        Assert.Equal((0.1f, true), (Fill(Rz), Downloading(Rz)));
        Assert.True(App.Until(() => State(Rz) == "111full"));
        byte[] zip = Served("认字");
        Assert.Equal(zip, File.ReadAllBytes(Local("认字")));
        var r = BookShow.Instance.ldm.ldm.Single();
        // The single record holds the archive's relative path, the served size, the local file's
        // MD5 and the index 0|0|0|0 (book, volume, lesson, part).
        Assert.Equal(("快乐识字/第一册/日月水火/认字.zip", zip.Length, CurrentBookNei.Get_MD5(Local("认字")), "0|0|0|0"), (r.name, r.size, r.MD5_, r.index));
        string saved = File.ReadAllText(Path.Combine(App.Persistent, "BookDownloadMessage", BookShow.Instance.EncryptWithMD5("public")));
        Assert.DoesNotContain("ldm", saved);
    }

    [Fact]
    public void ASecondClickPausesAndAThirdResumesFromTheBytesAlreadyThere()
    {
        Open("13700000002");
        App.Do("click " + Rz);
        // Stopping now must leave nothing running, the paused mark showing and no local file yet.
        Download.DownloadNow["0|0|0|0"].StopDownload(); // before the archive's size has come back
        App.Do("wait 1");
        Assert.Equal((0, true, false), (Download.DownloadNow.Count, Paused(Rz), File.Exists(Local("认字"))));
        App.Do("click " + Rz);
        Assert.True(App.Until(FlagUp));
        App.Do("click " + Rz);
        Assert.Equal((0, false, true), (Download.DownloadNow.Count, Downloading(Rz), Paused(Rz)));
        byte[] zip = Served("认字");
        // Resuming must keep these bytes: the progress table starts at 2000, and the finished file
        // still equals the served archive.
        File.WriteAllBytes(Local("认字"), zip[..2000]); // what had arrived when it was paused
        App.Do("click " + Rz);
        Assert.True(App.Until(FlagUp));
        Assert.Equal(2000, Download.DownloadProcess[Key]);
        App.Do("wait 0");
        Assert.Equal((0.49f, true), (Fill(Rz), Downloading(Rz)));
        Assert.True(App.Until(() => State(Rz) == "111full"));
        Assert.Equal(zip, File.ReadAllBytes(Local("认字")));
    }

    [Fact]
    public void AtMostThreeDownloadAtOnceAndTheOthersWaitTheirTurn()
    {
        Open("13700000003", false, "口耳目");
        string fourth = Ke + "口耳目/Icon1";
        // Checked after one Loop.Step: three downloads are running, and only 口耳目's first part,
        // 0|0|1|0, is waiting, while its icon already shows the 0.1 fill.
        foreach (var i in new[] { Rz, Yx, Yd, fourth }) Program.Run("click " + i);
        Loop.Step();
        Assert.Equal((3, "0|0|1|0"), (Download.DownloadNow.Count, Download.DownloadWait.Keys.Single()));
        Assert.Equal((0.1f, true), (Fill(fourth), Downloading(fourth)));
        App.Do("click " + fourth); // a waiting one paused leaves the queue
        Assert.Equal((0, true), (Download.DownloadWait.Count, Paused(fourth)));
        App.Do("click " + fourth);
        int most = 0;
        // most keeps the highest running count seen on any frame; the >= 0 test is always true and
        // only lets the update sit inside the condition.
        Assert.True(App.Until(() => (most = Math.Max(most, Download.DownloadNow.Count)) >= 0 && Done(Rz, Yx, Yd, fourth)));
        Assert.Equal(3, most);
    }

    [Fact]
    public void ACorruptOrShortFileIsDownloadedAgain()
    {
        Open("13700000004");
        App.Do("click " + Rz);
        Assert.True(App.Until(FlagUp));
        App.Do("click " + Rz);
        File.WriteAllBytes(Local("认字"), new byte[2000]); // wrong bytes: the whole file fails the MD5 check
        App.Do("click " + Rz);
        Assert.True(App.Until(() => State(Rz) == "111full"));
        byte[] zip = Served("认字");
        Assert.Equal(zip, File.ReadAllBytes(Local("认字")));

        File.WriteAllBytes(Local("认字"), zip[..1000]); // cut short: after a restart it shows as paused
        Open("13700000004", keepData: true);
        // After the restart, the 1000-byte file shows as paused with a 0.24 fill, and one click
        // completes it.
        Assert.Equal((0.24f, true), (Fill(Rz), Paused(Rz)));
        App.Do("click " + Rz);
        Assert.True(App.Until(() => State(Rz) == "111full"));
        Assert.Equal(zip, File.ReadAllBytes(Local("认字")));
    }

    [Fact]
    public void TheDownloadCentreListsSortedPerVolumeAndDeletesAfterAsking()
    {
        Open("13700000005");
        App.Do("click " + Yd);
        Assert.True(App.Until(() => Done(Yd)));
        App.Do("click " + Rz);
        Assert.True(App.Until(() => Done(Rz)));
        App.Do("click Canvas/Main/Bookcity/Menu/Download");
        // The list follows part order, 认字 before 阅读, even though 阅读 was downloaded first.
        Assert.Equal(new[] { "日月水火(认字)", "日月水火(阅读)" }, Titles());
        App.Do("click " + Dc + "Button_Ce/第二册");
        // 第二册 lists nothing and shows no bemaking sign; only 第三册 shows it.
        Assert.Equal((0, false), (Titles().Length, GameObject.Find(Dc + "bemaking") != null));
        App.Do("click " + Dc + "Button_Ce/第三册");
        Assert.NotNull(GameObject.Find(Dc + "bemaking"));
        App.Do("click " + Dc + "Button_Ce/第一册");
        App.Do("click " + Item + "play");
        Assert.True(App.Until(() => GameObject.Find("Canvas/Main/StudyContent/认字") != null));
        // Playing from the list unpacks the archive into RenZi under BookResourceJie.
        Assert.True(Directory.Exists(Jie("RenZi")));

        App.Do("click " + Item + "delete");
        Assert.Equal("确定要删除本课程的资源吗？", App.AlertText);
        // No keeps both entries. Yes_No removes the entry, the archive, the unpacked folder and
        // the record, and the icon offers the download again.
        App.Do("click Alert/bg_C2/No");
        Assert.Equal(2, Titles().Length);
        App.Do("click " + Item + "delete");
        App.Do("click Alert/bg_C2/Yes_No");
        Assert.Equal(new[] { "日月水火(阅读)" }, Titles());
        Assert.False(File.Exists(Local("认字")) || Directory.Exists(Jie("RenZi")));
        Assert.DoesNotContain(BookShow.Instance.ldm.ldm, r => r.name.EndsWith("认字.zip"));
        Assert.StartsWith("RzXia", State(Rz));
    }

    [Fact]
    public void DownloadedLessonsUnpackAndOpenAndAMissingArchiveIsOfferedAgain()
    {
        Open("13700000006");
        foreach (var i in new[] { Rz, Yx, Yd }) App.Do("click " + i);
        Assert.True(App.Until(() => Done(Rz, Yx, Yd)));
        App.Do("click " + Rz);
        Assert.True(App.Until(() => GameObject.Find("Canvas/Main/StudyContent/认字") != null));
        // Each part opens its own StudyContent panel and unpacks its own files; 认字 lists four
        // items.
        Assert.Equal(4, App.Find("Canvas/Main/StudyContent/认字/List_P/list_UI").transform.childCount);
        Assert.All(new[] { "ZiData.txt", "Ri.mp4", "RiIconC.png" }, f => Assert.True(File.Exists(Jie("RenZi/" + f))));
        App.Do("click Canvas/Main/StudyContent/认字/Back");
        App.Do("click " + Yd);
        Assert.True(App.Until(() => GameObject.Find("Canvas/Main/StudyContent/阅读") != null));
        Assert.True(File.Exists(Jie("YueDu/RiYueShuiHuoK.mp4")) && File.Exists(Jie("YueDu/RiYueShuiHuoM.mp4")));
        App.Do("click Canvas/Main/StudyContent/阅读/Back");
        App.Do("click " + Yx);
        Assert.True(App.Until(() => GameObject.Find("Canvas/Main/StudyContent/游戏") != null));
        Assert.True(File.Exists(Jie("YouXi/game.scene")));
        App.Do("click Canvas/Main/StudyContent/游戏/Back");

        File.Delete(Local("阅读"));
        App.Do("click " + Yd);
        // A downloaded part whose archive is gone shows 文件丢失，请重新下载 and turns back into a download
        // icon.
        Assert.Equal("文件丢失，请重新下载", App.AlertText);
        Assert.StartsWith("YdXia", State(Yd));
    }

    [Fact]
    public void DownloadRecordsSurviveARestartButNotTheirLostFilesNorForAnotherAccount()
    {
        Open("13700000007", false, "口耳目");
        string other = Ke + "口耳目/Icon1";
        foreach (var i in new[] { Rz, Yx, other }) App.Do("click " + i);
        Assert.True(App.Until(() => Done(Rz, Yx, other)));
        File.Delete(Local("游戏"));
        Open("13700000007", keepData: true);
        Assert.Equal(("111full", "111full"), (State(Rz), State(other)));
        Assert.StartsWith("YxXia", State(Yx));
        // Of the three records, only 游戏's, whose archive was deleted, is dropped at the restart.
        Assert.Equal(2, BookShow.Instance.ldm.ldm.Count);

        Open("13700000008", keepData: true); // another account on this device: 口耳目 is not bought
        Assert.StartsWith("RzSuo", State(other));
        App.Do("click Canvas/Main/Bookcity/Menu/Download");
        // With this device's data kept, the list shows only 认字: 游戏's archive is gone, and 口耳目's
        // part is not listed for this account.
        Assert.Equal(new[] { "日月水火(认字)" }, Titles());
    }
}
