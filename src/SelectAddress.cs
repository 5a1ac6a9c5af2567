/*
 * Three-level address picker filled from the "ssq" JSON resource. Loading lists the Sheng level;
 * picking a Sheng lists its Shi level, and picking a Shi lists its Qu level. Each pick moves a
 * DuiHao check mark onto the chosen row and updates a header Text, which carries trailing spaces
 * and an underline child. The final pick copies the three header texts, with spaces removed, into
 * register, calls ChangeAddress and closes the picker. A Sheng with a single Shi skips that level
 * and lists its areas directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SelectAddress : MonoBehaviour
{
    public GameObject UI_Sheng;
    public GameObject UI_Shi;
    public GameObject UI_Qu;

    public GameObject UI_Content_Sheng;
    public GameObject UI_Content_Shi;
    public GameObject UI_Content_Qu;

    public GameObject Prefab_Text;
    public GameObject DuiHao;
    /// <summary>
    /// Current check marks on the Sheng and Shi lists; each is destroyed before a new one is
    /// placed, so only one shows per list.
    /// </summary>
    GameObject duiHao_sheng;
    GameObject duiHao_shi;

    /// <summary>
    /// Parsed "ssq" data, set by Loading and indexed by the click handlers.
    /// </summary>
    SSQ ssq;

    public Text Text_sheng;
    public Text Text_shi;
    public Text Text_qu;

    public Register register;

    public Button Button_CloseAddress;

    void Awake()
    {

    }

    void Start()
    {

        // The header tabs reopen earlier levels: the Sheng tab hides both lower panels, while the
        // Shi and Qu tabs act only once their text is non-empty, meaning that level has been
        // reached.
        Text_sheng.GetComponent<Button>().onClick.AddListener(() =>
        {


            UI_Shi.SetActive(false);
            UI_Qu.SetActive(false);

            Text_sheng.transform.GetChild(0).gameObject.SetActive(true);
            Text_shi.transform.GetChild(0).gameObject.SetActive(false);
            Text_qu.transform.GetChild(0).gameObject.SetActive(false);


        });

        Text_shi.GetComponent<Button>().onClick.AddListener(() =>
        {

            if (Text_shi.text != "")
            {
                UI_Shi.SetActive(true);
                UI_Qu.SetActive(false);

                Text_sheng.transform.GetChild(0).gameObject.SetActive(false);
                Text_shi.transform.GetChild(0).gameObject.SetActive(true);
                Text_qu.transform.GetChild(0).gameObject.SetActive(false);
            }




        });

        Text_qu.GetComponent<Button>().onClick.AddListener(() =>
        {
            if (Text_qu.text != "")
            {
                UI_Qu.SetActive(true);

                Text_sheng.transform.GetChild(0).gameObject.SetActive(false);
                Text_shi.transform.GetChild(0).gameObject.SetActive(false);
                Text_qu.transform.GetChild(0).gameObject.SetActive(true);
            }


        });

        Button_CloseAddress.GetComponent<Button>().onClick.AddListener(() =>
        {

            CloseAddress();
        });


    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 关闭地址
    /// </summary>
    public void CloseAddress() //关闭
    {
        // Deactivates the parent object, hiding the whole picker; its lists stay as built.
        transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// 加载
    /// </summary>
    public void Loading()
    {
        // Clears all three lists and resets the headers, so every opening starts at the Sheng
        // level with the default text and a 127-wide underline.
        ClearObjsInCreator(UI_Content_Sheng);
        ClearObjsInCreator(UI_Content_Shi);
        ClearObjsInCreator(UI_Content_Qu);

        UI_Shi.SetActive(false);
        UI_Qu.SetActive(false);

        Text_sheng.text = "北京市      ";
        Text_sheng.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(127, 4);
        Text_sheng.transform.GetChild(0).gameObject.SetActive(true);
        Text_shi.text = "";
        Text_qu.text = "";
        Text_shi.transform.GetChild(0).gameObject.SetActive(false);
        Text_qu.transform.GetChild(0).gameObject.SetActive(false);




        string data = Resources.Load<TextAsset>("ssq").text;

        ssq = JsonUtility.FromJson<SSQ>(data);

        // One row per Sheng; the row's object name and label are both its name.
        for (int i = 0; i < ssq.name.Length; i++)
        {

            GameObject go = Instantiate(Prefab_Text, UI_Content_Sheng.transform);
            go.name = ssq.name[i].name;//名字


            go.transform.GetChild(0).GetComponent<Text>().text = ssq.name[i].name;
            // Copies the index so each handler keeps its own row; the for variable i is shared
            // across iterations and would hold its final value when clicked.
            int num = i;
            go.AddComponent<Button>().onClick.AddListener(() =>
            {

                if (duiHao_sheng != null)
                {
                    DestroyImmediate(duiHao_sheng);
                }

                // The previous Sheng's Shi rows are removed before the new ones are built.
                ClearObjsInCreator(UI_Content_Shi);

                // The mark is parented to the clicked row and placed 30 units to the right of the
                // row's grandchild.
                duiHao_sheng = Instantiate(DuiHao, UI_Content_Sheng.transform.GetChild(num));
                duiHao_sheng.transform.position = UI_Content_Sheng.transform.GetChild(num).GetChild(0).GetChild(0).transform.position + new Vector3(30, 0, 0);//决定对号的位置

                UI_Shi.SetActive(true);

                // The trailing spaces are stripped again when the text is copied into register.
                Text_sheng.text = go.transform.GetChild(0).GetComponent<Text>().text + "      ";
                StartCoroutine(ChangeLineLength(Text_sheng, false));

                Text_shi.text = "请选择      ";
                StartCoroutine(ChangeLineLength(Text_shi, true));

                Text_qu.text = "";

                ShengJi[] shi = ssq.name[num].city;

                // With a single Shi, its Qu names go into the Shi panel and the choice finishes at
                // that level.
                if (shi.Length == 1)//只有一个市
                {
                    AloneShi(shi);
                }
                else //有多个市
                {
                    AllShi(shi);
                }






            });//添加点击事件

        }

    }




    /// <summary>
    /// 只含有一个市
    /// </summary>
    /// <param name="shi"></param>
    private void AloneShi(ShengJi[] shi)
    {
        //只有一个市的时候，就不会生成市的东西，直接生成区的
        for (int a = 0; a < shi[0].area.Length; a++)
        {

            GameObject go = Instantiate(Prefab_Text, UI_Content_Shi.transform);//生成子物体
            go.name = shi[0].area[a];//子物体名字

            go.transform.GetChild(0).GetComponent<Text>().text = shi[0].area[a];

            go.AddComponent<Button>().onClick.AddListener(() =>
            {

                Text_shi.text = go.transform.GetChild(0).GetComponent<Text>().text + "      ";

                register.sheng = Text_sheng.text.Replace(" ", "");
                register.shi = Text_shi.text.Replace(" ", "");
                // No third level is chosen on this path, so qu is set to a single space.
                register.qu = " ";

                register.ChangeAddress();

                CloseAddress();

            });//添加点击事件

        }
    }



    /// <summary>
    /// 有多个市
    /// </summary>
    /// <param name="shi"></param>
    private void AllShi(ShengJi[] shi)
    {
        for (int i = 0; i < shi.Length; i++)
        {

            GameObject go = Instantiate(Prefab_Text, UI_Content_Shi.transform);
            go.name = shi[i].name;//名字


            go.transform.GetChild(0).GetComponent<Text>().text = shi[i].name;
            int num = i;
            go.AddComponent<Button>().onClick.AddListener(() =>
            {

                if (duiHao_shi != null)
                {
                    DestroyImmediate(duiHao_shi);
                }

                duiHao_shi = Instantiate(DuiHao, UI_Content_Shi.transform.GetChild(num));
                duiHao_shi.transform.position = UI_Content_Shi.transform.GetChild(num).GetChild(0).GetChild(0).transform.position + new Vector3(30, 0, 0); //决定对号的位置

                // The Qu list is rebuilt for every Shi that is picked.
                ClearObjsInCreator(UI_Content_Qu);
                UI_Qu.SetActive(true);


                Text_shi.text = go.transform.GetChild(0).GetComponent<Text>().text + "      ";
                StartCoroutine(ChangeLineLength(Text_shi, false));

                Text_qu.text = "请选择      ";
                StartCoroutine(ChangeLineLength(Text_qu, true));


                AllQu(shi[num].area);

            });//添加点击事件

        }
    }




    /// <summary>
    /// 加载这个市 所在的区
    /// </summary>
    /// <param name="qu"></param>
    private void AllQu(string[] qu)
    {
        for (int a = 0; a < qu.Length; a++)
        {

            GameObject go = Instantiate(Prefab_Text, UI_Content_Qu.transform);
            go.name = qu[a];//名字


            go.transform.GetChild(0).GetComponent<Text>().text = qu[a];

            go.AddComponent<Button>().onClick.AddListener(() =>
            {

                // No trailing spaces are added here, because the picker closes straight away.
                Text_qu.text = go.transform.GetChild(0).GetComponent<Text>().text;

                // Replace strips every space, both the padding and any space inside a name.
                register.sheng = Text_sheng.text.Replace(" ", "");
                register.shi = Text_shi.text.Replace(" ", "");
                register.qu = Text_qu.text.Replace(" ", "");

                register.ChangeAddress();

                CloseAddress();
            });//添加点击事件

        }
    }




    /// <summary>
    /// After a 0.1 s wait, reads the Text's width, sets the underline to that width minus 60 and
    /// height 4, then shows or hides it. For example, width 187 gives 127, the size Loading sets
    /// for the default header.
    /// </summary>
    IEnumerator ChangeLineLength(Text t, bool showLine)
    {
        yield return new WaitForSeconds(0.1f);
        t.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(t.GetComponent<RectTransform>().sizeDelta.x - 60, 4);
        t.transform.GetChild(0).gameObject.SetActive(showLine);

    }


    /// <summary>
    /// 删除Transform的儿子
    /// </summary>
    public void ClearObjsInCreator(GameObject obj)
    {

        // Runs backwards because DestroyImmediate removes each child at once and would shift the
        // later indexes.
        for (var i = obj.transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(obj.transform.GetChild(i).gameObject);
        }

    }

}
