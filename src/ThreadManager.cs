/*
 * Unpacks a downloaded lesson archive into the extraction folder and opens the matching lesson
 * panel when unpacking ends. JieYa receives an ArrayList of {'|'-separated path, content index,
 * BookKe}. Modes 0 and 2 count the archive's entries under "Num" and queue that many pool workers
 * from uas, each extracting its own numbered part; mode 1 starts one thread that extracts the
 * whole lesson. Every successful worker queues Progress or WaitLoading through Loom. Progress
 * counts completions in num against fileNum and acts on the last one. tm exposes the instance set
 * in Awake.
 */
using System;
using System.Threading;
using System.Collections;
using Ionic.Zip;
using Lannera.Script;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 线程工作类
/// </summary>
public class ThreadManager : MonoBehaviour
{
    /// <summary>
    /// 转圈文件夹
    /// </summary>
    public GameObject wait;

    /// <summary>
    /// 背诵调用通知
    /// </summary>
    public GameObject studyContent;

    /// <summary>
    /// 线程静态实现
    /// </summary>
    public static ThreadManager tm;

    /// <summary>
    /// 线程队列 全局引用
    /// </summary>
    public ParameterizedThreadStart[] uas;

    /// <summary>
    /// 线程队列数量
    /// </summary>
    public int fileNum;

    /// <summary>
    /// 线程结束后，判断线程池是否解压完毕
    /// </summary>
    public int num;

    void Awake()
    {
        // Other scripts call JieYa through tm, so this object must have woken before any unpacking
        // is requested.
        tm = this;
    }

    void Start()
    {
        // uas is filled in Start, so JieYa needs this object's Start to have run or uas is null.
        // Slot i holds MyThreadMethod(i+1), so worker i extracts part i+1, and the 20 slots cap
        // how many parts one archive can be split into.
        uas = new ParameterizedThreadStart[] {
                new ParameterizedThreadStart(MyThreadMethod1), new ParameterizedThreadStart(MyThreadMethod2),
                new ParameterizedThreadStart(MyThreadMethod3), new ParameterizedThreadStart(MyThreadMethod4),
                new ParameterizedThreadStart(MyThreadMethod5), new ParameterizedThreadStart(MyThreadMethod6),
                new ParameterizedThreadStart(MyThreadMethod7), new ParameterizedThreadStart(MyThreadMethod8),
                new ParameterizedThreadStart(MyThreadMethod9), new ParameterizedThreadStart(MyThreadMethod10),
                new ParameterizedThreadStart(MyThreadMethod11), new ParameterizedThreadStart(MyThreadMethod12),
                new ParameterizedThreadStart(MyThreadMethod13), new ParameterizedThreadStart(MyThreadMethod14),
                new ParameterizedThreadStart(MyThreadMethod15), new ParameterizedThreadStart(MyThreadMethod16),
                new ParameterizedThreadStart(MyThreadMethod17), new ParameterizedThreadStart(MyThreadMethod18),
                new ParameterizedThreadStart(MyThreadMethod19), new ParameterizedThreadStart(MyThreadMethod20),
        };
    }

    void Update()
    {

    }

