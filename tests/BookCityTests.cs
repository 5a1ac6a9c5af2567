/*
 * End-to-end tests of the book city screen. They drive the running app through App commands and
 * check the shelf, each volume's lesson rows and the purchase flows against the user files the
 * test server keeps. Register writes a user's past purchases straight into that server file, and
 * LogIn then starts the app, so each test registers before it logs in. Open, Row, BuyVolume and
 * BuyLesson walk the 课 panel by Unity object paths, and Buys reads the server file back to see
 * what was recorded. Paid sets static flags that the whole app shares, so each test that sets them
 * resets them in a finally block.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class BookCityTests
{
    /// <summary>
    /// Unity hierarchy paths; Shelf, Ke and Unlock all build on City, so moving the book city root
    /// means changing City only.
    /// </summary>
    const string City = "Canvas/Main/Bookcity/", Shelf = City + "Shelf/Viewport/Content/", Ke = City + "课/", Unlock = City + "解锁课程弹框/";
    /// <summary>
    /// Month and day are written without leading zeros and in the invariant culture, so the
    /// machine's locale cannot change the text that stored and expected purchase dates are compared
    /// by.
    /// </summary>
    static string Day(DateTime d) => d.ToString("yyyy-M-d", CultureInfo.InvariantCulture);
    /// <summary>
    /// Read once when the class is first used, so every test and every Day call compares against
    /// the same day.
    /// </summary>
    static readonly DateTime Today = DateTime.Today;

    /// <summary>Registers the phone with the server, with purchases made on the given days.</summary>
    static void Register(string phone, params (string name, DateTime day)[] buys)
    {
        // The server call must create the user's file first, because the next lines edit that file
        // in place and append one record per purchase, with price 0 and a fixed device id.
        App.Server("register", "PhoneNumber", phone, "PassWord", App.Md5("abc123"));
        var u = JsonNode.Parse(File.ReadAllText(UserFile(phone)));
        foreach (var b in buys) u["Buys"].AsArray().Add(new JsonObject { ["Name"] = b.name, ["Price"] = "0", ["Date"] = Day(b.day), ["DeviceID"] = "device-1" });
        File.WriteAllText(UserFile(phone), u.ToJsonString());
    }
    static string UserFile(string phone) => Path.Combine(App.Temp, "server", "users", phone + ".json");
    /// <summary>
    /// Each purchase comes back as its name and its date joined by one space, in file order;
    /// callers that ignore the date split on that space.
    /// </summary>
    static string[] Buys(string phone) => JsonNode.Parse(File.ReadAllText(UserFile(phone)))["Buys"].AsArray().Select(b => b["Name"] + " " + b["Date"]).ToArray();

    /// <summary>Starts the app, logs in and waits until the shelf is built and its covers are in.</summary>
    static void LogIn(string phone, bool keepData = false)
    {
        App.Start(keepData);
        App.LogIn(phone);
        Assert.True(App.Until(() => GameObject.Find(Shelf + "快乐识字") != null && GameObject.Find(City + "Loading") == null, 300));
    }

    /// <summary>
    /// Child names come back in sibling order, so the asserts that use this check order as well as
    /// membership.
    /// </summary>
    static string[] Names(string path) => App.Find(path).transform.Cast<Transform>().Select(t => t.name).ToArray();
    static Texture Cover(string book, string volume) => App.Find(Shelf + book + "/Scroll/Viewport/Content/" + volume).GetComponent<RawImage>().texture;
    static void Open(string book, string volume)
    {
        // Goes back to the shelf first when a 课 panel is already showing, so a test can open one
        // volume after another.
        if (GameObject.Find(City + "课") != null) App.Do("click " + Ke + "UI_Back");
        App.Do("click " + Shelf + book + "/Scroll/Viewport/Content/" + volume);
    }
    /// <summary>The state of a lesson row's first part: "Suo" locked, "Xia" to download, "full" downloaded.</summary>
    static string Row(string lesson)
    {
        // The state is carried in the name of Icon1's first child; Suo is checked before Xia, and
        // a name with neither counts as full.
        string n = App.Find(Ke + "Content/" + lesson + "/Icon1").transform.GetChild(0).name;
        return n.Contains("Suo") ? "Suo" : n.Contains("Xia") ? "Xia" : "full";
    }
    static string Text(string path) => App.Find(path).GetComponent<Text>().text;
    static void Alert(string expected)
    {
        // Waits for an alert before comparing it, then dismisses it with OK so the next step
        // starts with no alert on screen.
        Assert.True(App.Until(() => App.AlertText != null));
        Assert.Equal(expected, App.AlertText);
        App.Do("click Alert/bg/OK");
    }
    static void BuyVolume(string pay, string answer)
    {
        // A volume purchase goes through three screens in this order: the Buy button, the confirm
        // dialog, then the pay dialog, where pay names the payment button, followed by the outcome
        // alert.
        App.Do("click " + Ke + "Button_Buy");
        App.Do("click " + Ke + "TanChuang/Panel/确定");
        App.Do("click " + Ke + "TanChuang2/Panel/" + pay);
        Alert(answer);
    }
    static string BuyLesson(string lesson, string pay, string answer)
    {
        App.Do("click " + Ke + "Content/" + lesson + "/Icon1");
        // The confirm question is captured before 确定 is clicked and returned, so the caller can
        // check the price it names.
        string question = Text(Unlock + "ConfirmDialog/Panel/Text");
        App.Do("click " + Unlock + "ConfirmDialog/Panel/确定");
        App.Do("click " + Unlock + "PayDialog/Panel/" + pay);
        Alert(answer);
        return question;
    }
    /// <summary>
    /// Both static flags get the same value at once; a test that sets true must reset them, or
    /// later tests would pay too.
    /// </summary>
    static void Paid(bool paid) => StandInStore.TestPaid = AndroidJavaObject.TestPaid = paid;

    [Fact]
    public void ShelfShowsTheBooksWithCachedCoversScrollsAndOpensTheFreeVolume()
    {
        Register("13900000001");
        LogIn("13900000001");
        Assert.Equal(new[] { "快乐识字", "趣味阅读" }, Names(Shelf));
        Assert.Equal(new[] { "第一册", "第二册", "第三册" }, Names(Shelf + "趣味阅读/Scroll/Viewport/Content"));
        // A width of 4 marks a cover from the test server's cover files, as opposed to the 8-pixel
        // file written into the cache below.
        Assert.Equal(4, Cover("趣味阅读", "第三册").width);

        // The book data is kept encrypted and read back when the app starts with no network.
        byte[] data = File.ReadAllBytes(Directory.GetFiles(Path.Combine(App.Persistent, "BookData")).Single());
        // The book name must not appear when the stored bytes are read as UTF-8 text.
        Assert.DoesNotContain("快乐识字", Encoding.UTF8.GetString(data));
        App.Start(true);
        App.Do("net off");
        Assert.True(App.Until(() => GameObject.Find(Shelf + "趣味阅读/Scroll/Viewport/Content/第三册") != null));

        // A cached cover is shown while the catalogue stamp stands; a changed stamp clears the cache.
        File.WriteAllBytes(Path.Combine(App.Persistent, "BookIcon", "快乐识字", "第一册.png"), new Texture2D(8, 8).EncodeToPNG());
        LogIn("13900000001", true);
        // While the stamp is unchanged, the 8-by-8 cache file written above is shown instead of
        // the server's cover.
        Assert.Equal(8, Cover("快乐识字", "第一册").width);
        // Moving the server cover's last write time to now changes the stamp here, and width 4 at
        // the next login shows the cached file was not used.
        File.SetLastWriteTimeUtc(Path.Combine(App.Temp, "server", "covers", "快乐识字", "第一册.png"), DateTime.UtcNow);
        LogIn("13900000001", true);
        Assert.Equal(4, Cover("快乐识字", "第一册").width);

        // Scrolling the shelf fully right selects book 1 and fully left selects book 0, read back
        // from Config.index.
        App.Do("call " + City + "Shelf ScrollRect set_horizontalNormalizedPosition 1");
        Assert.Equal(1, Config.index);
        App.Do("call " + City + "Shelf ScrollRect set_horizontalNormalizedPosition 0");
        Assert.Equal(0, Config.index);
        var volumes = App.Find(Shelf + "快乐识字/Scroll/Viewport/Content").transform;
        // One Right click moves the volume row 405 to the left, and Left brings it back to 0.
        App.Do("click " + Shelf + "快乐识字/Right");
        Assert.Equal(-405, volumes.localPosition.x);
        App.Do("click " + Shelf + "快乐识字/Left");
        Assert.Equal(0, volumes.localPosition.x);

        App.Do("click " + Shelf + "趣味阅读/Button_free");
        Assert.Equal(new[] { "画", "四季" }, Names(Ke + "Content"));
    }

    [Fact]
    public void VolumeListsItsLessonsLockedOrOpenByPurchaseAndAnEmptyOneIsInTheMaking()
    {
        // Only 快乐识字 第二册 is owned, bought today. In 第一册 only the first lesson can be downloaded,
        // while both lessons of 第二册 can.
        Register("13900000002", ("快乐识字|第二册", Today));
        LogIn("13900000002");
        Open("快乐识字", "第一册");
        Assert.Equal(new[] { "Xia", "Suo", "Suo" }, new[] { "日月水火", "口耳目", "金木水火土" }.Select(Row));
        App.Do("click " + Ke + "Content/日月水火/Icon1");
        Assert.True(App.Until(() => Row("日月水火") == "full", 120));
        Open("快乐识字", "第二册");
        Assert.Equal(new[] { "Xia", "Xia" }, new[] { "春夏秋冬", "小青蛙" }.Select(Row));
        App.Do("click " + Ke + "UI_Back");
        Open("趣味阅读", "第三册");
        // 第三册 has no lessons, so the app shows the 正在制作中 alert and opens no 课 panel.
        Assert.Equal("正在制作中", App.AlertText);
        Assert.Null(GameObject.Find(City + "课"));
    }

    [Fact]
    public void AndroidPaymentUnpaidUnlocksNothingAndPaidRecordsTheVolumeOrLesson()
    {
        Register("13900000003");
        LogIn("13900000003");
        Open("快乐识字", "第一册");
        App.Do("click " + Ke + "Button_Buy");
        // The volume costs 12. Failed payments by either method must leave the lessons locked and
        // record nothing on the server.
        Assert.Equal("支付12元订阅快乐识字\n第一册？", Text(Ke + "TanChuang/Panel/Text"));
        App.Do("click " + Ke + "TanChuang/Panel/确定");
        App.Do("click " + Ke + "TanChuang2/Panel/支付宝");
        Alert("支付失败");
        // Lesson 0 of volume 0 is free, so a lesson there costs the volume's price over the others.
        Assert.Equal("支付6元订阅快乐识字\n第一册口耳目？", BuyLesson("口耳目", "微信", "支付失败"));
        Assert.Equal("Suo", Row("口耳目"));
        Assert.Empty(Buys("13900000003"));
        try
        {
            Paid(true);
            Open("趣味阅读", "第二册");
            BuyVolume("支付宝", "购买完成");
            Assert.Equal(new[] { "Xia", "Xia", "Xia" }, new[] { "雪花", "春晓", "咏鹅" }.Select(Row));
            // The purchase is kept in the app's book data as today's date, at book index 1 and
            // volume index 1 for 趣味阅读 第二册.
            Assert.Equal(Day(Today), BookShow.Instance.bookData.Content[1].Content[1].isbought);
            // A second Buy on an owned volume goes straight to the 已经购买过了 alert, without the
            // dialogs.
            App.Do("click " + Ke + "Button_Buy");
            Assert.Equal("已经购买过了", App.AlertText);
            App.Do("click Alert/bg/OK");
            Open("快乐识字", "第二册");
            Assert.Equal("支付3元订阅快乐识字\n第二册小青蛙？", BuyLesson("小青蛙", "微信", "购买完成"));
            Assert.Equal(new[] { "Suo", "Xia" }, new[] { "春夏秋冬", "小青蛙" }.Select(Row));
        }
        finally { Paid(false); }
        // Records come back in purchase order, and a lesson's name adds the lesson after the
        // volume, separated by |.
        Assert.Equal(new[] { "趣味阅读|第二册 " + Day(Today), "快乐识字|第二册|小青蛙 " + Day(Today) }, Buys("13900000003"));
    }

    [Fact]
    public void AppStorePurchaseUnpaidFailsAndPaidRecordsTheProductsVolumeOrLesson()
    {
        Register("13900000004");
        LogIn("13900000004");
        Open("快乐识字", "第一册");
        App.Do("click " + Ke + "AppStore/口耳目");
        Alert("支付失败");
        App.Do("call BuyThis BuyThis BuyFunc klsz-0"); // refused: no typed command reaches the app's scripts
        Assert.Equal("Suo", Row("口耳目"));
        try
        {
            Paid(true);
            App.Do("click " + Ke + "AppStore/口耳目");
            Alert("购买完成");
            // The lesson product unlocks only 口耳目; the volume product then unlocks the remaining
            // 金木水火土.
            Assert.Equal(new[] { "Xia", "Suo" }, new[] { "口耳目", "金木水火土" }.Select(Row));
            App.Do("click " + Ke + "AppStore/第一册");
            Alert("购买完成");
            Assert.Equal("Xia", Row("金木水火土"));
        }
        finally { Paid(false); }
        // Dates are cut off, so only the product names and their order are checked.
        Assert.Equal(new[] { "快乐识字|第一册|口耳目", "快乐识字|第一册" }, Buys("13900000004").Select(b => b.Split(' ')[0]));
    }

    [Fact]
    public void ItemsBoughtOverAYearAgoAreLockedAgainAndRenewed()
    {
        // Worked ages: one year and one day has expired, exactly one year has not, and two years
        // has. So 口耳目 stays open, while 四季 and 小青蛙 lock.
        Register("13900000005", ("趣味阅读|第一册", Today.AddYears(-1).AddDays(-1)), ("快乐识字|第一册", Today.AddYears(-1)),
            ("快乐识字|第二册|小青蛙", Today.AddYears(-2)));
        LogIn("13900000005");
        Open("快乐识字", "第一册");
        Assert.Equal("Xia", Row("口耳目"));
        Open("快乐识字", "第二册");
        Assert.Equal("Suo", Row("小青蛙"));
        Open("趣味阅读", "第一册");
        Assert.Equal(new[] { "Xia", "Suo" }, new[] { "画", "四季" }.Select(Row));
        try
        {
            Paid(true);
            // Buying the expired volume again renews it: 四季 opens, the key 1-0 (book 1, volume 0)
            // leaves isPastDue, and a record with today's date is added.
            BuyVolume("微信", "购买完成");
        }
        finally { Paid(false); }
        Assert.Equal("Xia", Row("四季"));
        Assert.DoesNotContain("1-0", BookShow.Instance.isPastDue);
        Assert.Contains("趣味阅读|第一册 " + Day(Today), Buys("13900000005"));
    }

    [Fact]
    public void SoundToggleMutesTheMusicAndTheDropDownOpens()
    {
        Register("13900000006");
        LogIn("13900000006");
        var bgm = App.Find("Canvas/Main/BGM").GetComponent<AudioSource>();
        Assert.True(bgm.isPlaying);
        App.Do("click " + City + "Mute");
        Assert.Equal("mute2", App.Find(City + "Mute").GetComponent<Image>().sprite.name);
        Assert.False(bgm.isPlaying);
        App.Do("click " + City + "Mute");
        Assert.True(bgm.isPlaying);
        App.Do("click " + City + "XiaLa");
        // The drop-down opens by moving Menu to a local y of 269.
        Assert.Equal(269, App.Find(City + "Menu").transform.localPosition.y);
    }
}
