/*
 * Drives one lesson row of a book screen, where three icon slots each hold one child prefab whose
 * name encodes its state: locked, downloadable or downloaded. Start sets the first state from
 * purchase and expiry data on BookShow.Instance. IsFull then matches each slot against the local
 * download records and files. Click handlers branch on the child's name to open the payment popup,
 * start or stop a DownloadOne, or pass the zip to ThreadManager for extraction. Update polls the
 * static Download dictionaries each frame to fill progress bars, and SingleXia and IsFullPack load
 * cover and banner images as slots complete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Web;
using Object = UnityEngine.Object;

public class CurrentBookNei : MonoBehaviour
{
    private string[] nyr = new string[3];

    /// <summary>
    /// Shared by every instance: after one image-fetch failure alert has been shown, later failures
    /// in any row stay silent while this is true.
    /// </summary>
    public static bool isTips = false;
    /// <summary>
    /// Guards GetRawImageBT: it is cleared before the fetch and set again only on success, so a
    /// failed fetch leaves IsFullPack returning early for this row.
    /// </summary>
    private bool isBT = true;
    public BookKe bke;

    /// <summary>
    /// Indexes into BookShow.Instance.bookData: Tao selects the top-level book, Ce its volume and
    /// Ke the lesson. Together they form the "tao-ce-ke" expiry key and the "tao|ce|ke|slot"
    /// download key.
    /// </summary>
    public int index_Tao;
    public int index_Ce;
    public int index_Ke;

    public int ke_Num;

    public bool isbuy;
    /// <summary>
    /// A '|'-separated path; Start appends bke.Name as its last segment. Parts 0 and 1 form the
    /// price key and parts 1 and 2 appear in the purchase prompt. With '|' turned into '/', it is
    /// the relative folder for zips and images.
    /// </summary>
    public string strs;

    /// <summary>
    /// Set in Start when the lesson was bought but its "tao-ce-ke" key is past due; ClickTanChuang
    /// then appends "2" to the product name.
    /// </summary>
    private bool isErbuyt = false;

    public GameObject[] shizi, youxi, yuedu;
    /// <summary>
    /// For each slot, that slot's prefab array: element 0 is used by SingleSuo, element 1 by
    /// AllJie, SingleJie and the missing-file path, and element 2 by SingleXia.
    /// </summary>
    public GameObject[][] neirong;

    public GameObject Icon1, Icon2, Icon3;
    public GameObject[] Icons;

    /// <summary>
    /// Re-entry guards for slots 0 and 1 in SingleXia; each is restored only when its cover image
    /// loads.
    /// </summary>
    private bool isRZ = true, isYY = true;

    /// <summary>
    /// Static, so every instance shares whatever objects the most recent Start found by name.
    /// </summary>
    private static GameObject wait;
    private static GameObject studyContent;

    /// <summary>
    /// Cached lookup of the object named "课", filled on first use in the mobile-data download path.
    /// </summary>
    public GameObject fkk;

    /// <summary>
    /// Unlocks each slot whose child name still contains "Suo" by swapping in its element-1 prefab;
    /// slots already past that state are left alone.
    /// </summary>
    public void AllJie()
    {

        for (int i = 0; i < bke.Content.Length; i++)
        {
            if (Icons[i].transform.GetChild(0).name.Contains("Suo"))
            {
                // DestroyImmediate rather than Destroy so that GetChild(0) refers to the new child
                // at once. A deferred Destroy would leave the old child at index 0 until the frame
                // ends, and later name checks would read the wrong state.
                DestroyImmediate(Icons[i].transform.GetChild(0).gameObject);
                Instantiate(neirong[i][1], Icons[i].transform);
            }
        }
    }
    /// <summary>
    /// Re-runs IsFull on every slot, the same pass Start makes after choosing the locked or
    /// unlocked state.
    /// </summary>
    public void IsFullFunction()
    {
        for (int i = 0; i < bke.Content.Length; i++)
        {
            IsFull(i);
        }
    }

    /// <summary>
    /// Returns one slot to its locked prefab (element 0).
    /// </summary>
    public void SingleSuo(int index)
    {
        DestroyImmediate(Icons[index].transform.GetChild(0).gameObject);
        Instantiate(neirong[index][0], Icons[index].transform);
    }

    /// <summary>
    /// Puts one slot into its element-1 prefab and resets the header: it hides the banner image at
    /// child 1 and shows the Text at child 0 with the lesson name.
    /// </summary>
    public void SingleJie(int index)
    {
        DestroyImmediate(Icons[index].transform.GetChild(0).gameObject);
        Instantiate(neirong[index][1], Icons[index].transform);

        this.transform.GetChild(1).gameObject.SetActive(false);
        this.transform.GetChild(0).GetComponent<Text>().text = bke.Name;
        this.transform.GetChild(0).gameObject.SetActive(true);
    }

    /// <summary>
    /// Marks a slot as downloaded with its element-2 prefab. Slots 0 and 1 then fetch a cover
    /// image, and their flags make a repeat call return before touching the icon while a fetch is
    /// pending or after it failed. Any other index uses slot 2, needs no image and goes straight to
    /// IsFullPack.
    /// </summary>
    public void SingleXia(int index)
    {
        if (index == 0)
        {
            if (!isRZ)
            {
                return;
            }
            // Cleared before the fetch; GetRawImageRZ sets it back only when the image has been
            // applied.
            isRZ = false;
            DestroyImmediate(Icons[0].transform.GetChild(0).gameObject);
            Instantiate(neirong[0][2], Icons[0].transform);
            GetRawImageRZ();
        }
        else if (index == 1)
        {
            if (!isYY)
            {
                return;
            }
            isYY = false;
            DestroyImmediate(Icons[1].transform.GetChild(0).gameObject);
            Instantiate(neirong[1][2], Icons[1].transform);
            GetRawImageYY();
        }
        else
        {
            DestroyImmediate(Icons[2].transform.GetChild(0).gameObject);
            Instantiate(neirong[2][2], Icons[2].transform);
            IsFullPack();
        }
    }

    /// <summary>
    /// Swaps the header to the banner when three things hold: slot 0 is named exactly "111full",
    /// slot 1 exactly "222full" and slot 2 contains "Full". The header must also not already be
    /// renamed "btwc". Those exact names are assigned only by GetRawImageRZ and GetRawImageYY, so
    /// the banner waits for both cover images, and isBT blocks a second request while one is
    /// pending.
    /// </summary>
    public void IsFullPack()
    {
        if (this.transform.GetChild(1).name != "btwc" && Icons[0].transform.GetChild(0).name == "111full" && Icons[1].transform.GetChild(0).name == "222full" && Icons[2].transform.GetChild(0).name.Contains("Full"))
        {
            if (!isBT)
            {
                return;
            }
            isBT = false;
            GetRawImageBT();
        }
    }

    /// <summary>
    /// Order matters: neirong and Icons must be built, and the element-0 prefabs instantiated,
    /// before AllJie inspects and replaces each slot's first child.
    /// </summary>
    void Start()
    {
		wait = GameObject.Find ("Wait");
		studyContent = GameObject.Find ("StudyContent");

        neirong = new GameObject[][] { shizi, youxi, yuedu };
        Icons = new GameObject[] { Icon1, Icon2, Icon3 };

        gameObject.name = bke.Name;
        strs += bke.Name;
        this.transform.GetChild(0).GetComponent<Text>().text = bke.Name;


        Instantiate(shizi[0], Icon1.transform);

        Instantiate(youxi[0], Icon2.transform);

        Instantiate(yuedu[0], Icon3.transform);


        // An isbuy row unlocks outright. Online, a bought lesson unlocks unless its "tao-ce-ke"
        // key is past due; then it stays locked and is flagged for the renewal product name.
        // Offline, any bought lesson unlocks, since expiry is checked only on the connected
        // branch.
        if (isbuy)
        {
            AllJie();
        }
        else
        {
            if (Config.isConnect)
            {
                if (bke.isbought != "")
                {
                    if (BookShow.Instance.isPastDue.Contains(index_Tao + "-" + index_Ce + "-" + index_Ke))
                    {
                        isErbuyt = true;
                    }
                    else
                    {
                        AllJie();
                    }
                }
            }
            else
            {
                if (bke.isbought != "")
                {
                    AllJie();
                }
            }
        }

        // Lesson 0 of volume 0 unlocks without purchase.
        if (!isbuy)
        {
            if (index_Ce == 0 && index_Ke == 0)
            {
                AllJie();
            }
        }

        // Matches each slot against the download queue, records and files; this may move slots to
        // downloaded or show partial progress.
        for (int i = 0; i < bke.Content.Length; i++)
        {
            IsFull(i);
        }

        for (int i = 0; i < Icons.Length; i++)
        {
            // index copies i so each lambda captures its own slot number; a for-loop variable is
            // shared across iterations, so capturing i would give every handler the final value.
            int index = i;
            Icons[index].GetComponent<Button>().onClick.AddListener(() =>
            {
                print("点击了" + this.name + index + bke.Content[index].Name);
                // The child's name selects the branch: "Suo" opens purchase, "Xia" starts or stops
                // a download, and the "full" names open the content.
                if (Icons[index].transform.GetChild(0).name.Contains("Suo"))
                {
                    if (Application.internetReachability != NetworkReachability.NotReachable)
                    {
                        // A purchase needs an online login session, not only network reachability.
                        if (!Config.isConnect)
                        {
                            Alert.instance.ShowAlert2("为确保账户安全,请重新登录后进行购买");
                            return;
                        }
                        // The volume price is split by integer division over its paid lessons. In
                        // volume 0, one lesson is excluded because Start unlocks lesson 0 there.
                        // Example: a price of "30" with 4 lessons gives 30/3 = 10 in volume 0 and
                        // 30/4 = 7 elsewhere.
                        string texts = BookShow.Instance.BookPrice[strs.Split('|')[0] + "|" + strs.Split('|')[1]];
                        string texts2;
                        if (index_Ce == 0)
                        {
                            
                            texts2 = (int.Parse(texts) / (BookShow.Instance.bookData.Content[index_Tao].Content[index_Ce].Content.Length - 1)).ToString ();
                        }
                        else
                        {
                            texts2 = (int.Parse(texts) / BookShow.Instance.bookData.Content[index_Tao].Content[index_Ce].Content.Length).ToString();
                        }


                        // The popup is found by name on each click; its child 2 is the
                        // confirmation panel, whose child 0 holds the prompt text and child 2 the
                        // confirm button.
                        GameObject go0 = GameObject.Find("解锁课程弹框");

                        go0.transform.GetChild(2).GetChild(0).GetChild(0).GetComponent<Text>().text = "支付" + texts2 + "元订阅" + BookShow.Instance.bookData.Content[index_Tao].Name + "\n" + strs.Split('|')[1] + strs.Split('|')[2] + "？";

                        go0.transform.GetChild(2).gameObject.SetActive(true);
                        // Listeners are cleared first because every row shares the popup; without
                        // this, one confirm would run the handlers of every row clicked before.
                        go0.transform.GetChild(2).GetChild(0).GetChild(2).GetComponent<Button>().onClick.RemoveAllListeners();
                        go0.transform.GetChild(2).GetChild(0).GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
                        {
                            ClickTanChuang();
                        });
                    }
                    else
                    {
                        Alert.instance.ShowAlert2("请检查当前网络");
                    }
                }
                else if (Icons[index].transform.GetChild(0).name.Contains("Xia"))
                {
                    if (Application.internetReachability != NetworkReachability.NotReachable)
                    {
                        if (!Config.isConnect)
                        {
                            Alert.instance.ShowAlert2("为确保账户安全,请重新登录后进行下载");
                            return;
                        }
                        // A download already running or queued for this slot is found among the
                        // children of "Down" by its "tao|ce|ke|slot" index and stopped, so a
                        // second click stops it.
                        if ((Download.DownloadProcessFlag.ContainsKey(strs + "|" + bke.Content[index].Name + ".zip") && Download.DownloadProcessFlag[strs + "|" + bke.Content[index].Name + ".zip"]) || Download.DownloadWait.ContainsKey(string.Format("{0}|{1}|{2}|{3}", index_Tao, index_Ce, index_Ke, index)))
                        {
                            GameObject downs = GameObject.Find("Down");
                            string indexs = string.Format("{0}|{1}|{2}|{3}", index_Tao, index_Ce, index_Ke, index);
                            foreach (Transform tran in downs.transform)
                            {
                                if (tran.GetComponent<DownloadOne>().index == indexs)
                                {
                                    tran.GetComponent<DownloadOne>().StopDownload();
                                    return;
                                }
                            }
                        }
                        else
                        {
                            // In this else branch the condition holds whenever the progress flag
                            // is absent or false, covering both a fresh download and a resumed
                            // one.
                            if ((Icons[index].transform.GetChild(0).name.Contains("Xia") && !Download.DownloadProcessFlag.ContainsKey(strs + "|" + bke.Content[index].Name + ".zip") )
                                || (Icons[index].transform.GetChild(0).name.Contains("Xia") && Download.DownloadProcessFlag.ContainsKey(strs + "|" + bke.Content[index].Name + ".zip") && !Download.DownloadProcessFlag[strs + "|" + bke.Content[index].Name + ".zip"])
                                || (Icons[index].transform.GetChild(0).name.Contains("Xia") && !Download.DownloadProcessFlag.ContainsKey(strs + "|" + bke.Content[index].Name + ".zip") && !Download.DownloadWait.ContainsKey(string.Format("{0}|{1}|{2}|{3}", index_Tao, index_Ce, index_Ke, index))
                                ))
                            {
                                // On mobile data, CurrentBookKe.Fkk_function is called on the "课"
                                // object before the download starts.
                                if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
                                {
                                    if (fkk == null)
                                    {
                                        fkk = GameObject.Find("课");
                                    }
                                    fkk.GetComponent<CurrentBookKe>().Fkk_function();
                                }
                                GameObject downs = GameObject.Find("Down");
                                // A clone of the scene object named "GameObject" hosts the
                                // DownloadOne under "Down". Its index string uses the same format
                                // as the DownloadWait keys and the stop lookup above, and path
                                // ends in '|' so the zip name can follow it.
                                GameObject go = Instantiate(GameObject.Find("GameObject"), downs.transform);
                                go.AddComponent<DownloadOne>();
                                go.GetComponent<DownloadOne>().index_Tao = index_Tao;
                                go.GetComponent<DownloadOne>().index_Ce = index_Ce;
                                go.GetComponent<DownloadOne>().ResourceName = bke.Content[index].Name + ".zip";
                                go.GetComponent<DownloadOne>().path = strs + "|";
                                go.GetComponent<DownloadOne>().index = string.Format("{0}|{1}|{2}|{3}", index_Tao, index_Ce, index_Ke, index);


                                // The progress bar never starts below 0.1, the same floor that
                                // IsFull and Update apply.
                                if (Icons[index].transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().fillAmount < 0.1f)
                                {
                                    Icons[index].transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().fillAmount = 0.1f;
                                }
                                // ChangeState(false) shows child 1 and hides child 2 of the
                                // progress holder before the download begins.
                                ChangeState(false, index);
                                go.GetComponent<DownloadOne>().StartDownload();
                            }
                        }
                    }
                    else
                    {
                        Alert.instance.ShowAlert2("请检查当前网络");
                    }
                }
                else if ((Icons[index].transform.GetChild(0).name == "111full" && index == 0) ||
                        (Icons[index].transform.GetChild(0).name == "222full" && index == 1) ||
                          (Icons[index].transform.GetChild(0).name.Contains("Full") && index != 1))
                {
                    // Slot 0 opens only when named exactly "111full" or when its name contains a
                    // capitalised "Full"; slot 1 opens only when named exactly "222full". The zip
                    // path is the resource root plus strs as folders; for example, strs "a|b|c"
                    // with content "x" gives "a/b/c/x.zip".
                    if (System.IO.File.Exists(Config.GetLocationResource + (strs + "|").Replace("|", "/") + bke.Content[index].Name + ".zip"))
                    {
                        // Shows the wait overlay and passes [strs, slot index, bke] to
                        // ThreadManager.tm.JieYa for extraction.
                        wait.transform.GetChild(0).gameObject.SetActive(true);
                        ArrayList bookArray = new ArrayList();
                        bookArray.Add(strs);
                        bookArray.Add(index);
                        bookArray.Add(bke);
                        ThreadManager.tm.JieYa(bookArray, index);
                    }
                    else
                    {
                        // When the zip is gone, its download record is dropped and the slot
                        // returns to the element-1 prefab so it can be downloaded again.
                        DeleteDownInfo((strs + "|").Replace("|", "/") + bke.Content[index].Name + ".zip");
                        DestroyImmediate(Icons[index].transform.GetChild(0).gameObject);
                        Instantiate(neirong[index][1], Icons[index].transform);
                        Alert.instance.ShowAlert2("文件丢失，请重新下载");
                    }
                }
            });
        }
    }

	/// <summary>
	/// Maps 0 to 11 onto the Chinese lesson ordinals "第一课" through "第十二课"; any other index yields
	/// an empty string.
	/// </summary>
	public string CreatePrefab(int index)
	{
		switch(index)
		{
		case 0:
			return "第一课";
		case 1:
			return "第二课";
		case 2:
			return "第三课";
		case 3:
			return "第四课";
		case 4:
			return "第五课";
		case 5:
			return "第六课";
		case 6:
			return "第七课";
		case 7:
			return "第八课";
		case 8:
			return "第九课";
		case 9:
			return "第十课";
		case 10:
			return "第十一课";
		case 11:
			return "第十二课";
		}
		return "";
	}

    /// <summary>
    /// 点击确认后的弹框解锁相关功能
    /// </summary>
    public void ClickTanChuang()
    {
        // Hides popup child 0 and opens the payment-method panel at child 1. The price is
        // recomputed the same way as in the click handler, and indexCe and indexKe are cast to
        // uint for the purchase key.
        GameObject go0 = GameObject.Find("解锁课程弹框");
        go0.transform.GetChild(0).gameObject.SetActive(false);

        string bookName = "";
        if (isErbuyt)//当第2课本过期了时，进行解锁
        {
            // The same book name feeds both the payment call and the pinyin purchase key.
            bookName = BookShow.Instance.bookData.Content[index_Tao].Name + "2";
        }
        else
        {
            bookName = BookShow.Instance.bookData.Content[index_Tao].Name;
        }

        uint indexCe = (uint)this.index_Ce;

        uint indexKe = (uint)this.index_Ke;
        string[] strsArr = strs.Split('|');
        string texts = BookShow.Instance.BookPrice[strsArr[0] + "|" + strsArr[1]];
        string texts2 = "";
        if (index_Ce == 0)
        {
            texts2 = (int.Parse(texts) / (BookShow.Instance.bookData.Content[index_Tao].Content[index_Ce].Content.Length - 1)).ToString();
        }
        else
        {
            texts2 = (int.Parse(texts) / BookShow.Instance.bookData.Content[index_Tao].Content[index_Ce].Content.Length).ToString();
        }
        GameObject go = GameObject.Find("解锁课程弹框");
        go.transform.GetChild(1).gameObject.SetActive(true);

        // Child 1 of the panel pays through PayType.ali and child 2 through PayType.wx; each is
        // cleared before binding, for the same shared-popup reason as the confirm button.
        go.transform.GetChild(1).GetChild(0).GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
        go.transform.GetChild(1).GetChild(0).GetChild(1).GetComponent<Button>().onClick.AddListener(
        delegate ()
        {
            print("支付宝----zc");
            go.transform.GetChild(1).gameObject.SetActive(false);
            // The second argument is the arithmetic sum of the three indexes turned into a string:
            // Tao 1, Ce 2, Ke 3 gives "6", not "123". On success, BuyThis records the purchase
            // under "initials-ce-ke", with the initials lower-cased from the book name's pinyin;
            // on failure an alert is shown.
            AndroidBuy.func_Buy(PayType.ali, (index_Tao + index_Ce + index_Ke) + "", bookName, texts2, () =>
            {
                Debug.Log("succeed");
                BuyThis.Instance.BuyFunc(string.Format("{0}-{1}-{2}", ChineseAndPinyin.GetFirst(bookName).ToLower(), indexCe, indexKe));
            },
              () =>
              {
                  Alert.instance.ShowAlert2 ("支付失败");
                  Debug.Log("loser");
              });
        }
       );
        go.transform.GetChild(1).GetChild(0).GetChild(2).GetComponent<Button>().onClick.RemoveAllListeners();
        go.transform.GetChild(1).GetChild(0).GetChild(2).GetComponent<Button>().onClick.AddListener(
        delegate ()
        {
            print("微信---zc");
            go.transform.GetChild(1).gameObject.SetActive(false);
            AndroidBuy.func_Buy(PayType.wx, (index_Tao + index_Ce + index_Ke) + "", bookName, texts2, () =>
            {
                Debug.Log("succeed");
                BuyThis.Instance.BuyFunc(string.Format("{0}-{1}-{2}", ChineseAndPinyin.GetFirst(bookName).ToLower(), indexCe, indexKe));
            },
              () =>
              {
                  Alert.instance.ShowAlert2 ("支付失败");
                  Debug.Log("loser");
              });
        }
       );
    }

    /// <summary>
    /// Restores one slot's download state from disk. A slot whose zip is downloading returns at
    /// once, since Update owns its bar, and a queued slot just shows 0.1. Otherwise the zip's
    /// relative path is looked up in BookShow.Instance.ldm_dic, which holds recorded sizes: a
    /// full-size file marks the slot downloaded, a shorter file shows partial progress with resume
    /// controls, and an unrecorded file is deleted.
    /// </summary>
    public void IsFull(int i)
    {
        // The in-progress check uses a fixed zip name per slot (认字, 游戏, 阅读) rather than
        // bke.Content[i].Name.
        if (i == 0 && (Download.DownloadProcessFlag.ContainsKey(strs + "|认字.zip") && Download.DownloadProcessFlag[strs + "|认字.zip"]))
        {
            Debug.Log("正在下载中" + strs + "认字");
            return;
        }
        else if (i == 1 && (Download.DownloadProcessFlag.ContainsKey(strs + "|游戏.zip") && Download.DownloadProcessFlag[strs + "|游戏.zip"]))
        {
            Debug.Log("正在下载中" + strs + "游戏");
            return;
        }
        else if (i == 2 && (Download.DownloadProcessFlag.ContainsKey(strs + "|阅读.zip") && Download.DownloadProcessFlag[strs + "|阅读.zip"]))
        {
            Debug.Log("正在下载中" + strs + "阅读");
            return;
        }
        if (Download.DownloadWait.ContainsKey(string.Format("{0}|{1}|{2}|{3}", index_Tao, index_Ce, index_Ke, i)))
        {
            Icons[i].transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().fillAmount = 0.1f;
        }
        else
        {
            // Builds the relative path; for example, strs "a|b|c" with content "x" gives
            // "a/b/c/x.zip".
            string texts = strs.Replace('|', '/');
            texts = texts + "/" + bke.Content[i].Name + ".zip";
            if (BookShow.Instance.ldm_dic != null)
            {
                if (BookShow.Instance.ldm_dic.ContainsKey(texts))//在已下载的文件中
                {
                    // Outside lesson 0 of volume 0, a recorded file is ignored when the volume is
                    // unbought or past due and this lesson is also past due or unbought; the slot
                    // keeps its current prefab.
                    if (index_Ce != 0 || index_Ke != 0)
                    {
                        if (BookShow.Instance.bookData.Content[index_Tao].Content[index_Ce].isbought == "" || BookShow.Instance.isPastDue.Contains(index_Tao + "-" + index_Ce))
                        {
                            if (BookShow.Instance.isPastDue.Contains(index_Tao + "-" + index_Ce + "-" + index_Ke) || bke.isbought == "")
                            {
                                Debug.Log("有过期的" + Config.GetLocationResource + texts);
                                return;
                            }
                        }
                    }
					FileInfo file = new FileInfo(Config.GetLocationResource + texts);
                    // The file counts as complete only when its length equals the recorded size.
                    if (file.Exists && BookShow.Instance.ldm_dic[texts] == file.Length)//已下载，文件也存在，并且大小一致
                    {
                        DestroyImmediate(Icons[i].transform.GetChild(0).gameObject);
                        Instantiate(neirong[i][2], Icons[i].transform);
                        SingleXia(i);
                    }
                    else if (file.Exists)//存在文件但不完整
                    {
                        // The ratio is rounded to two decimals by the "0.00" format and parsed
                        // back; anything at or below 0.1 is shown as 0.1.
                        if (float.Parse((file.Length / BookShow.Instance.ldm_dic[texts]).ToString("0.00")) > 0.1f)
                        {
                            Icons[i].transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().fillAmount = float.Parse((file.Length / BookShow.Instance.ldm_dic[texts]).ToString("0.00"));
                        }
                        else
                        {
                            Icons[i].transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().fillAmount = 0.1f;
                        }
                        // Passing true shows the resume control for a partial file.
                        ChangeState(true, i);
                    }
                }
                else//未在已下载中
                {
                    FileInfo file = new FileInfo(Config.GetLocationResource + texts);
                    if (file.Exists)//存在文件但是没有信息
                    {
                        // A file with no download record is deleted so that it will be fetched
                        // again.
                        File.Delete(Config.GetLocationResource + texts);
                        Debug.Log("不存在信息中但是有文件");
                    }
                }
            }
            else
            {
                // When ldm_dic is null, any zip present is treated as unrecorded and removed.
                FileInfo file = new FileInfo(Config.GetLocationResource + texts);
                if (file.Exists)//存在文件但是没有信息
                {
                    File.Delete(Config.GetLocationResource + texts);
                    Debug.Log("不存在信息中但是有文件");
                }
                return;
            }
        }
    }

    /// <summary>
    /// 修改状态信息
    /// </summary>
    /// <param name="b">true为继续下载 false为未点击时状态</param>
    /// <param name="i">当前的谁</param>
    public void ChangeState(bool b, int i)
    {
        // Toggles children 1 and 2 of the slot's progress holder so that exactly one of them is
        // visible.
        if (b)
        {
            Icons[i].transform.GetChild(0).GetChild(0).GetChild(1).gameObject.SetActive(false);
            Icons[i].transform.GetChild(0).GetChild(0).GetChild(2).gameObject.SetActive(true);
        }
        else
        {
            Icons[i].transform.GetChild(0).GetChild(0).GetChild(1).gameObject.SetActive(true);
            Icons[i].transform.GetChild(0).GetChild(0).GetChild(2).gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// 获取文件的md5码
    /// </summary>
    /// <param name="path">文件路径</param>
    /// <returns></returns>
    public static string Get_MD5(string path)
    {
        // Hashes the whole file with MD5 and returns 32 lowercase hex characters, two per byte via
        // "x2". Any failure, including a missing file, is rethrown as a plain Exception carrying
        // the original message.
        try
        {
            FileStream fs = new FileStream(path, FileMode.Open);
            System.Security.Cryptography.MD5 md5 = new MD5CryptoServiceProvider();
            byte[] retVal = md5.ComputeHash(fs);
            fs.Close();

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                sb.Append(retVal[i].ToString("x2"));
            }

            return sb.ToString();
        }
        catch (Exception ex)
        {
            throw new Exception("md5file() fail, error:" + ex.Message);
        }
    }
    /// <summary>
    /// 删除本地下载的信息
    /// </summary>
    /// <param name="s">24017/职教/第10课-第15课/第11课/多彩的世界.zip</param>
    public void DeleteDownInfo(string s)
    {
        // Removes the record from both stores: the ldm_dic lookup used by IsFull and the ldm list
        // on BookShow.Instance. The file itself is not deleted.
        if (BookShow.Instance.ldm_dic != null)
        {
            if (BookShow.Instance.ldm_dic.ContainsKey(s))
            {
                BookShow.Instance.ldm_dic.Remove(s);
            }
        }
        LocationDownloadMessage ldm = BookShow.Instance.ldm;
        for (int i = 0; i < ldm.ldm.Count; i++)
        {
            if (ldm.ldm[i].name == s)
            {
                ldm.ldm.RemoveAt(i);
            }
        }
    }

    public void Yes()
    {
        SceneManager.LoadScene("SampleScene");
    }
    public void Yes2()
    {
        // Asks the CurrentBookKe on the "课" object to rebuild its UI.
        GameObject.Find("课").GetComponent<CurrentBookKe>().InitUI();
    }

    // Update is called once per frame
    void Update()
    {
        // Each frame, every slot with an active download gets its fill from downloaded over total
        // size for its fixed zip name, rounded to two decimals with a 0.1 floor; slots not
        // downloading are left untouched.
        if (Download.DownloadProcessFlag.ContainsKey(strs + "|认字.zip") && Download.DownloadProcessFlag[strs + "|认字.zip"])
        {
            if (float.Parse((Download.DownloadProcess[strs + "|认字.zip"] / Download.DownloadSize[strs + "|认字.zip"]).ToString("0.00")) > 0.1f)
            {
                Icon1.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().fillAmount = float.Parse((Download.DownloadProcess[strs + "|认字.zip"] / Download.DownloadSize[strs + "|认字.zip"]).ToString("0.00"));
            }
            else
            {
                Icon1.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().fillAmount = 0.1f;
            }
        }
        if (Download.DownloadProcessFlag.ContainsKey(strs + "|游戏.zip") && Download.DownloadProcessFlag[strs + "|游戏.zip"])
        {
            if (float.Parse((Download.DownloadProcess[strs + "|游戏.zip"] / Download.DownloadSize[strs + "|游戏.zip"]).ToString("0.00")) > 0.1f)
            {
                Icon2.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().fillAmount = float.Parse((Download.DownloadProcess[strs + "|游戏.zip"] / Download.DownloadSize[strs + "|游戏.zip"]).ToString("0.00"));
            }
            else
            {
                Icon2.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().fillAmount = 0.1f;
            }
        }
        if (Download.DownloadProcessFlag.ContainsKey(strs + "|阅读.zip") && Download.DownloadProcessFlag[strs + "|阅读.zip"])
        {
            if (float.Parse((Download.DownloadProcess[strs + "|阅读.zip"] / Download.DownloadSize[strs + "|阅读.zip"]).ToString("0.00")) > 0.1f)
            {
                Icon3.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().fillAmount = float.Parse((Download.DownloadProcess[strs + "|阅读.zip"] / Download.DownloadSize[strs + "|阅读.zip"]).ToString("0.00"));
            }
            else
            {
                Icon3.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().fillAmount = 0.1f;
            }
        }
    }

    /// <summary>
    /// Returns the file length in bytes; callers check File.Exists first, since FileInfo.Length
    /// throws for a missing file.
    /// </summary>
    public long GetSize(string filePath)
    {
        // 创建一个文件对象
        FileInfo fi = new FileInfo(filePath);

        // 返回文件的大小long类型
        return fi.Length;
    }

    /// <summary>
    /// 当获取到图片后
    /// </summary>
    private void GetRawImageBT()
    {
        // Loads the banner "bt.png" from the book-icon folder for strs, using the local file when
        // it exists and is neither 0 nor 46 bytes. Otherwise, when logged in and reachable, it is
        // requested from the server with form field Name set to strs and saved to that folder.
        // Either success puts the texture on header child 1, renames it "btwc" so IsFullPack does
        // not run again, and hides the title text.
        string _bookIcon = strs.Replace('|', '/');
        string _bookName = strs;
        string _textureName = "bt";

        string _sourcePath = Path.Combine(Config.GetLocationBookIcon, _bookIcon + "/", _textureName + ".png");

        if (File.Exists(_sourcePath) && GetSize(_sourcePath) != 0 && GetSize(_sourcePath) != 46)
        {
            Resources.UnloadUnusedAssets();

            FileCtrl file = new FileCtrl(Config.GetLocationBookIcon + _bookIcon + "/", _textureName + ".png");
            Byte[] data = file.Read();
            file.Close();

            // LoadImage resizes the 0×0 texture to the decoded PNG's dimensions.
            Texture2D texture = new Texture2D(0, 0);
            ImageConversion.LoadImage(texture, data);

            this.transform.GetChild(1).GetComponent<RawImage>().texture = texture;
            this.transform.GetChild(1).name = "btwc";

            this.transform.GetChild(0).gameObject.SetActive(false);
            this.transform.GetChild(1).gameObject.SetActive(true);
            // Only success re-enables isBT; the failure branches below leave it false.
            isBT = true;
        }
        else if (Config.isConnect)
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                List<IMultipartFormSection> formData = new List<IMultipartFormSection>
                {
                    new MultipartFormDataSection("Name", _bookName),
                };

                WebFileManage.Instance.GetTextureFunc(Config.GetServerBookIcon, formData, Config.GetLocationBookIcon + _bookIcon, _textureName + ".png", (bg) =>
                {
                    this.transform.GetChild(1).GetComponent<RawImage>().texture = bg;
                    this.transform.GetChild(1).name = "btwc";
                    this.transform.GetChild(0).gameObject.SetActive(false);
                    this.transform.GetChild(1).gameObject.SetActive(true);
                    isBT = true;
                }
                );
            }
            else
            {
                // Because isTips is static, only the first failure across all rows shows an alert
                // until it is reset.
                if (isTips)
                {
                    return;
                }
                isTips = true;
                Alert.instance.ShowAlert2 ("获取图片失败，请检查当前网络并重新进入本册");
            }
        }
        else
        {
            if (isTips)
            {
                return;
            }
            isTips = true;
            Alert.instance.ShowAlert2 ("本地图片丢失，建议重新联网登录");
        }
    }
    /// <summary>
    /// 当获取到图片后
    /// </summary>
    private void GetRawImageRZ()
    {
        // Same flow as GetRawImageBT for slot 0, with image "rz.png" and server Name strs + "|认字".
        // Success shows the slot's RawImage, searched including inactive children, and renames the
        // slot child "111full", which the click handler and IsFullPack match exactly. It then
        // re-checks the banner.
        string _bookIcon = strs.Replace('|', '/');
        string _bookName = strs + "|认字";
        string _textureName = "rz";

        string _sourcePath = Path.Combine(Config.GetLocationBookIcon, _bookIcon + "/", _textureName + ".png");

        if (File.Exists(_sourcePath) && GetSize(_sourcePath) != 0 && GetSize(_sourcePath) != 46)
        {
            Resources.UnloadUnusedAssets();

            FileCtrl file = new FileCtrl(Config.GetLocationBookIcon + _bookIcon + "/", _textureName + ".png");
            Byte[] data = file.Read();
            file.Close();

            Texture2D texture = new Texture2D(0, 0);
            ImageConversion.LoadImage(texture, data);
            Icons[0].GetComponentInChildren<RawImage>(true).texture = texture;
            Icons[0].GetComponentInChildren<RawImage>(true).gameObject.SetActive(true);
            Icons[0].transform.GetChild(0).name = "111full";
            isRZ = true;
            IsFullPack();
        }
        else if (Config.isConnect)
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                List<IMultipartFormSection> formData = new List<IMultipartFormSection>
                {
                    new MultipartFormDataSection("Name", _bookName),
                };

                WebFileManage.Instance.GetTextureFunc(Config.GetServerBookIcon, formData, Config.GetLocationBookIcon + _bookIcon, _textureName + ".png", (bg) =>
                {
                    Icons[0].GetComponentInChildren<RawImage>(true).texture = bg;
                    Icons[0].GetComponentInChildren<RawImage>(true).gameObject.SetActive(true);
                    Icons[0].transform.GetChild(0).name = "111full";
                    isRZ = true;
                    IsFullPack();
                }
                );
            }
            else
            {
                if (isTips)
                {
                    return;
                }
                isTips = true;
                Alert.instance.ShowAlert2 ("获取图片失败，请检查当前网络并重新进入本册");
            }
        }
        else
        {
            if (isTips)
            {
                return;
            }
            isTips = true;
            Alert.instance.ShowAlert2 ("本地图片丢失，建议重新联网登录");
        }
    }
    /// <summary>
    /// 当获取到图片后
    /// </summary>
    private void GetRawImageYY()
    {
        // Same flow for slot 1, with "yx.png" and server Name strs + "|游戏"; success renames the
        // slot child "222full" and re-checks the banner.
        string _bookIcon = strs.Replace('|', '/');
        string _bookName = strs + "|游戏";
        string _textureName = "yx";

        string _sourcePath = Path.Combine(Config.GetLocationBookIcon, _bookIcon + "/", _textureName + ".png");

        if (File.Exists(_sourcePath) && GetSize(_sourcePath) != 0 && GetSize(_sourcePath) != 46)
        {
            Resources.UnloadUnusedAssets();

            FileCtrl file = new FileCtrl(Config.GetLocationBookIcon + _bookIcon + "/", _textureName + ".png");
            Byte[] data = file.Read();
            file.Close();

            Texture2D texture = new Texture2D(0, 0);
            ImageConversion.LoadImage(texture, data);
            Icons[1].GetComponentInChildren<RawImage>(true).texture = texture;
            Icons[1].GetComponentInChildren<RawImage>(true).gameObject.SetActive(true);
            Icons[1].transform.GetChild(0).name = "222full";
            isYY = true;
            IsFullPack();
        }
        else if (Config.isConnect)
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                List<IMultipartFormSection> formData = new List<IMultipartFormSection>
                {
                    new MultipartFormDataSection("Name", _bookName),
                };

                WebFileManage.Instance.GetTextureFunc(Config.GetServerBookIcon, formData, Config.GetLocationBookIcon + _bookIcon, _textureName + ".png", (bg) =>
                {
                    Icons[1].GetComponentInChildren<RawImage>(true).texture = bg;
                    Icons[1].GetComponentInChildren<RawImage>(true).gameObject.SetActive(true);
                    Icons[1].transform.GetChild(0).name = "222full";
                    isYY = true;
                    IsFullPack();
                }
                );
            }
            else
            {
                if (isTips)
                {
                    return;
                }
                isTips = true;
                Alert.instance.ShowAlert2 ("获取图片失败，请检查当前网络并重新进入本册");
            }
        }
        else
        {
            if (isTips)
            {
                return;
            }
            isTips = true;
            Alert.instance.ShowAlert2 ("本地图片丢失，建议重新联网登录");
        }
    }
}
