/*
 * Builds one horizontally scrollable page for a single BookTao. Start sizes the page, wires the
 * free, left and right buttons and starts CreateCe, which creates one CurrentBookCe item per entry
 * in btao.Content. CreateCe then polls the shared BookShow state and hides the loading overlay
 * once IconNum equals the item count. The items sit under the child path 3/0/0, and the free
 * button and EnterCe reach them through that same path.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CurrentBookTao : MonoBehaviour
{
    public BookTao btao;
    public int index_Tao;
    public GameObject Prefab_bookCe;
    public Button Button_free;
    public Button Left;
    public Button Right;
    public GameObject Content;
    public string strs;
    public GameObject centerNai;

    private void Start()
    {
        // Only the width changes: the page takes its grandparent's rect width and keeps its own
        // height.
        GetComponent<RectTransform>().sizeDelta = new Vector2(transform.parent.parent.GetComponent<RectTransform>().rect.width, GetComponent<RectTransform>().rect.height);
        gameObject.name = btao.Name;
        // The name plus a pipe is passed to every item CreateCe creates.
        strs = btao.Name + "|";
        StartCoroutine(CreateCe());
        Button_free.onClick.AddListener(() =>
        {
            // Clicks the first item CreateCe created.
            transform.GetChild(3).GetChild(0).GetChild(0).GetChild(0).GetComponent<CurrentBookCe>().Click();
        });
        Left.onClick.AddListener(() =>
        {
            Vector3 position = Content.GetComponent<RectTransform>().localPosition;
            // Left moves the item row 405 units right and Right moves it back by the same amount.
            position.x += 405f;
            Content.GetComponent<RectTransform>().localPosition = position;
        });
        Right.onClick.AddListener(() =>
        {
            Vector3 position = Content.GetComponent<RectTransform>().localPosition;
            position.x -= 405f;
            Content.GetComponent<RectTransform>().localPosition = position;
        });
    }

    private IEnumerator CreateCe()
    {
        for (int i = 0; i < btao.Content.Length; i++)
        {
            GameObject ceObj = Instantiate(Prefab_bookCe, transform.GetChild(3).GetChild(0).GetChild(0).transform);
            ceObj.GetComponent<CurrentBookCe>().bce = btao.Content[i];
            ceObj.GetComponent<CurrentBookCe>().index_Tao = index_Tao;
            ceObj.GetComponent<CurrentBookCe>().index_Ce = i;
            ceObj.GetComponent<CurrentBookCe>().strs = strs;
            ceObj.GetComponent<CurrentBookCe>().InstantiateObj();
        }
        // Polls every 0.1 s, first until BookShow reports isPastDueEnd and then until IconNum
        // equals the item count (for example 4 for a BookTao with 4 entries).
        while (!BookShow.Instance.isPastDueEnd)
        {
            yield return new WaitForSeconds(0.1f);
        }
        while (BookShow.Instance.IconNum != btao.Content.Length)
        {
            yield return new WaitForSeconds(0.1f);
        }
        // IconNum is shared, so it is reset to 0 here, and the overlay is hidden one second later.
        BookShow.Instance.IconNum = 0;
        StartCoroutine("Deng");
    }

    private IEnumerator Deng()
    {
        yield return new WaitForSeconds(1f);
        BookShow.Instance.UI_Loading.SetActive(false);
    }

    public void EnterCe(int index)
    {
        // index is the item's position among the children CreateCe placed under this path.
        transform.GetChild(3).GetChild(0).GetChild(0).GetChild(index).GetComponent<CurrentBookCe>().Click();
    }

    private void Update()
    {
    }
}
