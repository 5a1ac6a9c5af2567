/*
 * Gets the current date, preferring an NTP query and falling back to the device clock, then stores
 * year through second in public ints and passes a year|month|day string to the caller's callback.
 * Get starts GetNetworkTime, while GetTime instead reads time text from timeURL; both hand their
 * text to SplitTime, which parses it and invokes the callback. The singleton reference is set in
 * Awake.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

/// <summary>
/// 获取当前时间
/// </summary>
public class GetCurrentTime : MonoBehaviour
{
    private static GetCurrentTime instance;
    public static GetCurrentTime Instance
    {
        get { return instance; }
    }

    //目标网页
    public string timeURL = "http://cgi.im.qq.com/cgi-bin/cgi_svrtime";

    /// <summary>
    /// Filled by SplitTime each time it parses successfully.
    /// </summary>
    public int year;
    public int mouth;
    public int day;
    public int hour;
    public int min;
    public int sec;
    private void Awake()
    {
        instance = this;
    }


    public void Get(System.Action<string> stringAction)
    {
        StartCoroutine(GetNetworkTime(stringAction));
    }
    /// <summary>
    /// On any error it starts a new copy of itself at once, so it repeats until a request succeeds.
    /// </summary>
    IEnumerator GetTime(System.Action<string> stringAction)
    {
        //创建WWW对象加载目标网页
        WWW www = new WWW(timeURL);
        yield return www;

        //判断网页是否异常
        if (www.isDone && www.error == null)
        {
            //得到网页内容
            SplitTime(www.text, stringAction);
        }
        else
        {
            Debug.Log(www.error + ".");
            StartCoroutine(GetTime(stringAction));
        }

    }
    void SplitTime(string dateTime, System.Action<string> stringAction)
    {
        Debug.Log("time---" + dateTime);
        // After these replacements the text splits by position, so the input must read year,
        // month, day, hour, minute, second in that order; int.Parse throws on any other shape.
        dateTime = dateTime.Replace("/", "|");
        dateTime = dateTime.Replace(" ", "|");
        dateTime = dateTime.Replace(":", "|");

        string[] times = dateTime.Split('|');
        year = int.Parse(times[0]);
        mouth = int.Parse(times[1]);
        day = int.Parse(times[2]);
        hour = int.Parse(times[3]);
        min = int.Parse(times[4]);
        sec = int.Parse(times[5]);
        // Values are unpadded, so month 3 gives 3, not 03.
        var timeStr = year + "|" + mouth + "|" + day;
        stringAction(timeStr);
    }

    public IEnumerator GetNetworkTime(System.Action<string> stringAction)
    {
        // Yielding a plain number defers the work by one frame.
        yield return 0.1f;

        //默认Time Server
        const string NtpServer = "ntp7.aliyun.com";

        try
        {
            // NTP消息长度默认48字节
            var ntpData = new byte[48];


            // 设置LI Version Mode 发送请求时-Version为3，Mode为3
            ntpData[0] = 0x1B;


            // DNS解析
            var addresses = Dns.GetHostEntry(NtpServer).AddressList;
            // Uses the first resolved address and the NTP port, 123.
            var ipEndPoint = new IPEndPoint(addresses[0], 123);


            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);


            // 建立连接到udp服务器，设置3秒超时
            socket.Connect(ipEndPoint);
            socket.ReceiveTimeout = 3000;


            // 发送和接收数据，time out 3秒
            socket.Send(ntpData);
            // Send and Receive block the current frame; after 3000 ms without a reply, Receive
            // throws and the catch path runs.
            socket.Receive(ntpData);
            socket.Close();

            // 从第40个字节开始是传输时间戳


            //Get seconds 传输时间的整数部分
            //在位置T3获取时间戳
            ulong intPart = System.BitConverter.ToUInt32(ntpData, 40);


            // 小数部分
            //Get seconds fraction 传输时间的小数部分
            //在位置T3获取时间戳
            ulong fractPart = System.BitConverter.ToUInt32(ntpData, 44);

            //Convert To BigEndian  大小端转换
            intPart = SwapEndianness(intPart);
            // The fraction counts units of 1/2^32 second: 0x40000000 is a quarter second, which
            // adds 250 ms to intPart * 1000.
            fractPart = SwapEndianness(fractPart);

            // 传输时间换算为毫秒
            var milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000L);

            // 将传输时间加入初始时间近似获得当前时间
            var networkDateTime = (new System.DateTime(1900, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)).AddMilliseconds((long)milliseconds);

            // ToString uses the current culture's date format, which SplitTime must be able to
            // parse as described above.
            SplitTime(networkDateTime.ToLocalTime().ToString(), stringAction);


        }
        catch (System.Exception e)
        {
            Debug.Log("获取网络时间失败" + e.Data);

            // Builds the same year/month/day hour:minute:second shape from the device clock so
            // that SplitTime parses it the same way.
            SplitTime(DateTime.Now.Year + "/" + DateTime.Now.Month + "/" + DateTime.Now.Day + " " + DateTime.Now.Hour + ":" + DateTime.Now.Minute + ":" + DateTime.Now.Second, stringAction);
            Debug.Log("------" + DateTime.Now.Year + "/" + DateTime.Now.Month + "/" + DateTime.Now.Day + " " + DateTime.Now.Hour + ":" + DateTime.Now.Minute + ":" + DateTime.Now.Second);

            // The callback has already run when this rethrows, so the caller gets the fallback
            // date and the exception.
            throw;
        }
    }


    #region 大小端转换



    /// <summary>
    /// 大小端转换
    /// 将一个四字节的数的字节顺序颠倒
    /// 打个比方，一个数有4个字节， A B C D
    /// 转换后就是   D C B A 输出成一个数
    /// </summary>
    /// <param name="x">传输时间部分</param>
    /// <returns>uint型传输时间</returns>
    private static uint SwapEndianness(ulong x)
    {
        // Example: 0x11223344 becomes 0x44332211; BitConverter reads the host's byte order, but
        // the packet fields are big-endian.
        return (uint)(((x & 0x000000FF) << 24) +
                      ((x & 0x0000FF00) << 8) +
                      ((x & 0x00FF0000) >> 8) +
                      ((x & 0xFF000000) >> 24));
    }
    #endregion

}
