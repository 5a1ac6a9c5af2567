/*
 * Downloads one resource file, with at most three downloads running at once through the static
 * queues in Download. StartDownload either moves into DownloadNow or waits in DownloadWait, then
 * fetches the file's size and MD5 and saves the matching record. It then streams the file from a
 * resume offset. The completion callback retries until the file exists, is full size and matches
 * the MD5, then updates any visible UI, starts one waiting download and destroys this object.
 * StopDownload ends an active or waiting download the same way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public class DownloadOne : MonoBehaviour
{
    /// <summary>
    /// This flag is static so the no-network alert appears once across all downloads until the next
    /// StartDownload resets it.
    /// </summary>
    public static bool isTips;
    public int index_Tao;
    public int index_Ce;
    public string path;
    public string ResourceName;
    private long bundleSize;
    public string index;
    public GameObject go;
    public string old_MD5;
    private FileStream fs;
    private LDM record = new LDM();

    private void Start()
    {
        // The UI updates below read CurrentBookKe from the object named 课.
        go = GameObject.Find("课");
    }

    private void Update()
    {
    }

    /// <summary>
    /// Returns the file's MD5 as 32 lowercase hex characters, and rethrows any failure as an
    /// Exception that carries the original message.
    /// </summary>
    public string Get_MD5(string path)
    {
        print(path);
        try
        {
            FileStream file = new FileStream(path, FileMode.Open);
            print("1");
            byte[] hash = new MD5CryptoServiceProvider().ComputeHash(file);
            file.Close();
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                builder.Append(hash[i].ToString("x2"));
            }
            return builder.ToString();
        }
        catch (Exception ex)
        {
            throw new Exception("md5file() fail, error:" + ex.Message);
        }
    }

    public void StartDownload()
    {
        // With three entries already in DownloadNow, a fourth call goes into DownloadWait and
        // returns. A call for an index already in DownloadNow logs and requests again, which is
        // how the completion callback retries.
        if (!Download.DownloadNow.ContainsKey(index) && Download.DownloadNow.Count < 3)
        {
            Download.DownloadNow.Add(index, this);
            Download.DownloadWait.Remove(index);
        }
        else if (Download.DownloadNow.ContainsKey(index))
        {
            Debug.Log("重新下载");
        }
        else
        {
            if (!Download.DownloadWait.ContainsKey(index))
            {
                Download.DownloadWait.Add(index, this);
                return;
            }
            Debug.Log("已存在等待队列");
            return;
        }
        isTips = false;
        List<IMultipartFormSection> infoForm;
        if (int.Parse(index.Split('|')[3]) == 1)
        {
            print(path + ResourceName.Replace(".zip", ""));
            infoForm = new List<IMultipartFormSection>
            {
                new MultipartFormDataSection("Name", path + ResourceName.Replace(".zip", "")),
                new MultipartFormDataSection("Platform", "Android")
            };
        }
        else
        {
            infoForm = new List<IMultipartFormSection>
            {
                new MultipartFormDataSection("Name", path + ResourceName.Replace(".zip", "")),
                new MultipartFormDataSection("Platform", "Android")
            };
        }
        Web.WebFileManage.Instance.GetStringFunc(Config.GetServerFileInfo, infoForm, (string s) =>
        {
            // Unity's == treats a destroyed component as null, so a reply that arrives after
            // StopDownload destroyed this object is ignored.
            if (this == null)
            {
                return; //文件信息返回前已暂停
            }
            print("长度:" + s);
            DownloadMessage message = JsonUtility.FromJson<DownloadMessage>(s);
            bundleSize = long.Parse(message.Size);
            Download.DownloadSize[path + ResourceName] = bundleSize;
            // The record name is the path with pipes turned into slashes, followed by
            // ResourceName, and the first pipe segment is the tao name.
            record.name = path.Replace("|", "/") + ResourceName;
            record.size = bundleSize;
            record.index = index;
            record.taoName = path.Split('|')[0];
            record.MD5_ = message.Verify;
            long startPos;
            List<IMultipartFormSection> fileForm;
            // An existing record with the same name is updated in place, and its previous MD5 is
            // kept in old_MD5. In both cases the list is saved at once.
            if (BookShow.Instance.ldm.ldm.Find(e => e.name == record.name) == null)
            {
                print("不存在添加");
                BookShow.Instance.ldm.ldm.Add(record);
                BookShow.Instance.SaveLocationDownloadMessage(BookShow.Instance.EncryptWithMD5("public"));
            }
            else
            {
                print("已存在");
                LDM existing = BookShow.Instance.ldm.ldm.Find(e => e.name == record.name);
                existing.name = record.name;
                existing.size = record.size;
                existing.index = record.index;
                existing.taoName = record.taoName;
                old_MD5 = existing.MD5_;
                existing.MD5_ = record.MD5_;
                BookShow.Instance.SaveLocationDownloadMessage(BookShow.Instance.EncryptWithMD5("public"));
            }
            if (File.Exists(Path.Combine(Config.GetLocationResource, path.Replace("|", "/"), ResourceName)))
            {
                print("本地有");
                FileInfo localFile = new FileInfo(Path.Combine(Config.GetLocationResource, path.Replace("|", "/"), ResourceName));
                // Resumes from the local length, but if that length already equals the server
                // size, or the previous MD5 differs from the new one, the file is deleted and
                // fetched from 0.
                startPos = localFile.Length;
                if (localFile.Length == bundleSize || old_MD5 != record.MD5_)
                {
                    print("不正常存在");
                    localFile.Delete();
                    startPos = 0L;
                }
            }
            else
            {
                startPos = 0L;
                print("本地没有");
            }
            // fs is only opened here, which is why StopDownload checks it for null.
            fs = FileCtrl.createFilestream(Config.GetLocationResource + path.Replace("|", "/"), ResourceName);
            fs.Seek(startPos, SeekOrigin.Begin);
            if (int.Parse(index.Split('|')[3]) == 1)
            {
                fileForm = new List<IMultipartFormSection>
                {
                    new MultipartFormDataSection("Name", path + ResourceName.Replace(".zip", "")),
                    new MultipartFormDataSection("StartPos", startPos.ToString()),
                    new MultipartFormDataSection("Platform", "Android")
                };
            }
            else
            {
                fileForm = new List<IMultipartFormSection>
                {
                    new MultipartFormDataSection("Name", path + ResourceName.Replace(".zip", "")),
                    new MultipartFormDataSection("StartPos", startPos.ToString()),
                    new MultipartFormDataSection("Platform", "Android")
                };
            }
            // While this flag stays false, the progress callback returns early until p reaches
            // bundleSize.
            Download.DownloadProcesPauseFlag[path + ResourceName] = false;
            Web.WebFileManage.Instance.GetFileFunc(Config.GetServerFile + path.Replace("|", "/"), fs, fileForm, (long p) =>
            {
                // p is the byte count so far, and the completion callback compares it with
                // bundleSize.
                Download.DownloadProcess[path + ResourceName] = p;
                Download.DownloadProcessFlag[path + ResourceName] = true;
                if (p != bundleSize && Download.DownloadProcesPauseFlag.ContainsKey(path + ResourceName) && !Download.DownloadProcesPauseFlag[path + ResourceName])
                {
                    return;
                }
                Debug.Log("下载进度完成" + p + "--" + bundleSize + "--" + path + ResourceName);
            }, () =>
            {
                Download.DownloadProcessFlag[path + ResourceName] = false;
                // When offline, both queues are emptied, the size is stored in ldm_dic and the
                // matching CurrentBookNei gets ChangeState(true, type). The alert is shown only
                // once.
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    Download.DownloadNow.Clear();
                    Download.DownloadWait.Clear();
                    BookShow.Instance.ldm_dic[record.name] = record.size;
                    go.GetComponent<CurrentBookKe>().Content.transform.GetChild(int.Parse(index.Split('|')[2])).GetComponent<CurrentBookNei>().ChangeState(true, int.Parse(index.Split('|')[3]));
                    if (!isTips)
                    {
                        Alert.instance.ShowAlert2("请检查当前网络");
                    }
                    isTips = true;
                    DestroyImmediate(gameObject);
                    return;
                }
                // A failed check restarts the request, and because the index is still in
                // DownloadNow, StartDownload takes its retry path. It resumes from the local
                // length unless the file was deleted.
                if (!File.Exists(Path.Combine(Config.GetLocationResource, path.Replace("|", "/"), ResourceName)))
                {
                    print("文件丢失");
                    StartDownload();
                    return;
                }
                if (Download.DownloadProcess[path + ResourceName] != bundleSize)
                {
                    print("切换网络状态,继续下载");
                    StartDownload();
                    return;
                }
                if (CurrentBookNei.Get_MD5(Path.Combine(Config.GetLocationResource, path.Replace("|", "/"), ResourceName)) != record.MD5_)
                {
                    print("000-" + Path.Combine(Config.GetLocationResource, path.Replace("|", "/"), ResourceName));
                    print("111-" + CurrentBookNei.Get_MD5(Path.Combine(Config.GetLocationResource, path.Replace("|", "/"), ResourceName)));
                    print("222-" + record.MD5_);
                    print("文件异常");
                    File.Delete(Path.Combine(Config.GetLocationResource, path.Replace("|", "/"), ResourceName));
                    StartDownload();
                    return;
                }
                Debug.Log("下载完成" + path.Replace("|", "/") + ResourceName);
                // The ke row is updated only when the 课 object is active and shows this download's
                // tao and ce, and part 2 of index picks the row.
                if (go != null && go.activeSelf && go.GetComponent<CurrentBookKe>().index_Tao == index_Tao && go.GetComponent<CurrentBookKe>().index_Ce == index_Ce)
                {
                    go.GetComponent<CurrentBookKe>().Content.transform.GetChild(int.Parse(index.Split('|')[2])).GetComponent<CurrentBookNei>().SingleXia(int.Parse(index.Split('|')[3]));
                }
                BookShow.Instance.ldm_dic[record.name] = record.size;
                GameObject centre = GameObject.Find("下载中心UI");
                // The download centre is rebuilt only when it is open on the same tao and ce, so
                // the new file shows up in its list.
                if (centre != null && centre.activeSelf && centre.GetComponent<DownloadCentre>().tao_index == index_Tao && centre.GetComponent<DownloadCentre>().ce_index == index_Ce)
                {
                    centre.GetComponent<DownloadCentre>().Init(index_Ce);
                }
                Download.DownloadNow.Remove(index);
                // Only one waiting download starts: the first one the dictionary yields. Its
                // StartDownload removes it from DownloadWait, so the loop breaks instead of
                // enumerating further.
                if (Download.DownloadWait.Count != 0)
                {
                    foreach (string key in Download.DownloadWait.Keys)
                    {
                        Download.DownloadWait[key].StartDownload();
                        break;
                    }
                }
                DestroyImmediate(gameObject);
            });
        });
    }

    public void StopDownload()
    {
        if (Download.DownloadNow.ContainsKey(index))
        {
            Debug.Log("下载中暂停");
            if (fs != null) //文件信息返回后才开始写入
            {
                // For a download stopped after the stream opened, the record's size is stored in
                // ldm_dic.
                fs.Close();
                BookShow.Instance.ldm_dic[record.name] = record.size;
            }
            Download.DownloadProcessFlag[path + ResourceName] = false;
            Download.DownloadNow.Remove(index);
            if (Download.DownloadWait.Count != 0)
            {
                foreach (string key in Download.DownloadWait.Keys)
                {
                    Debug.Log(key);
                    Download.DownloadWait[key].StartDownload();
                    break;
                }
            }
        }
        else if (Download.DownloadWait.ContainsKey(index))
        {
            // A waiting download only leaves the queue, because no request was made for it.
            Debug.Log("等待中暂停");
            Download.DownloadWait.Remove(index);
        }
        // In every branch, including an index found in neither queue, the matching CurrentBookNei
        // gets ChangeState(true, type) and this object is destroyed.
        go.GetComponent<CurrentBookKe>().Content.transform.GetChild(int.Parse(index.Split('|')[2])).GetComponent<CurrentBookNei>().ChangeState(true, int.Parse(index.Split('|')[3]));
        DestroyImmediate(gameObject);
    }

    private void OnDestroy()
    {
    }
}
