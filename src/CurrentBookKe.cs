/*
 * Manages the lesson panel for one volume: InstantiateObj spawns a CurrentBookNei item per BookKe,
 * passing on the indices, purchase flag and name path that CurrentBookCe set beforehand. The buy
 * button, wired once in Start, checks purchase, network and login state, records the order name
 * and volume index, and shows a price dialog; ClickTanChuangYes then offers Alipay and WeChat,
 * whose success callbacks ask BuyThis to verify the purchase. A DOTween fade on fkk_UI runs one at
 * a time and is reset by Back.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 课层级(存放课下的章)
/// </summary>
public class CurrentBookKe : MonoBehaviour
{
    public Button UI_Back;

    public GameObject Prefab_Ke;
    public GameObject Content;//目录的容器

    public BookKe[] bkes;

    public int index_Tao;
    public int index_Ce;
    public bool isbuy;
    public string strs;
    public GameObject TanChuang;
    public GameObject TanChuang2;
    /// <summary>
    /// 是否需要二次订阅
    /// </summary>
    public bool isErbuy;
    public Button Button_Buy;
    public GameObject fkk_UI;
    Tweener fadeTween;
    /// <summary>
    /// Filled by the buy button and read later by the payment callbacks, so ClickTanChuangYes
    /// relies on the buy dialog having been opened first.
    /// </summary>
    string nametao;
    uint nameI;

    void Start()
    {
        GouMaiListener();
    }

    void Update()
    {
    }

    /// <summary>
    /// True while no fade is running; Fkk_function ignores calls until the fade completes or Back
    /// resets it.
    /// </summary>
    bool Dotweenflag = true;

    public void Fkk_function()
    {
        if (Dotweenflag == true)
        {
            Dotweenflag = false;
            fkk_UI.SetActive(true);
            // Fades the image to fully transparent white over 3 seconds, then hides it and
            // restores opaque white so the next run starts visible.
            fadeTween = fkk_UI.GetComponent<Image>().DOColor(new Color32(255, 255, 255, 0), 3)
                        .OnComplete(() =>
                        {
                            fkk_UI.SetActive(false);
                            fkk_UI.GetComponent<Image>().color = new Color32(255, 255, 255, 255);
                            Dotweenflag = true;
                        });
        }
    }


    /// <summary>
    /// Clears the path and spawned items and hides the panel; ResetUI does the same but leaves the
    /// panel visible.
    /// </summary>
    public void InitUI()
    {
        strs = "";
        ClearObjsInCreator(Content);
        gameObject.SetActive(false);
    }

    public void ResetUI()
    {
        strs = "";
        ClearObjsInCreator(Content);
    }

    /// <summary>
    /// 生成当前层级 Prefab
    /// </summary>
    public void InstantiateObj()
    {
        // Listeners are replaced, not added, so repeated opens keep a single back handler, which
        // clears the items the loop below spawns.
        UI_Back.onClick.RemoveAllListeners();
        UI_Back.onClick.AddListener(() =>
        {
            strs = "";
            ClearObjsInCreator(Content);
            gameObject.SetActive(false);
        });

        for (int i = 0; i < bkes.Length; i++)
        {
            GameObject obj = Instantiate(Prefab_Ke, Content.transform);

            obj.GetComponent<CurrentBookNei>().bke = bkes[i];
            obj.GetComponent<CurrentBookNei>().index_Tao = index_Tao;
            obj.GetComponent<CurrentBookNei>().index_Ce = index_Ce;
            obj.GetComponent<CurrentBookNei>().index_Ke = i;
            obj.GetComponent<CurrentBookNei>().isbuy = isbuy;
            obj.GetComponent<CurrentBookNei>().strs = strs;
            obj.GetComponent<CurrentBookNei>().ke_Num = bkes.Length;
        }
    }


    public void GouMaiListener()
    { // 添加点击事件
        Button_Buy.onClick.AddListener(() =>
        {
            // 点击购买，如果已经订阅提示已经订阅，否则执行订阅流程
            if (isbuy)
            {
                Alert.instance.ShowAlert2("已经购买过了");
                return;
            }
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                if (!Config.isConnect)//如果处于未登录状态
                {
                    Alert.instance.ShowAlert2("为确保账户安全,请重新登录后进行购买!");
                    return;
                }
                // Re-subscriptions append "2" to the top-level name, so payment and verification
                // use a different product name than the first purchase.
                nametao = BookShow.Instance.bookData.Content[index_Tao].Name;
                nameI = (uint)index_Ce;
                // 如果是二次订阅，图书名称添加2
                if (isErbuy)
                    nametao += "2";
                // 获取当前图书名称
                string name = BookShow.Instance.bookData.Content[index_Tao].Name;
                // 获取当前图书价格
                string price = BookShow.Instance.BookPrice[strs.Substring(0, strs.Length - 1)];
                // The price is looked up by strs without its trailing '|', e.g. "A|B" for "A|B|",
                // and the dialog shows the second path segment, "B"; an empty strs would make
                // Substring throw.
                if (nametao.Contains("2"))
                {
                    TanChuang.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "支付" + price + "元订阅" + name + "\n" + strs.Split('|')[1] + "？";
                }
                else
                {
                    TanChuang.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "支付" + price + "元订阅" + name + "\n" + strs.Split('|')[1] + "？";
                }
                TanChuang.SetActive(true);
            }
            else
            {
                Alert.instance.ShowAlert2("请检查当前网络");
            }
        });
    }
    public void ClickTanChuangYes()
    {
        string price = BookShow.Instance.BookPrice[strs.Substring(0, strs.Length - 1)];
        // Button listeners are cleared before each wiring so reopening the dialog does not start
        // several payments per tap.
        TanChuang2.SetActive(true);
        //支付宝
        TanChuang2.transform.GetChild(0).GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
        TanChuang2.transform.GetChild(0).GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
        {
            print("支付宝");

            TanChuang2.SetActive(false);
            // The order id is the sum of the two indices as text, e.g. entry 1 and volume 2 give
            // "3"; on success BuyFunc gets GetFirst of nametao lowercased, a dash and the volume
            // index.
            AndroidBuy.func_Buy(PayType.ali, (index_Tao + index_Ce).ToString(), nametao, price, () =>
            {//收到成功信号，去云平台验证
                BuyThis.Instance.BuyFunc(ChineseAndPinyin.GetFirst(nametao).ToLower() + "-" + nameI);
                Debug.Log("succeed");
            }, () =>
            {//收到失败信号，显示信息
                Alert.instance.ShowAlert2("支付失败");
                Debug.Log("loser");
            });
        });
        //微信
        TanChuang2.transform.GetChild(0).GetChild(2).GetComponent<Button>().onClick.RemoveAllListeners();
        TanChuang2.transform.GetChild(0).GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
        {
            print("微信");
            TanChuang2.SetActive(false);
            AndroidBuy.func_Buy(PayType.wx, (index_Tao + index_Ce).ToString(), nametao, price, () =>
            {//收到成功信号，去云平台验证
                BuyThis.Instance.BuyFunc(ChineseAndPinyin.GetFirst(nametao).ToLower() + "-" + nameI);
                Debug.Log("succeed");
            }, () =>
            {//收到失败信号，显示信息
                Alert.instance.ShowAlert2("支付失败");
                Debug.Log("loser");
            });
        });
    }
    public void Yes()
    {
        SceneManager.LoadScene("SampleScene");
    }

    public void Back()
    {
        // Stops the fade midway and restores the state its completion would set, so Fkk_function
        // can fire again; unused assets are then unloaded.
        fadeTween.Pause();
        fkk_UI.SetActive(false);
        fkk_UI.GetComponent<Image>().color = new Color32(255, 255, 255, 255);
        Dotweenflag = true;
        Resources.UnloadUnusedAssets();

    }
    /// <summary>
    /// 删除指定节点下的子物体
    /// </summary>
    /// <param name="obj"></param>
    public void ClearObjsInCreator(GameObject obj)
    {
        // Iterates from the last child because DestroyImmediate removes each child at once, which
        // would shift the indices of a forward loop.
        for (int i = obj.transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(obj.transform.GetChild(i).gameObject);
        }
    }
}
