/*
 * Holds the download bookkeeping that every DownloadOne shares, as static dictionaries. Awake
 * creates them fresh, so they are null until it has run and are emptied whenever it runs again.
 */
using System.Collections.Generic;
using UnityEngine;

public class Download : MonoBehaviour
{
    /// <summary>
    /// The first four dictionaries are keyed by path plus ResourceName, and DownloadWait and
    /// DownloadNow are keyed by the pipe-separated index string.
    /// </summary>
    public static Dictionary<string, float> DownloadProcess;
    public static Dictionary<string, bool> DownloadProcessFlag;
    public static Dictionary<string, bool> DownloadProcesPauseFlag;
    public static Dictionary<string, float> DownloadSize;
    public static Dictionary<string, DownloadOne> DownloadWait;
    public static Dictionary<string, DownloadOne> DownloadNow;

    private void Awake()
    {
        DownloadProcess = new Dictionary<string, float>();
        DownloadProcessFlag = new Dictionary<string, bool>();
        DownloadProcesPauseFlag = new Dictionary<string, bool>();
        DownloadSize = new Dictionary<string, float>();
        DownloadWait = new Dictionary<string, DownloadOne>();
        DownloadNow = new Dictionary<string, DownloadOne>();
    }
}
