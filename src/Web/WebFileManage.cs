/*
 * Runs HTTP requests and file downloads as coroutines on one persistent component. The first read
 * of Instance creates that component on a new GameObject that is kept across scene loads. Each
 * public *Func method starts a coroutine. The private coroutines build a UnityWebRequest, wait for
 * it, call a UnityWebRequestEvent handler only when it finished without error, then dispose it.
 * The outer coroutine then passes what the handler captured to the caller's Action, so a failed
 * request still calls back, with an empty string or the empty placeholder texture.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using Lannera.Util;
namespace Web
{
    /// <summary>
    /// 检查更新控制者
    /// </summary>
    public class WebFileManage : MonoBehaviour
    {
        #region MyRegion

        public class UnityWebRequestEventArgs
        {
            /// <summary>
            /// The request is disposed right after the handler returns, so handlers must copy any
            /// data they need before returning.
            /// </summary>
            public UnityWebRequest UnityWebRequestResult;

            public UnityWebRequestEventArgs(UnityWebRequest unityWebRequestResult)
            {
                this.UnityWebRequestResult = unityWebRequestResult;
            }
        }
        public delegate void UnityWebRequestEvent(object sender, UnityWebRequestEventArgs args);

        private static GameObject _instanceLoader;

        private static WebFileManage _instance;

        public static WebFileManage Instance
        {
            get
            {
                if (_instance != null)
                    return _instance;

                // A new GameObject is made only when no instance exists. If the old object was
                // destroyed, Unity's null comparison makes the check above fail, and a fresh one
                // is created and kept with DontDestroyOnLoad.
                _instanceLoader = new GameObject("[WebFileManager]");
                _instance = _instanceLoader.AddComponent<WebFileManage>();
                DontDestroyOnLoad(_instanceLoader);

                return _instance;
            }
        }
        #endregion

        #region 请求连接

        /// <summary>
        /// 请求返回值
        /// </summary>
        /// <param name="url"></param>
        /// <param name="stringAction"></param>
        /// <returns></returns>
        public void GetStringFunc(string url, Action<string> stringAction)
        {
            // Returns at once; the result arrives later through stringAction, after the request
            // finishes or fails.
            StartCoroutine(GetString(url, stringAction));
        }
        /// <summary>
        /// 请求返回值
        /// </summary>
        /// <param name="url"></param>
        /// <param name="stringAction"></param>
        /// <returns></returns>
        private IEnumerator GetString(string url, Action<string> stringAction)
        {
            string str = "";
            UnityWebRequestEvent _action = (sender, args) =>
             {
                 // Decodes the raw body bytes as UTF-8 before handing them to UTF8String; str
                 // stays "" when the handler is not called.
                 str = UTF8String.ValueOf(Encoding.UTF8.GetString(args.UnityWebRequestResult.downloadHandler.data)).ToString();
             };
            // The three-argument overload with File sends a plain GET without form data.
            yield return StartCoroutine(this.CommitToServerByGetMethod(url, _action, ConmunicateType.File));
            stringAction.Invoke(str);
        }
        /// <summary>
        /// 请求返回值
        /// </summary>
        /// <param name="url"></param>
        /// <param name="wwwForm"></param>
        /// <param name="stringAction"></param>
        public void GetStringFunc(string url, List<IMultipartFormSection> wwwForm, Action<string> stringAction)
        {
            StartCoroutine(GetString(url, wwwForm, stringAction));
        }
        /// <summary>
        /// 请求返回值
        /// </summary>
        /// <param name="url"></param>
        /// <param name="wwwForm"></param>
        /// <param name="stringAction"></param>
        private IEnumerator GetString(string url, List<IMultipartFormSection> wwwForm, Action<string> stringAction)
        {
            string str = "";
            UnityWebRequestEvent _action = (sender, args) =>
            {
                // This path reads downloadHandler.text instead of decoding the bytes itself.
                str = UTF8String.ValueOf(args.UnityWebRequestResult.downloadHandler.text).ToString();
            };
            yield return StartCoroutine(this.CommunicateToServerByPostMethod(url, wwwForm, _action));
            stringAction.Invoke(str);
        }
        /// <summary>
        /// Post请求
        /// </summary>
        /// <param name="url">url</param>
        /// <param name="wwwForm">传递参数</param>
        /// <param name="unityWebRequestEvent">请求完成之后的回调</param>
        /// <returns></returns>
        private IEnumerator CommunicateToServerByPostMethod(string url, List<IMultipartFormSection> wwwForm, UnityWebRequestEvent unityWebRequestEvent)
        {
            UnityWebRequest www = UnityWebRequest.Post(url, wwwForm);
            // With chunkedTransfer off, Unity sends the body with a Content-Length header instead
            // of chunked encoding.
            www.chunkedTransfer = false;
            yield return www.SendWebRequest();
            if (www.isDone && www.error == null)
            {
                unityWebRequestEvent(this, new UnityWebRequestEventArgs(www));
            }
            www.Dispose();
        }
        #endregion

        #region 获取图片

        /// <summary>
        /// 请求并下载图片文件
        /// </summary>
        /// <param name="url">请求url</param>
        /// <param name="wwwForm">参数</param>
        /// <param name="path">存储路径</param>
        /// <param name="fileName">存储名称</param>
        /// <param name="textureAction">回调</param>
        public void GetTextureFunc(string url, List<IMultipartFormSection> wwwForm, string path, string fileName, Action<Texture2D> textureAction)
        {
            StartCoroutine(GetTexture(url, wwwForm, path, fileName, textureAction));
        }
        /// <summary>
        /// 请求并下载图片文件
        /// </summary>
        /// <param name="url">请求url</param>
        /// <param name="wwwForm">参数</param>
        /// <param name="filePath">存储路径</param>
        /// <param name="fileName">存储名称</param>
        /// <param name="textureAction">回调</param>
        private IEnumerator GetTexture(string url, List<IMultipartFormSection> wwwForm, string filePath, string fileName, Action<Texture2D> textureAction)
        {
            // A 0×0 placeholder; LoadImage resizes it to the downloaded image, and it is returned
            // unchanged when the request fails.
            Texture2D texture2D = new Texture2D(0, 0);
            FileCtrl fc = new FileCtrl(filePath, fileName);

            UnityWebRequestEvent _action = (sender, args) =>
             {
                 var bytes = args.UnityWebRequestResult.downloadHandler.data;
                 texture2D.LoadImage(bytes);
                 // The same bytes are saved through the FileCtrl opened for filePath and fileName.
                 fc.Write(args.UnityWebRequestResult.downloadHandler.data);
                 fc.Close();
             };
            // The four-argument overload with Texture sends a POST carrying wwwForm, not a texture
            // GET.
            yield return StartCoroutine(this.CommitToServerByGetMethod(url, wwwForm, _action, ConmunicateType.Texture));
            // Closing again here covers the failed-request path, where the handler never ran.
            fc.Close();
            textureAction.Invoke(texture2D);
        }
        #endregion


        #region 下载文件

        /// <summary>
        /// 请求并下载文件 对Get请求进行下载
        /// </summary>
        /// <param name="url">请求url</param>
        /// <param name="fs">储存流</param>
        /// <param name="wwwForm">参数</param>
        /// <param name="processAction">下载进度回调</param>
        /// <param name="completeAction">下载完成回调</param>
        public void GetFileFunc(string url, FileStream fs, List<IMultipartFormSection> wwwForm, Action<long> processAction, Action completeAction)
        {
            // fs passes to the coroutine, which closes it both when the download ends and when it
            // is stopped.
            StartCoroutine(this.DownloadFileToServerByGetMethod(url, fs, wwwForm, processAction, completeAction));
        }
        /// <summary>
        /// One flag for the whole component: StopDown makes every running download loop stop at its
        /// next frame, and each new download clears it.
        /// </summary>
        public bool end;

        public void StopDown()
        {
            end = true;
        }
        public IEnumerator DownloadFileToServerByGetMethod(string url, FileStream fs, List<IMultipartFormSection> wwwForm, System.Action<long> processAction, System.Action completeAction)
        {
            end = false;
            // Despite the method name this is a POST with the form. The custom handler writes the
            // body into fs through a 64 KiB buffer, and disposeDownloadHandlerOnDispose makes
            // Dispose release that handler too.
            UnityWebRequest wwwTest = UnityWebRequest.Post(url, wwwForm);
            wwwTest.disposeDownloadHandlerOnDispose = true;
            wwwTest.chunkedTransfer = false;
            wwwTest.downloadHandler = new DownloadHandlerBuffered(new byte[65536], fs);
            UnityWebRequestAsyncOperation ws = new UnityWebRequestAsyncOperation();
            if (fs.Length != 0)
            {
                ws = wwwTest.SendWebRequest();
            }
            else
            {
                ws = wwwTest.SendWebRequest();
            }
            while (!ws.isDone)
            {
                // A stopped download closes fs and disposes the request without calling
                // completeAction, leaving whatever was written so far.
                if (end)
                {
                    fs.Close();
                    wwwTest.Dispose();
                    yield break;
                }
                try
                {
                // Reports the stream's current length, which grows as the handler writes, once per
                // frame.
                processAction(fs.Length);

                }
                catch (System.Exception)
                {
                    Debug.Log("异常---------------------");
                    throw;
                }


                // Yielding 0 waits one frame before polling again.
                yield return 0;
            }
            if (!end)
            {
                // On normal completion fs is closed before completeAction runs, so the callback
                // can reopen the file.
                fs.Close();
                wwwTest.Dispose();
                completeAction();
            }
        }
        #endregion


        /// <summary>
        /// UniryWebRequest 定义枚举类型分支不同的post，get
        /// </summary>
        private enum ConmunicateType
        {
            /// <summary>
            /// File always means a GET. Texture means a texture GET in the three-argument overload
            /// and a form POST in the four-argument one.
            /// </summary>
            File = 0,

            Texture = 1
        }
        /// <summary>
        /// 模块2 搭建post方法，监听方法
        /// </summary>
        /// <param name="url">请求的url</param>
        /// <param name="wwwForm">post参数</param>
        /// <param name="unityWebRequestEvent">获取返回值的回调函数</param>
        /// <returns></returns>
        private IEnumerator CommitToServerByGetMethod(string url, List<IMultipartFormSection> wwwForm, UnityWebRequestEvent unityWebRequestEvent, ConmunicateType type)
        {
            UnityWebRequest www = null;
            switch (type)
            {
                case ConmunicateType.File:

                    www = UnityWebRequest.Get(url);
                    yield return www.SendWebRequest();
                    UnityWebRequestEventArgs a = new UnityWebRequestEventArgs(www);

                    if (www.isDone && www.error == null)
                    {
                        unityWebRequestEvent(this, a);
                    }
                    www.Dispose();
                    break;
                case ConmunicateType.Texture:

                    www = UnityWebRequest.Post(url, wwwForm);
                    yield return www.SendWebRequest();
                    UnityWebRequestEventArgs b = new UnityWebRequestEventArgs(www);

                    if (www.isDone && www.error == null)
                    {
                        unityWebRequestEvent(this, b);
                    }
                    www.Dispose();
                    break;
                default:
                    break;
            }
        }
        private IEnumerator CommitToServerByGetMethod(string url, UnityWebRequestEvent unityWebRequestEvent, ConmunicateType type)
        {
            UnityWebRequest www = null;

            switch (type)
            {
                case ConmunicateType.File:
                    www = UnityWebRequest.Get(url);
                    break;
                case ConmunicateType.Texture:
                    www = UnityWebRequestTexture.GetTexture(url);
                    break;
            }
            yield return www.SendWebRequest();
            UnityWebRequestEventArgs a = new UnityWebRequestEventArgs(www);

            if (www.isDone && www.error == null)
            {
                unityWebRequestEvent(this, a);
            }
            www.Dispose();
        }

        private void Awake()
        {
        }
        private void Start()
        {
        }

    }

}
