/*
 * Represents one volume button: it names itself after its BookCe, appends that name to the
 * '|'-separated path in strs, shows a cover read from the local icon folder or downloaded from the
 * server, and on click opens the lesson panel. Click works out the purchase flags, from bce when
 * connected or from BookShow's cached bookData when offline, and Create passes lessons, indices,
 * path and flags to the CurrentBookKe found under Bookcity/课.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Web;

public class CurrentBookCe : MonoBehaviour
{
    /// <summary>
    /// Shared by every volume button, so only the first cover that cannot be obtained shows an
    /// alert; later ones return while it is true.
    /// </summary>
    public static bool isTips;

    public BookCe bce;//接数据

    /// <summary>
    /// Indices into BookShow's bookData (entry, then volume); joined as "tao-ce" they form the key
    /// checked in isPastDue.
    /// </summary>
    public int index_Tao;
    public int index_Ce;
    public bool isbuy;
    public string strs;

    string[] nyr = new string[3];

    void Start()
    {
    }

    void Update()
    {

    }

    /// <summary>
    /// 生成当前层级的Prefab
    /// </summary>
    public void InstantiateObj()
    {
        name = bce.Name;
        strs = strs + bce.Name + "|";
        GetComponent<Button>().onClick.AddListener(() => { Click(); });
        GetRawImage();
    }

    /// <summary>
    /// 点击事件（打开目录）
    /// </summary>
    public void Click()
    {
        if (Config.isConnect)
        {
            // A non-empty isbought means bought, but a bought volume listed in isPastDue is
            // treated as unbought and opens with the re-subscription flag.
            if (bce.isbought != "")
            {
                if (BookShow.Instance.isPastDue.Contains(index_Tao + "-" + index_Ce))
                {
                    /// 需要二次购买的图书，走二次订阅流程
                    isbuy = false;
                    Create(true);
                    return;
                }
                isbuy = true;
                Create(false);
                return;
            }
            isbuy = false;
            Create(false);
            return;
        }
        if (BookShow.Instance.bookData.Content[index_Tao].Content[index_Ce].isbought != "")
            isbuy = true;
        else
            isbuy = false;
        Create(false);
    }

    /// <summary>
    /// 根据当前册 生成当前册下层级
    /// </summary>
    public void Create(bool isErbuy)
    {
        // A volume with no lessons opens nothing and only shows a notice.
        if (bce.Content.Length == 0)
        {
            Alert.instance.ShowAlert2("正在制作中");
            return;
        }
        BookShow.Instance.UI_Ke.SetActive(true);
        // GameObject.Find returns only active objects, which is why activation comes before this
        // lookup.
        GameObject c = GameObject.Find("Bookcity/课");
        c.GetComponent<CurrentBookKe>().Content.GetComponent<RectTransform>().localPosition = Vector3.zero;//位置归零
        // All fields are copied before InstantiateObj, which reads them to build the lesson items.
        c.GetComponent<CurrentBookKe>().bkes = bce.Content;
        c.GetComponent<CurrentBookKe>().index_Tao = index_Tao;
        c.GetComponent<CurrentBookKe>().index_Ce = index_Ce;
        c.GetComponent<CurrentBookKe>().strs = strs;
        c.GetComponent<CurrentBookKe>().isbuy = isbuy;
        c.GetComponent<CurrentBookKe>().isErbuy = isErbuy;
        c.GetComponent<CurrentBookKe>().InstantiateObj();
    }

    public void Yes2()
    {
        BookShow.Instance.CreatBook();
    }

    public long GetSize(string filePath)
    {
        // 获取文件的大小
        return new FileInfo(filePath).Length;
    }

    /// <summary>
    /// 获取封面
    /// </summary>
    void GetRawImage()
    {
        // strs ends with '|', e.g. "A|B|" after InstantiateObj appended B; its first segment "A"
        // is the icon subfolder and the cover file is B.png.
        string[] strs_ = strs.Split('|');
        string path = Path.Combine(Config.GetLocationBookIcon, strs_[0] + "/", bce.Name + ".png");
        // Missing files, and files of length 0 or 46 bytes, are not loaded and fall through to the
        // download branch.
        if (File.Exists(path) && GetSize(path) != 0 && GetSize(path) != 46)
        {

            FileCtrl file = new FileCtrl(Config.GetLocationBookIcon + strs_[0] + "/", bce.Name + ".png");
            byte[] bytes = file.Read();
            file.Close();

            Texture2D t = new Texture2D(0, 0);
            t.LoadImage(bytes);

            GetComponent<RawImage>().texture = t;
            // Only covers under the first top-level entry are counted in IconNum.
            if (index_Tao == 0)
                BookShow.Instance.IconNum += 1;
        }
        else
        {
            if (Config.isConnect)
            {
                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    // The request names the book by strs minus its trailing '|', e.g. "A|B" for
                    // "A|B|".
                    List<IMultipartFormSection> iml = new List<IMultipartFormSection>()
                    {
                        new MultipartFormDataSection("Name",strs.Substring(0,strs.Length-1)),
                    };
                    WebFileManage.Instance.GetTextureFunc(Config.GetServerBookIcon, iml, Config.GetLocationBookIcon + strs.Split('|')[0], bce.Name + ".png", (texture) =>
                    {
                        Debug.Log(GetComponent<RawImage>().texture);
                        Debug.Log(texture);
                        GetComponent<RawImage>().texture = texture;
                        if (index_Tao == 0)
                            BookShow.Instance.IconNum += 1;
                    });
                }
                else
                {
                    if (isTips)
                        return;
                    isTips = true;
                    BookShow.Instance.UI_Loading.SetActive(false);
                    // Listeners are cleared so the alert's Yes button runs only Yes2, which
                    // rebuilds the book view through BookShow.CreatBook.
                    Alert.instance.Yes.onClick.RemoveAllListeners();
                    Alert.instance.ClickYes = Yes2;
                    Alert.instance.Yes.onClick.AddListener(() =>
                    {
                        Alert.instance.ClickYes();
                    });
                    Alert.instance.ShowAlert("获取图片失败，请检查当前网络");
                }
            }
            else
            {
                if (isTips)
                    return;
                isTips = true;
                Alert.instance.ShowAlert2("本地图片丢失，建议重新联网登录");
            }
        }
    }
}
