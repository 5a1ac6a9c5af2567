// Test helpers: one server stand-in for the test run (reached through http_proxy, as the README's
// start does), a fresh app start on the host's scenes, and the typed commands of the host.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class App
{
    public static readonly string Temp = Directory.CreateTempSubdirectory("kids-app-").FullName;
    public static string Persistent => Path.Combine(Temp, "app");
    static Process server;

    [ModuleInitializer]
    internal static void Init()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Persistent);
        Environment.SetEnvironmentVariable("UNITY_DEVICE_ID", "device-1");
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        string dll = AppContext.BaseDirectory.Replace(Path.Combine("tests", "bin"), Path.Combine("stubs", "Server", "bin")) + "Server.dll";
        var psi = new ProcessStartInfo("dotnet", "\"" + dll + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
        psi.Environment["SERVER_PORT"] = port.ToString();
        psi.Environment["SERVER_DATA"] = Path.Combine(Temp, "server");
        server = Process.Start(psi);
        AppDomain.CurrentDomain.ProcessExit += (s, e) => server.Kill();
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
        for (int i = 0; ; i++)
        {
            try { new TcpClient("127.0.0.1", port).Dispose(); break; }
            catch (SocketException) when (i < 300) { System.Threading.Thread.Sleep(100); }
        }
        Scenes.Register();
    }

    /// <summary>Starts the app as on a fresh device (or, with keepData, as a restart).</summary>
    public static void Start(bool keepData = false)
    {
        Loop.RunUntil(() => !Loop.Busy); // the last app's requests end with it, not in the new one
        if (!keepData && Directory.Exists(Persistent)) Directory.Delete(Persistent, true);
        PlayerPrefs.Reload();
        Application.NetworkOff = false;
        Loop.Quit = false; // a previous test's app may have quit
        SceneManager.LoadScene("SampleScene");
        Loop.Step();
    }

    /// <summary>Posts a form to the server stand-in through the proxy, as the README's curl does.</summary>
    public static string Server(string path, params string[] kv) => new HttpClient().PostAsync("http://kids-school.example/" + path,
        new FormUrlEncodedContent(kv.Chunk(2).Select(p => KeyValuePair.Create(p[0], p[1])))).Result.Content.ReadAsStringAsync().Result;
    public static string Md5(string s) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(s)));

    /// <summary>Types the phone and password on the login screen and clicks 登录.</summary>
    public static void LogIn(string phone, string password = "abc123")
    {
        Xunit.Assert.True(Until(() => GameObject.Find("Canvas/Login/Bg/Button_Login") != null));
        Do("type Canvas/Login/Bg/InputUser " + phone);
        Do("type Canvas/Login/Bg/InputPasswd " + password);
        Do("click Canvas/Login/Bg/Button_Login");
    }

    public static GameObject Find(string path) => GameObject.Find(path) ?? throw new Exception("no active object at " + path);
    /// <summary>The alert's message as shown, or null when the alert is closed.</summary>
    public static string AlertText
    {
        get
        {
            var a = Alert.instance;
            if (!a.AlertCanvas.enabled) return null;
            return a.bg.activeSelf ? a.AlertText2.text : a.bg_C.activeSelf ? a.AlertText.text : a.AlertText_C2.text;
        }
    }

    /// <summary>Runs one of the host's typed commands, then a frame.</summary>
    public static void Do(string command)
    {
        Program.Run(command);
        Loop.Step();
    }
    public static bool Until(Func<bool> condition, float seconds = 30) => Loop.RunUntil(condition, seconds);
}
