/*
 * Loads the user's book catalogue from the server, or from an encrypted local copy when offline,
 * prices each BookCe, flags expired purchases and builds one UI entry per BookTao. On enable it
 * reads the stored user name and starts two loads: the catalogue and the local download records.
 * When online, GetServerBookDataFunction parses BookData, fills the IAP list, starts the
 * GetBookPrice chain and saves the data. IsPastDue and CreatBook run only after the last price
 * reply arrives. Local files are decrypted in place, read through FileCtrl and encrypted again,
 * and each is named by the MD5 hex of the user name or of "public".
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System;
using System.IO;
using UnityEngine;
using Web;
using Sirenix.OdinInspector;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using IAP;

public class BookShow : SerializedMonoBehaviour
{

    /// <summary>
    /// Assigned in Awake, so Instance is null until this component has awoken.
    /// </summary>
    static BookShow instance;
    public static BookShow Instance { get => instance; }

    /// <summary>
    /// Key passed to every encrypt and decrypt call on this class's local files.
    /// </summary>
    const string FileKey = "YOUR_FILE_KEY";

    /// <summary>
    /// Catalogue tree from Data.cs. Each server or local load replaces it whole, and the price,
    /// purchase and UI steps all read it.
    /// </summary>
    public BookData bookData;






    //UI
    public GameObject Prefab_bookTao;
    public GameObject Content;
    public GameObject UI_Ke;




    public GameObject UI_Loading;

    //bookicon图片序号
    public int IconNum = 0;

    /// <summary>
    /// Becomes true only when the asynchronous scan in IsPastDue finishes, so readers can tell when
    /// isPastDue is complete.
    /// </summary>
    public bool isPastDueEnd = false;
    /// <summary>
    /// When true, the next OnEnable skips the reload once and clears the flag.
    /// </summary>
    public bool isOne = false;

    /// <summary>
    /// Download records. Awake creates the inner list, so it is not null when no record file
    /// exists; GetLocationDownloadFunction replaces it with the parsed file.
    /// </summary>
    public LocationDownloadMessage ldm = new LocationDownloadMessage();

    /// <summary>
    /// Maps name to size for each download record whose file still exists; GetDic fills it.
    /// </summary>
    public Dictionary<string, float> ldm_dic = new Dictionary<string, float>();

    /// <summary>
    /// Keys of expired purchases: "i-j" for a BookCe and "i-j-z" for a BookKe inside it, as indexes
    /// into bookData.Content.
    /// </summary>
    public List<string> isPastDue = new List<string>();

    /// <summary>
    /// Price string per BookCe, keyed "BookTao name|BookCe name" as GetBookPrice builds it.
    /// </summary>
    public Dictionary<string, string> BookPrice = new Dictionary<string, string>();

    public AudioSource BGM;

    void Awake()
    {
        instance = this;
        ldm.ldm = new List<LDM>();
    }

    void OnEnable()
    {

        // Lets a caller suppress one reload: the flag is cleared and the method returns before any
        // network or file work.
        if (isOne == true)
        {
            Instance.isOne = false;
            return;
        }
        print("从网络获取");

        // Both loads need a user name; without one nothing is fetched and the catalogue stays as
        // it was.
        if (PlayerPrefs.GetString("UserName") != "")
        {

            string str = PlayerPrefs.GetString("UserName");

            //网络获取书籍
            GetServerBookDataFunction(str);


            //本地下载信息
            GetLocationDownloadFunction(EncryptWithMD5("public"));
        }
        else
        {
            print("没有用户信息!!!");

        }



    }



    void Start()
    {

        Loom.Initialize();

    }

    void Update()
    {

    }





    /// <summary>
    /// 获取图书价格
    /// </summary>
    public void GetBookPrice(int iPrice)
    {

        // Counts price replies for BookTao iPrice. Replies arrive asynchronously, so this entry is
        // done when the count reaches its BookCe count, not when the loop ends. Example: an entry
        // with 3 BookCe sends 3 requests at once, and whichever reply arrives third raises the
        // count to 3 and starts entry iPrice+1. BookTao entries are therefore priced one after
        // another, while the BookCe inside each are priced in parallel.
        int priceEndNum = 0;
        for (int i = 0; i < bookData.Content[iPrice].Content.Length; i++)
        {


            // Joining both names with "|" keeps equal BookCe names under different BookTao entries
            // apart.
            string bName = bookData.Content[iPrice].Name + "|" + bookData.Content[iPrice].Content[i].Name;


            List<IMultipartFormSection> form = new List<IMultipartFormSection>();



            form.Add(new MultipartFormDataSection("Name", bName));
            form.Add(new MultipartFormDataSection("Platform", "Android"));



            WebFileManage.Instance.GetStringFunc(Config.GetPrice, form, (string s) =>
            {

                PriceData pd = JsonUtility.FromJson<PriceData>(s);

                // The indexer overwrites a price from an earlier load instead of throwing on a
                // duplicate key.
                BookPrice[bName] = pd.Price;

                if (bookData.Content[iPrice].Content.Length == ++priceEndNum)
                {
                    // After the last entry the expiry scan starts and the shelf is built;
                    // CreatBook does not wait for the scan, which ends in its own callback.
                    if ((iPrice + 1) == bookData.Content.Length)
                    {
                        IsPastDue();
                        CreatBook();
                    }
                    else
                    {
                        GetBookPrice(iPrice + 1);
                    }

                }

            });
        }

    }

    /// <summary>
    /// 网络获取书籍
    /// </summary>
    public void GetServerBookDataFunction(string str)
    {

        // Three branches: fetch online; read the local copy offline, but only if an earlier login
        // was marked "是"; otherwise show an alert whose Yes retries through Yes2.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {


            WebFileManage.Instance.GetStringFunc(Config.LogupServerCheck, (string ns) =>
            {



                print("更新时间:" + ns);



                // Compares the server's update stamp with the stored one. On first run or any
                // change it deletes the cached icon folder so old icons are not reused, then
                // stores the new stamp.
                if (PlayerPrefs.GetString("ns") == "" || PlayerPrefs.GetString("ns") != ns)
                {
                    print("空||改变");

                    DirectoryInfo di = new DirectoryInfo(Config.GetLocationBookIcon);
                    if (di.Exists==true)
                    {
                        // The recursive delete removes the folder with all its files and
                        // subfolders.
                        di.Delete(true);
                        Debug.Log("删除图片");
                    }


                    

                    PlayerPrefs.SetString("ns", ns);
                }







                // The catalogue request is sent inside the stamp callback, so it always follows
                // the icon check.
                List<IMultipartFormSection> form = new List<IMultipartFormSection>();
                form.Add(new MultipartFormDataSection("PhoneNumber", PlayerPrefs.GetString("UserName")));
                form.Add(new MultipartFormDataSection("DeviceID", SystemInfo.deviceUniqueIdentifier));

                WebFileManage.Instance.GetStringFunc(Config.GetServerBookData, form, (string s) =>
                {
                    print("书籍信息" + s);

                    this.bookData = JsonUtility.FromJson<BookData>(s);


                    // Only a parsed catalogue triggers the IAP list, the pricing chain and the
                    // local save; the save happens before any price reply arrives.
                    if (null != this.bookData)
                    {
                        BuyMessage();

                        GetBookPrice(0);



                        // The file name is the MD5 hex of the user name, the same name the offline
                        // branch reads.
                        SaveLocationBookDataFunction(EncryptWithMD5(str));
                    }




                });

            });







        }
        else if (PlayerPrefs.GetString("成功登录") == "是")
        {
            //离线：读取本地书籍
            GetLocationBookDataFunction(EncryptWithMD5(str));
        }
        else
        {
            // Old Yes listeners are removed first so earlier handlers do not also fire; the new
            // listener calls whatever ClickYes holds at click time.
            Alert.instance.Yes.onClick.RemoveAllListeners();
            Alert.instance.ClickYes = Yes2;
            Alert.instance.Yes.onClick.AddListener(() =>
            {
                Alert.instance.ClickYes();
            });
            Alert.instance.ShowAlert("请检查当前网络");
        }


    }

    /// <summary>
    /// 获取本地书籍
    /// </summary>
    public void GetLocationBookDataFunction(string str)
    {

        // A missing local file clears the login mark, so the next offline start goes to the
        // network alert; here Yes reloads "SampleScene".
        if (!File.Exists(Path.Combine(Config.GetLocationBookData, str)))
        {
            Alert.instance.Yes.onClick.RemoveAllListeners();

            PlayerPrefs.SetString("成功登录", "否");

            Alert.instance.ClickYes = Yes;

            Alert.instance.Yes.onClick.AddListener(() =>
            {
                Alert.instance.ClickYes();
            });
            Alert.instance.ShowAlert("本地没有数据，请点击确定跳转界面重新登录");
            return;
        }

        // The file is decrypted in place so FileCtrl can read plain JSON, then encrypted again
        // after Close so it rests encrypted on disk.
        Utils2.FileEncrypt.DecryptFile(Path.Combine(Config.GetLocationBookData, str), FileKey);
        FileCtrl fc = new FileCtrl(Config.GetLocationBookData, str);

        string b = Encoding.UTF8.GetString(fc.Read());

        this.bookData = JsonUtility.FromJson<BookData>(b);

        fc.Close();
        Utils2.FileEncrypt.EncryptFile(Path.Combine(Config.GetLocationBookData, str), FileKey);



        // The offline load skips pricing and goes straight to the expiry scan and the shelf build.
        if (null != this.bookData)
        {
            IsPastDue();
            CreatBook();

        }



    }


    /// <summary>
    /// Yes handler for the missing-data alert; loads scene "SampleScene".
    /// </summary>
    public void Yes()
    {
        SceneManager.LoadScene("SampleScene");
    }

    /// <summary>
    /// Retry handler for the no-network alert; it repeats OnEnable's user-name check but does not
    /// reload download records.
    /// </summary>
    public void Yes2()
    {
        if (PlayerPrefs.GetString("UserName") != "")
        {

            string str = PlayerPrefs.GetString("UserName");

            //网络获取书籍
            GetServerBookDataFunction(str);
        }
        else
        {
            print("没有用户信息!");

        }
    }





    /// <summary>
    /// 保存本地书籍
    /// </summary>
    public void SaveLocationBookDataFunction(string str)
    {

        // Serialises the current bookData, writes it through FileCtrl and closes it, then encrypts
        // the file in place.
        FileCtrl fc = new FileCtrl(Config.GetLocationBookData, str);
        byte[] b = Encoding.UTF8.GetBytes(JsonUtility.ToJson(this.bookData));
        fc.Write(b);
        fc.Close();

        Utils2.FileEncrypt.EncryptFile(Path.Combine(Config.GetLocationBookData, str), FileKey);




    }



    /// <summary>
    /// 生成书
    /// </summary>
    public void CreatBook()
    {
        IconNum = 0;

        // Clears a static flag on CurrentBookCe before the rebuild.
        CurrentBookCe.isTips = false;





        // Old entries are destroyed first so repeated loads do not stack duplicates.
        ClearObjsInCreator(Content);


        for (int i = 0; i < this.bookData.Content.Length; i++)
        {
            // One prefab per BookTao, given its data and index; that index matches the first
            // number in isPastDue keys.
            GameObject go = Instantiate(Prefab_bookTao, Content.transform);

            go.GetComponent<CurrentBookTao>().btao = this.bookData.Content[i];
            go.GetComponent<CurrentBookTao>().index_Tao = i;
        }



    }

    /// <summary>
    /// Builds one IAP.BookData per BookTao with its name, a lower-cased ChineseAndPinyin.GetFirst
    /// value, its BookCe count and a fixed ChapterNo of 12. It then assigns the list to the
    /// BookDataList asset loaded from Resources, so later readers of that asset see this catalogue.
    /// </summary>
    private void BuyMessage()
    {


        BookDataList dataList = new BookDataList();
        dataList.bookDatas = new List<IAP.BookData>();

        for (int i = 0; i < bookData.Content.Length; i++)
        {
            IAP.BookData data = new IAP.BookData();

            data.name = bookData.Content[i].Name;
            data.eName = ChineseAndPinyin.GetFirst(bookData.Content[i].Name).ToLower();
            data.BooksNo = (uint)bookData.Content[i].Content.Length;
            data.ChapterNo = 12;
            dataList.bookDatas.Add(data);


        }



        Resources.Load<BookDataList>("BookDataList").bookDatas = dataList.bookDatas;


    }

    /// <summary>
    /// Asks GetCurrentTime for the time and splits the reply on '|' into year, month and day. Every
    /// non-empty isbought on a BookCe, and on each BookKe in it, is split on '-' and compared with
    /// that time. BookNei entries are not scanned.
    /// </summary>
    private void IsPastDue()
    {

        GetCurrentTime.Instance.Get((string str) =>
        {
            string[] st = str.Split('|');


            for (int i = 0; i < bookData.Content.Length; i++)
            {
                for (int j = 0; j < bookData.Content[i].Content.Length; j++)
                {

                    // An empty isbought means there is nothing to check at this level.
                    if (bookData.Content[i].Content[j].isbought != "")
                    {
                        string[] bt = bookData.Content[i].Content[j].isbought.Split('-');


                        if (IsPastDue(st, bt))
                        {
                            isPastDue.Add(i + "-" + j);
                        }


                    }



                    for (int z = 0; z < bookData.Content[i].Content[j].Content.Length; z++)
                    {
                        
                        if (bookData.Content[i].Content[j].Content[z].isbought != "")
                        {
                            string[] bt = bookData.Content[i].Content[j].Content[z].isbought.Split('-');

                            if (IsPastDue(st, bt))
                            {
                                isPastDue.Add(i + "-" + j + "-" + z);
                            }
                        }


                    }


                }
            }




            // Set inside the callback, after the scan has finished.
            isPastDueEnd = true;

        });




    }




    /// <summary>
    /// 本地状态
    /// </summary>
    public void GetLocationDownloadFunction(string str)
    {
        // With no record file, ldm keeps its current list and GetDic is not run.
        if (!File.Exists(Path.Combine(Config.GetLocationDownloadMessage, str)))
        {
            print("不存在下载信息!");
            return;
        }

        // Same decrypt, read, re-encrypt order as the book data.
        Utils2.FileEncrypt.DecryptFile(Path.Combine(Config.GetLocationDownloadMessage, str), FileKey);
        FileCtrl fc = new FileCtrl(Config.GetLocationDownloadMessage, str);
        string b = Encoding.UTF8.GetString(fc.Read());
        ldm = JsonUtility.FromJson<LocationDownloadMessage>(b);
        fc.Close();
        Utils2.FileEncrypt.EncryptFile(Path.Combine(Config.GetLocationDownloadMessage, str), FileKey);



        GetDic();

    }

    public void SaveLocationDownloadMessage(string str)
    {

        FileCtrl fc = new FileCtrl(Config.GetLocationDownloadMessage, str, false);


        byte[] b = Encoding.UTF8.GetBytes(JsonUtility.ToJson(ldm));
        fc.Write(b);

        fc.Close();

        Utils2.FileEncrypt.EncryptFile(Path.Combine(Config.GetLocationDownloadMessage, str), FileKey);

    }

    /// <summary>
    /// Rebuilds ldm_dic from ldm, drops records whose file under Config.GetLocationResource is
    /// gone, then saves the pruned list.
    /// </summary>
    public void GetDic()
    {

        for (int i = 0; i < ldm.ldm.Count; i++)
        {
            if (File.Exists(Config.GetLocationResource + ldm.ldm[i].name))
            {
                ldm_dic[ldm.ldm[i].name] = ldm.ldm[i].size;
            }
            else
            {
                // After RemoveAt the next record shifts into index i, so i steps back to check it.
                // Example: records a, b, c with b missing: at i=1 b is removed, i drops to 0, the
                // loop raises it to 1, and c is checked there.
                ldm.ldm.RemoveAt(i);
                i--;
            }
        }
        // The list is written back even when nothing was removed.
        SaveLocationDownloadMessage(EncryptWithMD5("public"));
    }


    /// <summary>
    /// md5加密
    /// </summary>
    /// <param name="source"></param>
    /// <returns></returns>
    public string EncryptWithMD5(string source)
    {
        // MD5 hashes the UTF-8 bytes, and each of the 16 result bytes becomes two hex digits,
        // giving 32 characters. Equal input always gives the same name, which is how save and load
        // meet on one file.
        byte[] sor = Encoding.UTF8.GetBytes(source);
        MD5 md5 = MD5.Create(); //实例化一个md5对像
                                // 加密后是一个字节类型的数组，这里要注意编码UTF8/Unicode等的选择　　　　

       
        byte[] result = md5.ComputeHash(sor);
        StringBuilder strbul = new StringBuilder(40);
        for (int i = 0; i < result.Length; i++)
        {
            strbul.Append(result[i].ToString("x2")); //加密结果"x2"结果为32位,"x3"结果为48位,"x4"结果为64位
        }
        return strbul.ToString();
    }


    public void ClearObjsInCreator(GameObject obj)
    {

        // Runs from the last child down, because DestroyImmediate removes a child at once and
        // would shift later indexes.
        for (var i = obj.transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(obj.transform.GetChild(i).gameObject);
        }

    }

    /// <summary>
    /// Both arrays are read as year, month, day; int.Parse throws on a non-number, and fewer than
    /// three parts throws on indexing. The date counts as expired when the year gap is at least 2;
    /// or the gap is at least 1 and the month is later by 1 or more; or the gap is at least 1 with
    /// the same month and a later day. Example: gap 1, same month, same day gives false; one day
    /// later gives true.
    /// </summary>
    public bool IsPastDue(string[] current, string[] formerly)
    {

        int year1 = int.Parse(current[0]);
        int month1 = int.Parse(current[1]);
        int day1 = int.Parse(current[2]);

        int year2 = int.Parse(formerly[0]);
        int month2 = int.Parse(formerly[1]);
        int day2 = int.Parse(formerly[2]);


        if (year1 - year2 >= 2) return true;



        if (year1 - year2 >= 1 && month1 - month2 >= 1) return true;



        if (year1 - year2 >= 1 && month1 - month2 == 0 && day1 - day2 >= 1) return true;

        return false;

    }


    /// <summary>
    /// Leap-year test: divisible by 4 and not by 100, or divisible by 400 (&amp;&amp; binds before
    /// ||). For example 100 gives false, while 400 and 8 give true.
    /// </summary>
    public bool IsYear(int year)
    {

        if ((year % 4 == 0) && (year % 100 != 0) || (year % 400 == 0))
        {
            return true;
        }
        return false;

    }




    /// <summary>
    /// Toggles by the current sprite name: "sound2" becomes "mute2" and pauses BGM, "mute2"
    /// switches back and resumes it, and any other name does nothing.
    /// </summary>
    public void ChangeMute(Image image)
    {

        if (image.sprite.name == "sound2")
        {
            image.sprite = Resources.Load<Sprite>("mute2");

            BGM.Pause();
        }
        else if (image.sprite.name == "mute2")
        {
            image.sprite = Resources.Load<Sprite>("sound2");
            BGM.Play();
        }

    }
}
