/*
 * Each time the object is enabled, copies a bundled texture into the phone's camera folder, unless
 * a file of the expected size is already there. It then asks Android's media scanner to index the
 * file so it appears in the gallery. The two Jump methods open a web page or hand off to
 * AndroidBuy.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Jumpweixin : MonoBehaviour
{
    public Texture2D ixlatix365;

    // Use this for initialization
    void OnEnable()
    {
        SaveImageLocation();
    }
    // Use this for initialization
    void Start()
    {

    }
    void Update()
    {

    }
    public void JumpWeiXin()
    {
        Debug.Log("跳转到浏览器");
        Application.OpenURL("http://www.kids-school.example/tuiguang");
    }
    public void JumpWeiXinLLQ()
    {
        Debug.Log("跳转到微信内部浏览器");
        AndroidBuy.JumpWeiXinLLQ_Function();
    }

    public void SaveImageLocation()//进入游戏开始判断相册是否有公众号并保存
    {
        string path = "/storage/emulated/0/DCIM/Camera/ixlatix365.jpg";
        if (System.IO.File.Exists(path))
        {
            var existingBytes = System.IO.File.ReadAllBytes(path);
            // Compares the existing file's size with a fixed byte count; any other size, or no
            // file at all, leads to rewriting it.
            if (existingBytes.Length.ToString() == "69221")
            {
                Debug.Log("已经存在公众号 不保存" + System.IO.File.ReadAllBytes(path).Length);
                return;
            }
        }
        Debug.Log("本地不存在公众号 进行保存");
        // EncodeToPNG needs the texture to be marked readable in its import settings.
        byte[] bytes = ixlatix365.EncodeToPNG();
        string CameraPath = Application.streamingAssetsPath;
        CameraPath = "/storage/emulated/0/DCIM/Camera";
        
        if (!System.IO.Directory.Exists(CameraPath))
        {
            System.IO.Directory.CreateDirectory(CameraPath);
        }
        System.IO.File.WriteAllBytes(string.Format("{0}/{1}.jpg", CameraPath, "ixlatix365"), bytes);
        // The file is scanned after writing so it shows up in the gallery.
        ScanFile(new[] { string.Format("{0}/{1}.jpg", CameraPath, "ixlatix365") });
    }

    public void ScanFile(string[] path)
    {
        Debug.Log("开始刷新相册");
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            using (AndroidJavaObject conn = new AndroidJavaObject("android.media.MediaScannerConnection", jo, null))
            {
                conn.CallStatic("scanFile", jo, path, null, null);
            }
        }
    }
}
