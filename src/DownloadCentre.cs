/*
 * Lists the downloaded resources for one tao and one of its ce tabs. OnEnable picks the tab, and
 * Init rewires the tab buttons, sorts the shared BookShow.Instance.ldm records and calls
 * FiltrateCreatePrefab. That method keeps records of the current tao and tab that are bought and
 * not past due, or that are the free first lesson. CreatePrefab then adds a row only when the file
 * on disk has the recorded size.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class DownloadCentre : MonoBehaviour
{
    public GameObject Button_Ce;
    public GameObject[] Line;
    public int tao_index;
    public int ce_index;
    public GameObject prefabs;
    public GameObject bemaking;
    public LocationDownloadMessage location2;
    public GameObject Content;
    public GameObject goKe;

    private void Awake()
    {
    }

    private void OnEnable()
    {
        // When YouXi.isYouxi is set, the flag is cleared and the earlier ce_index is reused
        // without resetting the scroll. Otherwise the open ke's ce is shown, or tab 0.
        if (YouXi.isYouxi)
        {
            YouXi.isYouxi = false;
            Init(ce_index);
            return;
        }
        Content.GetComponent<RectTransform>().localPosition = Vector3.zero;
        if (goKe.activeSelf)
        {
            Init(goKe.GetComponent<CurrentBookKe>().index_Ce);
            return;
        }
        Init(0);
    }

    private void Start()
    {
    }

    public void Init(int num = 0)
    {
        ClearObjsInCreator(Content);
        // Config.index is the tao that ScrollViewdData selected.
        tao_index = Config.index;
        ce_index = num;
        for (int i = 0; i < Button_Ce.transform.childCount; i++)
        {
            // j is copied so that each listener keeps its own tab number.
            int j = i;
            Button_Ce.transform.GetChild(j).GetComponent<Button>().onClick.RemoveAllListeners();
            Button_Ce.transform.GetChild(j).GetComponent<Button>().onClick.AddListener(() =>
            {
                Content.GetComponent<RectTransform>().localPosition = Vector3.zero;
                IsLine(j);
                bemaking.SetActive(false);
                ClearObjsInCreator(Content);
                // A tab beyond the number of ce in this tao shows bemaking instead of a list.
                if (j < BookShow.Instance.bookData.Content[tao_index].Content.Length)
                {
                    ce_index = j;
                    int[] indexs = new int[] { tao_index, ce_index };
                    FiltrateCreatePrefab(indexs);
                    return;
                }
                bemaking.SetActive(true);
            });
        }
        // Sorts the shared list in place, and location2 then refers to that same object.
        BookShow.Instance.ldm.ldm.Sort(SortList);
        location2 = BookShow.Instance.ldm;
        IsLine(num);
        int[] startIndexs = new int[] { tao_index, num };
        FiltrateCreatePrefab(startIndexs);
    }

    public void FiltrateCreatePrefab(int[] indexs)
    {
        for (int i = 0; i < location2.ldm.Count; i++)
        {
            string[] parts = location2.ldm[i].index.Split('|');
            // The index parts are read as ce, ke and type after the tao: "0|2|5|1" matches ce 2
            // and yields ke 5 and type 1.
            if (location2.ldm[i].taoName == BookShow.Instance.bookData.Content[indexs[0]].Name && int.Parse(parts[1]) == indexs[1])
            {
                int[] keIndexs = new int[] { int.Parse(parts[2]), int.Parse(parts[3]) };
                // && binds tighter than ||, so a row is shown in three cases: the ce's isbought is
                // not empty and "tao-ce" is not in isPastDue; the ke's isbought is not empty and
                // "tao-ce-ke" is not in isPastDue; or it is ke 0 of ce 0. These checks read the
                // tao_index and ce_index fields, which callers set to the values in indexs.
                if (BookShow.Instance.bookData.Content[tao_index].Content[ce_index].isbought != "" && !BookShow.Instance.isPastDue.Contains(tao_index + "-" + ce_index)
                    || (!BookShow.Instance.isPastDue.Contains(tao_index + "-" + ce_index + "-" + keIndexs[0]) && BookShow.Instance.bookData.Content[tao_index].Content[ce_index].Content[keIndexs[0]].isbought != ""
                        || ce_index == 0 && keIndexs[0] == 0))
                {
                    CreatePrefab(keIndexs, i);
                }
            }
        }
    }

    public void CreatePrefab(int[] indexs, int index)
    {
        // The title is the third '/'-separated segment of the record name.
        string title = location2.ldm[index].name.Split('/')[2];
        // indexs[1] is the type part of the index, and any value other than 0, 1 or 2 gets no
        // suffix.
        switch (indexs[1])
        {
            case 0:
                title += "(认字)";
                break;
            case 1:
                title += "(游戏)";
                break;
            case 2:
                title += "(阅读)";
                break;
        }
        FileInfo file = new FileInfo(Config.GetLocationResource + location2.ldm[index].name);
        // Files that are missing, or whose length differs from the recorded size (such as a
        // partial download), get no row.
        if (file.Exists && location2.ldm[index].size == file.Length)
        {
            GameObject item = Instantiate(prefabs, Content.transform);
            item.transform.GetChild(0).GetComponent<Text>().text = title;
            item.GetComponent<ResourceMessage>().path = location2.ldm[index].name;
            item.GetComponent<ResourceMessage>().index = location2.ldm[index].index;
            item.GetComponent<ResourceMessage>().bke = BookShow.Instance.bookData.Content[tao_index].Content[ce_index].Content[indexs[0]];
        }
    }

    /// <summary>
    /// Compares index strings so that digit runs count as numbers: "1|10" against "1|9" compares 10
    /// with 9 and returns 1, so "1|9" sorts first. Other characters compare by code. If no
    /// difference is found, equal lengths return 0 and the shorter string sorts first.
    /// </summary>
    private int SortList(LDM x, LDM y)
    {
        if (x.index == null || y.index == null)
        {
            Debug.Log("null");
        }
        string xIndex = x.index;
        string yIndex = y.index;
        char[] xChars = xIndex.ToCharArray();
        char[] yChars = yIndex.ToCharArray();
        int xPos = 0;
        int yPos = 0;
        while (xPos < xChars.Length && yPos < yChars.Length)
        {
            // Each side consumes its whole digit run, so the two positions can move apart; "01"
            // and "1" compare as equal here.
            if (char.IsDigit(xChars[xPos]) && char.IsDigit(yChars[yPos]))
            {
                string xNumber = "";
                string yNumber = "";
                while (xPos < xChars.Length && char.IsDigit(xChars[xPos]))
                {
                    xNumber += xChars[xPos].ToString();
                    xPos++;
                }
                while (yPos < yChars.Length && char.IsDigit(yChars[yPos]))
                {
                    yNumber += yChars[yPos].ToString();
                    yPos++;
                }
                if (int.Parse(xNumber) > int.Parse(yNumber))
                {
                    return 1;
                }
                if (int.Parse(xNumber) < int.Parse(yNumber))
                {
                    return -1;
                }
            }
            else
            {
                if (xChars[xPos] > yChars[yPos])
                {
                    return 1;
                }
                if (xChars[xPos] < yChars[yPos])
                {
                    return -1;
                }
                xPos++;
                yPos++;
            }
        }
        if (xChars.Length == yChars.Length)
        {
            return 0;
        }
        if (xChars.Length <= yChars.Length)
        {
            return -1;
        }
        return 1;
    }

    private void Update()
    {
    }

    private void IsLine(int j)
    {
        // Only Line[j] is shown, and a j outside the array hides them all.
        for (int i = 0; i < Line.Length; i++)
        {
            if (j == i)
            {
                Line[i].SetActive(true);
            }
            else
            {
                Line[i].SetActive(false);
            }
        }
    }

    public void ClearObjsInCreator(GameObject obj)
    {
        // The loop walks backwards because DestroyImmediate removes each child at once, which
        // shifts the indices of later children.
        for (int i = obj.transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(obj.transform.GetChild(i).gameObject);
        }
    }
}
