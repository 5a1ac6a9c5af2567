/*
 * Represents one downloaded lesson archive in a list, with a play button that extracts and opens
 * it and a delete button that removes it. path is the archive's relative path, and index holds
 * four bar-separated numbers. The first three numbers locate the lesson in the book view, and the
 * fourth selects the content type. Yes does the shared cleanup: it deletes the zip, the extracted
 * folder and the saved download record, refreshes the open book view and destroys this row.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

//单个数据下载相关信息
public class ResourceMessage : MonoBehaviour
{
    //path，数据压缩包路径，例如“数学/数学一年级/数学一上/十以内的数/认字.zip”；index，数据索引，例如“0|0|0”（0代表等级）
    public string path, index;
    public Button play, delete;//播放，删除按钮
    public string str;//用于拼接路径
    public BookKe bke;
    public GameObject wait, studyContent;

    private void Start()
    {
        // Stretches the row to its grandparent's width while keeping its own height.
        GetComponent<RectTransform>().sizeDelta = new Vector2(transform.parent.parent.GetComponent<RectTransform>().rect.width, GetComponent<RectTransform>().rect.height);
        wait = GameObject.Find("Wait");
        studyContent = GameObject.Find("StudyContent");

        play.onClick.AddListener(() =>
        {  
            // For path a/b/c/d.zip and index 0|0|0|1, str becomes a|b|c. The checked file is then
            // GetLocationResource + a/b/c/ + the label for 1 + .zip. A fourth index value outside
            // 0-2 leaves the label empty.
            string[] strs = path.Split('/');
            str = strs[0] + "|" + strs[1] + "|" + strs[2];

            string type = "";
            switch (index.Split('|')[3])
            {
                case "0":
                    type = "认字";
                    break;
                case "1":
                    type = "游戏";
                    break;
                case "2":
                    type = "阅读";
                    break;
            }

            string s = Config.GetLocationResource + (str + "|").Replace("|", "/") + type + ".zip";
            if (File.Exists(s))
            {
                wait.transform.GetChild(0).gameObject.SetActive(true);
                string spath = path.Replace("/", "|");
                wait.transform.GetChild(0).gameObject.SetActive(true);
                var list = new System.Collections.ArrayList();
                list.Add(spath.Split('|')[0] + "|" + spath.Split('|')[1] + "|" + spath.Split('|')[2]);
                // The list carries the folder key, the content type and the BookKe, in that order.
                list.Add(int.Parse(index.Split('|')[3]));
                list.Add(bke);

                ThreadManager.tm.JieYa(list, int.Parse(index.Split('|')[3]));
            }
            else
            {
                // A missing archive is handled like a delete, so its record and row are removed
                // before the alert shows.
                Yes();
                Alert.instance.ShowAlert2("文件丢失，请重新下载");
            }
        });

        delete.onClick.AddListener(() =>
        {
            // Old listeners are cleared first, so handlers added by earlier rows do not also run
            // on confirmation.
            Alert.instance.Yes_No.onClick.RemoveAllListeners();
            Alert.instance.ClickYes = Yes;
            Alert.instance.ShowAlert("确定要删除本课程的资源吗？", "two");
            Alert.instance.Yes_No.onClick.AddListener(() =>
            {
                Yes();
            });
        });
    }

    //除去本地下载信息
    public void DeleteDownInfo(string s)
    {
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

        BookShow.Instance.SaveLocationDownloadMessage(BookShow.Instance.EncryptWithMD5("public"));
    }

    public void Yes()
    {
        if (File.Exists(Config.GetLocationResource + path))
        {
            File.Delete(Config.GetLocationResource + path);
        }

        int slashIndex = path.LastIndexOf('/');//截取路径
        string archiveFolder = path.Substring(0, slashIndex);
        // Substring keeps the leading slash. For a/b/c/d.zip, the folder part is a/b/c and
        // ChineseAndPinyin.Get receives /d.
        string pinyinFolder = ChineseAndPinyin.Get(path.Substring(slashIndex).Replace(".zip", ""));
        if (Directory.Exists(Config.GetLocationResourceJie + archiveFolder + pinyinFolder))
        {
            // CreateDirectory returns the existing folder, and Delete(true) then removes it with
            // all its contents.
            Directory.CreateDirectory(Config.GetLocationResourceJie + archiveFolder + pinyinFolder).Delete(true);
        }

        DeleteDownInfo(path);

        GameObject curbke = GameObject.Find("课");
        if (curbke != null && curbke.activeSelf)
        {
            // Refreshes only when the visible book matches index parts 0 and 1. The child at part
            // 2 then gets SingleJie with part 3.
            if (curbke.GetComponent<CurrentBookKe>().index_Tao == int.Parse(index.Split('|')[0]) && curbke.GetComponent<CurrentBookKe>().index_Ce == int.Parse(index.Split('|')[1]))
            {
                curbke.GetComponent<CurrentBookKe>().Content.transform.GetChild(int.Parse(index.Split('|')[2])).GetComponent<CurrentBookNei>().SingleJie(int.Parse(index.Split('|')[3]));
            }
        }

        DestroyImmediate(gameObject);
    }

    private void Update()
    {

    }
}