    /// <summary>
    /// 解压管理类
    /// </summary>
    /// <param name="list">本线程调用信息集合</param>
    /// <param name="index">什么调用0或2背诵，1朗读</param>
    public void JieYa(ArrayList list, int index)
    {
        // num is reset before any worker is queued, so Progress counts only this call's
        // completions, starting from zero.
        num = 0;
        // Modes 0 and 2 split the lesson into numbered parts extracted in parallel; mode 1
        // extracts it in one thread; any other index does nothing.
        if (index == 0 || index == 2)
        {
            // Expected layout: slot 0 is the lesson path with '|' between folders, slot 1 an int
            // index into BookKe.Content, slot 2 the BookKe. Any other types make these casts
            // throw.
            var lessonPath = (string)list[0];
            var contentIndex = (int)list[1];
            BookKe bookKe = (BookKe)list[2];

            // For a path "A|B" and a lesson named "L", appending "|" and replacing every "|" with
            // "/" gives "A/B/", so the archive opened is GetLocationResource + "A/B/L.zip". The
            // using block closes it once counting is done; the workers rebuild the same path
            // themselves.
            using (ZipFile t_zip = new ZipFile(Config.GetLocationResource + (lessonPath + "|").Replace("|", "/") + bookKe.Content[contentIndex].Name + ".zip"))
            {
                // SelectEntries("*", "Num") picks every entry inside the archive folder "Num";
                // that count becomes fileNum, the number of parts and of workers.
                var partEntries = t_zip.SelectEntries("*", "Num");
                fileNum = partEntries.Count;
                // Worker i runs uas[i], so with fileNum 3, methods 1, 2 and 3 run. fileNum must
                // not exceed 20, the length of uas. With fileNum 0 nothing is queued, Progress
                // never runs and no panel opens.
                for (int i = 0; i < fileNum; i++)
                {
                    // All workers share the same list object and only read from it.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(uas[i].Invoke), list);
                }
            }
        }
        else if (index == 1)
        {
            // Mode 1 uses its own Thread running MyThreadMethod0 instead of the pool, and leaves
            // num and fileNum untouched.
            Thread thread = new Thread(new ParameterizedThreadStart(MyThreadMethod0));
            thread.Start(list);
        }

    }

