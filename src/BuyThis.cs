/*
 * Records a purchase of a book unit or of a single lesson, then unlocks it in the bookshelf UI.
 * BuyFunc turns an id such as "name-1" or "name-1-3" into indexes into BookShow's book data, picks
 * a price and a readable purchase name, and passes them to UpLoading. UpLoading posts the purchase
 * and runs its action only when the server answers with state "Gen". That action fetches the
 * current time, stores it as the purchase mark, clears the past-due entry and refreshes the UI.
 * Tao, Ce and Ke are shared fields used across both steps.
 */
using IAP;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using Web;

public class BuyThis : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last BuyThis to wake is the one other code reaches.
    /// </summary>
    public static BuyThis Instance;
    /// <summary>
    /// Tao indexes bookData.Content, Ce indexes Content[Tao].Content, and Ke indexes
    /// Content[Tao].Content[Ce].Content.
    /// </summary>
    public int Tao;//书
    public int Ce;//课
    public int Ke;//单元
    //书架内容的布局
    public Transform content_UI;
    //价格：书籍
    public string price;
    private void Awake()
    {
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    /// <summary>
    /// 点击购买后调用的方法
    /// </summary>
    /// <param name="bookid">购买书籍的ID</param>
    public void BuyFunc(string bookid)
    {
        // The first part names the book and the later parts are numeric indexes. Two parts buy a
        // unit; more parts buy one lesson. int.Parse throws on a non-numeric part.
        string[] bookID = bookid.Split('-');//将书籍的ID拆分 因为传过来的是部分和单元

        List<IAP.BookData> books = Resources.Load<IAP.BookDataList>("BookDataList").bookDatas;

        // Matches the name with or without a trailing "2", and the last match wins. If nothing
        // matches, Tao keeps its earlier value. With eName "abc", both "abc-1" and "abc2-1" set
        // Tao to that book's index.
        for (int i = 0; i < books.Count; i++)
        {
            if (books[i].eName == bookID[0] || books[i].eName + "2" == bookID[0])
            {
                Tao = i;
            }
        }

        if (bookID.Length == 2)
        {
            print(bookID[0]);
            Ce = int.Parse(bookID[1]);
            // Both branches look up the same "BookName|UnitName" key in BookShow.BookPrice, so a
            // key missing from that dictionary throws here.
            if (bookID[0].Contains("2"))
            {
                //切割那个字符 获取其他子书籍价格
                //不是传过来的ID而是 部分  单元
                price = BookShow.Instance.BookPrice[BookShow.Instance.bookData.Content[Tao].Name + "|" + BookShow.Instance.bookData.Content[Tao].Content[Ce].Name];
            }
            else
            {
                price = BookShow.Instance.BookPrice[BookShow.Instance.bookData.Content[Tao].Name + "|" + BookShow.Instance.bookData.Content[Tao].Content[Ce].Name];
            }
            string content = BookShow.Instance.bookData.Content[Tao].Name + "|" + BookShow.Instance.bookData.Content[Tao].Content[int.Parse(bookID[1])].Name;
            print("购买书籍为" + content);//内容

            //上传信息和是否购买成功
            UpLoading(PlayerPrefs.GetString("UserName"), SystemInfo.deviceUniqueIdentifier, content, price, () =>
            {
                // Runs only after the server accepted the purchase. Every '|' in the time string
                // becomes '-' before it is stored as isbought.
                GetCurrentTime.Instance.Get((str) =>
                {
                    //买完后当前时间会加上购买的时间
                    BookShow.Instance.bookData.Content[Tao].Content[int.Parse(bookID[1])].isbought =
                                str.Replace("|", "-");
                    // Unit past-due keys are "book-unit" indexes, e.g. "2-1" for Tao 2 and unit 1.
                    if (BookShow.Instance.isPastDue.Contains(Tao + "-" + int.Parse(bookID[1])))
                    {
                        BookShow.Instance.isPastDue.Remove(Tao + "-" + int.Parse(bookID[1]));
                    }
                    GameObject.Find("课").GetComponent<CurrentBookKe>().isbuy = true;
                    // A unit purchase can unlock every lesson shown, so each child of content_UI
                    // is refreshed.
                    for (int i = 0; i < content_UI.childCount; i++)
                    {
                        content_UI.GetChild(i).GetComponent<CurrentBookNei>().AllJie();
                        content_UI.GetChild(i).GetComponent<CurrentBookNei>().IsFullFunction();
                    }
                    Alert.instance.ShowAlert2("购买完成");
                });
            });
        }
        else
        {
            // This branch needs at least three parts; fewer parts make bookID[2] throw. Ce and Ke
            // are fields, and the callbacks below read them when they run, not when BuyFunc
            // started.
            Ce = int.Parse(bookID[1]);
            Ke = int.Parse(bookID[2]);
            print(bookID[0]);
            // Both branches set the same fixed lesson price of "6".
            if (bookID[0].Contains("2"))
            {
                //切割那个字符 获取其他子书籍价格
                price = "6";
            }
            else
            {
                price = "6";
            }
            string content =
                    BookShow.Instance.bookData.Content[Tao].Name + "|" +
                    BookShow.Instance.bookData.Content[Tao].Content[Ce].Name + "|" +
                    BookShow.Instance.bookData.Content[Tao].Content[Ce].Content[Ke].Name;
            print(content);



            UpLoading(PlayerPrefs.GetString("UserName"), SystemInfo.deviceUniqueIdentifier, content, price, () =>
            {
                //买完后当前时间会加上购买的时间
                GetCurrentTime.Instance.Get((str) =>
                {
                    BookShow.Instance.bookData.Content[Tao].Content[Ce].Content[Ke].isbought =
                                str.Replace("|", "-");
                    // Lesson keys add the lesson index, e.g. "2-1-3".
                    if (BookShow.Instance.isPastDue.Contains(Tao + "-" + Ce + "-" + Ke))
                    {
                        BookShow.Instance.isPastDue.Remove(Tao + "-" + Ce + "-" + Ke);
                    }
                    print(Tao + "-" + Ce + "-" + Ke);
                    // Only the child at index Ke is refreshed, so the children of content_UI are
                    // expected to line up with the lessons of unit Ce.
                    content_UI.GetChild(Ke).GetComponent<CurrentBookNei>().AllJie();
                    content_UI.GetChild(Ke).GetComponent<CurrentBookNei>().IsFullFunction();
                    Alert.instance.ShowAlert2("购买完成");
                });
            });
        }
    }

    public void UpLoading(string name,string id,string buyName,string price,Action action)
    {
        List<IMultipartFormSection> formData = new List<IMultipartFormSection>()
        {
            new MultipartFormDataSection("PhoneNumber",name),
            new MultipartFormDataSection("DeviceID",id),
            new MultipartFormDataSection("Name",buyName),
            new MultipartFormDataSection("Price",price),
        };
        // The form sends the stored user name under PhoneNumber, along with device id, purchase
        // name and price. The reply is parsed as ReturnState. Only "Gen" runs action; "Err" and
        // any other state just log or stop.
        WebFileManage.Instance.GetStringFunc(Config.GetServerBookBuy, formData, (s) =>
        {
            print("购买结果" + s);
            string state = JsonUtility.FromJson<ReturnState>(s).State;
            switch (state)
            {
                case "Gen":
                    print("购买信息上传完成");
                    action();
                    break;
                case "Err":
                    print("购买信息上传失败");
                    break;
                default:
                    break;
            }
        });

    }
}