    /// <summary>
    /// 线程调用方法  播放音乐加载检测线程
    /// </summary>
    /// <param name="list"></param>
    public void MyThreadMethod0(object list)
    {
        // Unpacks the whole archive with Compress.UnZipFolder into GetLocationResourceJie plus the
        // '/'-joined path, passing ChineseAndPinyin.Get of the lesson name, the archive path and
        // the fixed password string. Only a true result goes on; on false the thread ends and no
        // panel opens.
        ArrayList t_list = list as ArrayList;
        var t_str = (string)t_list[0];
        int t_ii = (int)t_list[1];
        BookKe t_b = (BookKe)t_list[2];
        if (Compress.UnZipFolder(Config.GetLocationResourceJie + t_str.Replace("|", "/"), ChineseAndPinyin.Get(t_b.Content[t_ii].Name),
                Config.GetLocationResource + (t_str + "|").Replace("|", "/") + t_b.Content[t_ii].Name + ".zip", "ZIP_PASSWORD"))
        {
            // The panel update is handed to Loom.QueueOnMainThread rather than run on this thread,
            // because it activates scene objects, which Unity allows only from its main thread.
            Loom.QueueOnMainThread(() =>
            {
                WaitLoading(t_ii, t_str);
            });
        }
    }
    /// <summary>
    /// 线程调用方法  背诵加载检测线程
    /// </summary>
    /// <param name="list">调用信息</param>
    public void MyThreadMethod1(object list)
    {
        // Part worker 1, run when fileNum is at least 1. It reads the same three list slots as
        // JieYa and calls Compress.UnZipFolderChild with the extraction folder,
        // ChineseAndPinyin.Get of the lesson name with "1" appended, the archive path and the
        // password. For "A|B" the folder is GetLocationResourceJie + "A/B".
        ArrayList t_list = list as ArrayList;
        var t_str = (string)t_list[0];
        int t_ii = (int)t_list[1];
        BookKe t_b = (BookKe)t_list[2];
        if (Compress.UnZipFolderChild(Config.GetLocationResourceJie + t_str.Replace("|", "/"), ChineseAndPinyin.Get(t_b.Content[t_ii].Name + "1"),
                Config.GetLocationResource + (t_str + "|").Replace("|", "/") + t_b.Content[t_ii].Name + ".zip", "ZIP_PASSWORD"))
        {
            // Progress is queued only when this part succeeds, so one failed part leaves num below
            // fileNum and the lesson panel never opens.
            Loom.QueueOnMainThread(() =>
            {
                Progress(t_ii, t_str);
            });
        }
    }
    /// <summary>
    /// 线程调用方法
    /// </summary>
    /// <param name="list">调用信息</param>
    public void MyThreadMethod2(object list)
    {
        // Same as MyThreadMethod1 with suffix "2"; held in uas[1] and run only when fileNum is at
        // least 2.
        ArrayList t_list = list as ArrayList;
        var t_str = (string)t_list[0];
        int t_ii = (int)t_list[1];
        BookKe t_b = (BookKe)t_list[2];
        if (Compress.UnZipFolderChild(Config.GetLocationResourceJie + t_str.Replace("|", "/"), ChineseAndPinyin.Get(t_b.Content[t_ii].Name + "2"),
                Config.GetLocationResource + (t_str + "|").Replace("|", "/") + t_b.Content[t_ii].Name + ".zip", "ZIP_PASSWORD"))
        {
            Loom.QueueOnMainThread(() =>
            {
                Progress(t_ii, t_str);
            });
        }
    }
    /// <summary>
    /// 线程调用方法
    /// </summary>
    /// <param name="list">调用信息</param>
    public void MyThreadMethod3(object list)
    {
        // Same as MyThreadMethod1 with suffix "3"; held in uas[2] and run only when fileNum is at
        // least 3.
        ArrayList t_list = list as ArrayList;
        var t_str = (string)t_list[0];
        int t_ii = (int)t_list[1];
        BookKe t_b = (BookKe)t_list[2];
        if (Compress.UnZipFolderChild(Config.GetLocationResourceJie + t_str.Replace("|", "/"), ChineseAndPinyin.Get(t_b.Content[t_ii].Name + "3"),
               Config.GetLocationResource + (t_str + "|").Replace("|", "/") + t_b.Content[t_ii].Name + ".zip", "ZIP_PASSWORD"))
        {
            Loom.QueueOnMainThread(() =>
            {
                Progress(t_ii, t_str);
            });
        }
    }
    /// <summary>
    /// 线程调用方法
    /// </summary>
    /// <param name="list">调用信息</param>
    public void MyThreadMethod4(object list)
    {
        // Same as MyThreadMethod1 with suffix "4"; held in uas[3] and run only when fileNum is at
        // least 4.
        ArrayList t_list = list as ArrayList;
        var t_str = (string)t_list[0];
        int t_ii = (int)t_list[1];
        BookKe t_b = (BookKe)t_list[2];
        if (Compress.UnZipFolderChild(Config.GetLocationResourceJie + t_str.Replace("|", "/"), ChineseAndPinyin.Get(t_b.Content[t_ii].Name + "4"),
              Config.GetLocationResource + (t_str + "|").Replace("|", "/") + t_b.Content[t_ii].Name + ".zip", "ZIP_PASSWORD"))

        {
            Loom.QueueOnMainThread(() =>
            {
                Progress(t_ii, t_str);
            });
        }
    }
    /// <summary>
    /// 线程调用方法
    /// </summary>
    /// <param name="list">调用信息</param>
    public void MyThreadMethod5(object list)
    {
        // Same as MyThreadMethod1 with suffix "5"; held in uas[4] and run only when fileNum is at
        // least 5.
        ArrayList t_list = list as ArrayList;
        var t_str = (string)t_list[0];
        int t_ii = (int)t_list[1];
        BookKe t_b = (BookKe)t_list[2];
        if (Compress.UnZipFolderChild(Config.GetLocationResourceJie + t_str.Replace("|", "/"), ChineseAndPinyin.Get(t_b.Content[t_ii].Name + "5"),
               Config.GetLocationResource + (t_str + "|").Replace("|", "/") + t_b.Content[t_ii].Name + ".zip", "ZIP_PASSWORD"))

        {
            Loom.QueueOnMainThread(() =>
            {
                Progress(t_ii, t_str);
            });
        }
    }
    /// <summary>
    /// 线程调用方法
    /// </summary>
    /// <param name="list">调用信息</param>
    public void MyThreadMethod6(object list)
    {
        // Same as MyThreadMethod1 with suffix "6"; held in uas[5] and run only when fileNum is at
        // least 6.
        ArrayList t_list = list as ArrayList;
        var t_str = (string)t_list[0];
        int t_ii = (int)t_list[1];
        BookKe t_b = (BookKe)t_list[2];
        if (Compress.UnZipFolderChild(Config.GetLocationResourceJie + t_str.Replace("|", "/"), ChineseAndPinyin.Get(t_b.Content[t_ii].Name + "6"),
             Config.GetLocationResource + (t_str + "|").Replace("|", "/") + t_b.Content[t_ii].Name + ".zip", "ZIP_PASSWORD"))

        {
            Loom.QueueOnMainThread(() =>
            {
                Progress(t_ii, t_str);
            });
        }
    }
    /// <summary>
    /// 线程调用方法
    /// </summary>
    /// <param name="list">调用信息</param>
    public void MyThreadMethod7(object list)
    {
        // Same as MyThreadMethod1 with suffix "7"; held in uas[6] and run only when fileNum is at
        // least 7.
        ArrayList t_list = list as ArrayList;
        var t_str = (string)t_list[0];
        int t_ii = (int)t_list[1];
        BookKe t_b = (BookKe)t_list[2];
        if (Compress.UnZipFolderChild(Config.GetLocationResourceJie + t_str.Replace("|", "/"), ChineseAndPinyin.Get(t_b.Content[t_ii].Name + "7"),
              Config.GetLocationResource + (t_str + "|").Replace("|", "/") + t_b.Content[t_ii].Name + ".zip", "ZIP_PASSWORD"))

        {
            Loom.QueueOnMainThread(() =>
            {
                Progress(t_ii, t_str);
            });
        }
    }
    /// <summary>
    /// 线程调用方法
    /// </summary>
    /// <param name="list">调用信息</param>
    public void MyThreadMethod8(object list)
    {
        // Same as MyThreadMethod1 with suffix "8"; held in uas[7] and run only when fileNum is at
        // least 8.
        ArrayList t_list = list as ArrayList;
        var t_str = (string)t_list[0];
        int t_ii = (int)t_list[1];
        BookKe t_b = (BookKe)t_list[2];
        if (Compress.UnZipFolderChild(Config.GetLocationResourceJie + t_str.Replace("|", "/"), ChineseAndPinyin.Get(t_b.Content[t_ii].Name + "8"),
              Config.GetLocationResource + (t_str + "|").Replace("|", "/") + t_b.Content[t_ii].Name + ".zip", "ZIP_PASSWORD"))

        {
            Loom.QueueOnMainThread(() =>
            {
                Progress(t_ii, t_str);
            });
        }
    }
    /// <summary>
    /// 线程调用方法
    /// </summary>
    /// <param name="list">调用信息</param>
    public void MyThreadMethod9(object list)
    {
        // Same as MyThreadMethod1 with suffix "9"; held in uas[8] and run only when fileNum is at
        // least 9.
        ArrayList t_list = list as ArrayList;
        var t_str = (string)t_list[0];
        int t_ii = (int)t_list[1];
        BookKe t_b = (BookKe)t_list[2];
        if (Compress.UnZipFolderChild(Config.GetLocationResourceJie + t_str.Replace("|", "/"), ChineseAndPinyin.Get(t_b.Content[t_ii].Name + "9"),
              Config.GetLocationResource + (t_str + "|").Replace("|", "/") + t_b.Content[t_ii].Name + ".zip", "ZIP_PASSWORD"))

        {
            Loom.QueueOnMainThread(() =>
            {
                Progress(t_ii, t_str);
            });
        }
    }
    /// <summary>
    /// 线程调用方法
    /// </summary>
    /// <param name="list">调用信息</param>
    public void MyThreadMethod10(object list)
    {
        // Same as MyThreadMethod1 with suffix "10"; held in uas[9] and run only when fileNum is at
        // least 10.
        ArrayList t_list = list as ArrayList;
        var t_str = (string)t_list[0];
        int t_ii = (int)t_list[1];
        BookKe t_b = (BookKe)t_list[2];
        if (Compress.UnZipFolderChild(Config.GetLocationResourceJie + t_str.Replace("|", "/"), ChineseAndPinyin.Get(t_b.Content[t_ii].Name + "10"),
               Config.GetLocationResource + (t_str + "|").Replace("|", "/") + t_b.Content[t_ii].Name + ".zip", "ZIP_PASSWORD"))
        {
            Loom.QueueOnMainThread(() =>
            {
                Progress(t_ii, t_str);
            });
        }
    }
    /// <summary>
    /// 线程调用方法
    /// </summary>
    /// <param name="list">调用信息</param>
    public void MyThreadMethod11(object list)
    {
        // Same as MyThreadMethod1 with suffix "11"; held in uas[10] and run only when fileNum is
        // at least 11.
        ArrayList t_list = list as ArrayList;
        var t_str = (string)t_list[0];
        int t_ii = (int)t_list[1];
        BookKe t_b = (BookKe)t_list[2];
        if (Compress.UnZipFolderChild(Config.GetLocationResourceJie + t_str.Replace("|", "/"), ChineseAndPinyin.Get(t_b.Content[t_ii].Name + "11"),
              Config.GetLocationResource + (t_str + "|").Replace("|", "/") + t_b.Content[t_ii].Name + ".zip", "ZIP_PASSWORD"))
        {
            Loom.QueueOnMainThread(() =>
            {
                Progress(t_ii, t_str);
            });
        }
    }
    /// <summary>
    /// 线程调用方法
    /// </summary>
    /// <param name="list">调用信息</param>
    public void MyThreadMethod12(object list)
    {
        // Same as MyThreadMethod1 with suffix "12"; held in uas[11] and run only when fileNum is
        // at least 12.
        ArrayList t_list = list as ArrayList;
        var t_str = (string)t_list[0];
        int t_ii = (int)t_list[1];
        BookKe t_b = (BookKe)t_list[2];
        if (Compress.UnZipFolderChild(Config.GetLocationResourceJie + t_str.Replace("|", "/"), ChineseAndPinyin.Get(t_b.Content[t_ii].Name + "12"),
              Config.GetLocationResource + (t_str + "|").Replace("|", "/") + t_b.Content[t_ii].Name + ".zip", "ZIP_PASSWORD"))
        {
            Loom.QueueOnMainThread(() =>
            {
                Progress(t_ii, t_str);
            });
        }
    }
    /// <summary>
    /// 线程调用方法
    /// </summary>
    /// <param name="list">调用信息</param>
    public void MyThreadMethod13(object list)
    {
        // Same as MyThreadMethod1 with suffix "13"; held in uas[12] and run only when fileNum is
        // at least 13.
        ArrayList t_list = list as ArrayList;
        var t_str = (string)t_list[0];
        int t_ii = (int)t_list[1];
        BookKe t_b = (BookKe)t_list[2];
        if (Compress.UnZipFolderChild(Config.GetLocationResourceJie + t_str.Replace("|", "/"), ChineseAndPinyin.Get(t_b.Content[t_ii].Name + "13"),
               Config.GetLocationResource + (t_str + "|").Replace("|", "/") + t_b.Content[t_ii].Name + ".zip", "ZIP_PASSWORD"))
        {
            Loom.QueueOnMainThread(() =>
            {
                Progress(t_ii, t_str);
            });
        }
    }
    /// <summary>
    /// 线程调用方法
    /// </summary>
    /// <param name="list">调用信息</param>
    public void MyThreadMethod14(object list)
    {
        // Same as MyThreadMethod1 with suffix "14"; held in uas[13] and run only when fileNum is
        // at least 14.
        ArrayList t_list = list as ArrayList;
        var t_str = (string)t_list[0];
        int t_ii = (int)t_list[1];
        BookKe t_b = (BookKe)t_list[2];
        if (Compress.UnZipFolderChild(Config.GetLocationResourceJie + t_str.Replace("|", "/"), ChineseAndPinyin.Get(t_b.Content[t_ii].Name + "14"),
              Config.GetLocationResource + (t_str + "|").Replace("|", "/") + t_b.Content[t_ii].Name + ".zip", "ZIP_PASSWORD"))

        {
            Loom.QueueOnMainThread(() =>
            {
                Progress(t_ii, t_str);
            });
        }
    }
    /// <summary>
    /// 线程调用方法
    /// </summary>
    /// <param name="list">调用信息</param>
    public void MyThreadMethod15(object list)
    {
        // Same as MyThreadMethod1 with suffix "15"; held in uas[14] and run only when fileNum is
        // at least 15.
        ArrayList t_list = list as ArrayList;
        var t_str = (string)t_list[0];
        int t_ii = (int)t_list[1];
        BookKe t_b = (BookKe)t_list[2];
        if (Compress.UnZipFolderChild(Config.GetLocationResourceJie + t_str.Replace("|", "/"), ChineseAndPinyin.Get(t_b.Content[t_ii].Name + "15"),
               Config.GetLocationResource + (t_str + "|").Replace("|", "/") + t_b.Content[t_ii].Name + ".zip", "ZIP_PASSWORD"))

        {
            Loom.QueueOnMainThread(() =>
            {
                Progress(t_ii, t_str);
            });
        }
    }
    /// <summary>
    /// 线程调用方法
    /// </summary>
    /// <param name="list">调用信息</param>
    public void MyThreadMethod16(object list)
    {
        // Same as MyThreadMethod1 with suffix "16"; held in uas[15] and run only when fileNum is
        // at least 16.
        ArrayList t_list = list as ArrayList;
        var t_str = (string)t_list[0];
        int t_ii = (int)t_list[1];
        BookKe t_b = (BookKe)t_list[2];
        if (Compress.UnZipFolderChild(Config.GetLocationResourceJie + t_str.Replace("|", "/"), ChineseAndPinyin.Get(t_b.Content[t_ii].Name + "16"),
               Config.GetLocationResource + (t_str + "|").Replace("|", "/") + t_b.Content[t_ii].Name + ".zip", "ZIP_PASSWORD"))

        {
            Loom.QueueOnMainThread(() =>
            {
                Progress(t_ii, t_str);
            });
        }
    }
    /// <summary>
    /// 线程调用方法
    /// </summary>
    /// <param name="list">调用信息</param>
    public void MyThreadMethod17(object list)
    {
        // Same as MyThreadMethod1 with suffix "17"; held in uas[16] and run only when fileNum is
        // at least 17.
        ArrayList t_list = list as ArrayList;
        var t_str = (string)t_list[0];
        int t_ii = (int)t_list[1];
        BookKe t_b = (BookKe)t_list[2];
        if (Compress.UnZipFolderChild(Config.GetLocationResourceJie + t_str.Replace("|", "/"), ChineseAndPinyin.Get(t_b.Content[t_ii].Name + "17"),
              Config.GetLocationResource + (t_str + "|").Replace("|", "/") + t_b.Content[t_ii].Name + ".zip", "ZIP_PASSWORD"))

        {
            Loom.QueueOnMainThread(() =>
            {
                Progress(t_ii, t_str);
            });
        }
    }
    /// <summary>
    /// 线程调用方法
    /// </summary>
    /// <param name="list">调用信息</param>
    public void MyThreadMethod18(object list)
    {
        // Same as MyThreadMethod1 with suffix "18"; held in uas[17] and run only when fileNum is
        // at least 18.
        ArrayList t_list = list as ArrayList;
        var t_str = (string)t_list[0];
        int t_ii = (int)t_list[1];
        BookKe t_b = (BookKe)t_list[2];
        if (Compress.UnZipFolderChild(Config.GetLocationResourceJie + t_str.Replace("|", "/"), ChineseAndPinyin.Get(t_b.Content[t_ii].Name + "18"),
               Config.GetLocationResource + (t_str + "|").Replace("|", "/") + t_b.Content[t_ii].Name + ".zip", "ZIP_PASSWORD"))
        {
            Loom.QueueOnMainThread(() =>
            {
                Progress(t_ii, t_str);
            });
        }
    }
    /// <summary>
    /// 线程调用方法
    /// </summary>
    /// <param name="list">调用信息</param>
    public void MyThreadMethod19(object list)
    {
        // Same as MyThreadMethod1 with suffix "19"; held in uas[18] and run only when fileNum is
        // at least 19.
        ArrayList t_list = list as ArrayList;
        var t_str = (string)t_list[0];
        int t_ii = (int)t_list[1];
        BookKe t_b = (BookKe)t_list[2];
        if (Compress.UnZipFolderChild(Config.GetLocationResourceJie + t_str.Replace("|", "/"), ChineseAndPinyin.Get(t_b.Content[t_ii].Name + "19"),
              Config.GetLocationResource + (t_str + "|").Replace("|", "/") + t_b.Content[t_ii].Name + ".zip", "ZIP_PASSWORD"))

        {
            Loom.QueueOnMainThread(() =>
            {
                Progress(t_ii, t_str);
            });
        }
    }
    /// <summary>
    /// 线程调用方法
    /// </summary>
    /// <param name="list">调用信息</param>
    public void MyThreadMethod20(object list)
    {
        // Same as MyThreadMethod1 with suffix "20"; held in uas[19], the last slot, and run only
        // when fileNum is exactly 20.
        ArrayList t_list = list as ArrayList;
        var t_str = (string)t_list[0];
        int t_ii = (int)t_list[1];
        BookKe t_b = (BookKe)t_list[2];
        if (Compress.UnZipFolderChild(Config.GetLocationResourceJie + t_str.Replace("|", "/"), ChineseAndPinyin.Get(t_b.Content[t_ii].Name + "20"),
              Config.GetLocationResource + (t_str + "|").Replace("|", "/") + t_b.Content[t_ii].Name + ".zip", "ZIP_PASSWORD"))

        {
            Loom.QueueOnMainThread(() =>
            {
                Progress(t_ii, t_str);
            });
        }
    }
    /// <summary>
    /// 线程进度实现
    /// </summary>
    /// <param name="jieYaI">当前调用单位下标</param>
    /// <param name="jieYaS">单位表示</param>
    public void Progress(int jieYaI, string jieYaS)
    {
        // Runs once per finished part. With fileNum 3, three calls take num to 1, 2 and then 3,
        // and only the third passes the check below.
        num++;
        if (num == fileNum)//线程结束后，可进行下一步
        {
            // The panel is chosen by jieYaI, which is the content index from list slot 1, not
            // JieYa's mode argument. Index 0 opens child 0 (RenZi), index 2 opens child 2 (YueDu),
            // and any other index opens nothing even when all parts are done.
            if (jieYaI == 0)
            {
                // Child 0 of wait is hidden before the lesson child is shown.
                wait.transform.GetChild(0).gameObject.SetActive(false);
                // path, still in '|' form, is set and LoadAllClips is called before the RenZi
                // child is activated, so the clips are requested for the new lesson.
                studyContent.transform.GetChild(0).GetComponent<RenZi>().path = jieYaS;//调用背诵函数
                studyContent.transform.GetChild(0).GetComponent<RenZi>().LoadAllClips();
                studyContent.transform.GetChild(0).gameObject.SetActive(true);
            }
            else if (jieYaI == 2)
            {
                wait.transform.GetChild(0).gameObject.SetActive(false);
                // YueDu only receives its path before activation; no load call is made here.
                studyContent.transform.GetChild(2).GetComponent<YueDu>().path = jieYaS;
                studyContent.transform.GetChild(2).gameObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// 线程进度实现
    /// </summary>
    /// <param name="jieYaI">当前调用单位下标</param>
    /// <param name="jieYaS">单位表示</param>
    public void WaitLoading(int jieYaI, string jieYaS)
    {
        // Only content index 1 opens child 1 (YouXi); other indexes return without showing
        // anything, and the spinner is left as it is.
        if (jieYaI == 1)
        {
            studyContent.transform.GetChild(1).GetComponent<YouXi>().path = jieYaS;
            studyContent.transform.GetChild(1).gameObject.SetActive(true);
        }
    }

}
