/*
 * Shows a paged grid of character buttons, nine per page, built from two '|'-separated text files
 * in the RenZi folder under Config.GetLocationResourceJie and path. Entry i of ziS labels button
 * i, and entry i of videoS names that button's video, audio clip and pictures, so the two lists
 * pair by index. In normal mode a button plays its video through mpm. In full-screen mode it plays
 * the clip from the asset bundle ab and shows the IconC or IconH picture in CaiTu. Several toggles
 * keep their state in sprite names (right/left, sound/mute, play/pause), and CaiTu's sprite name
 * records which picture is shown.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class RenZi : MonoBehaviour
{
    public string path;
    public GameObject Prefab_Zi;
    public Transform next_UI;
    public Transform List_P;
    public Transform list_UI;
    public GameObject full_UI;

    /// <summary>
    /// Distinct video names played since the last reset; Update compares its count with videoS to
    /// tell when every entry has been watched.
    /// </summary>
    public List<string> names = new List<string>();

    public string[] ziS;
    public string[] videoS;
    /// <summary>
    /// Zero-based page number used by ClickNext.
    /// </summary>
    public int index_Ye;//页码记录



    //视频里的部分
    public MoviePlayerManager mpm;

    public Button mute;//静音暂停ui
    public Button play;
    public Button reset;
    bool isFirst;

    public string VideoName;

    public AudioSource bgm;
    public Image CaiTu;

    public Image mute_UI;

    public AssetBundle ab;

    #region"生命周期函数"

    private void OnEnable()
    {
        bgm.Stop();

        isFirst = false;
        // Emptied first so that, when either data file is missing, the grid is built with no
        // buttons instead of keeping the previous book's entries.
        ziS = new string[0];
        videoS = new string[0];

        next_UI.GetComponent<Image>().sprite = Resources.Load<Sprite>("right");
        mute.GetComponent<Image>().sprite = Resources.Load<Sprite>("sound");
        play.GetComponent<Image>().sprite = Resources.Load<Sprite>("play");

        mpm.GetComponent<AudioSource>().volume = 1f;

        next_UI.SetParent(transform);
        next_UI.gameObject.SetActive(false);


        ClearObjsInCreator(list_UI.gameObject);
        index_Ye = 0;
        GetZi();
        // Builds the first page: at most nine buttons, or all of them when there are fewer.
        if (ziS.Length >= 9)
        {
            CreateZiButton(0, 9);
        }
        else
        {
            CreateZiButton(0, ziS.Length);
        }
    }

    // Start is called before the first frame update
    void Start()
    {

        next_UI.GetComponent<Button>().onClick.AddListener(() =>
        {
            ClickNext();
        });
    }

    // Update is called once per frame
    void Update()
    {
        // The frameCount check keeps an unloaded player, whose count is 0, from matching frame -1.
        if (mpm.player.frameCount != 0 && mpm.player.frame == (long)mpm.player.frameCount - 1)
        {
            // With three entries, the intro video rz.mp4 starts again only after all three have
            // been played at least once; otherwise playback stops on the last frame and the play
            // icon returns.
            if (names.Count == videoS.Length)
            {
                Debug.Log("播放结束" + mpm.player.frameCount);
                names.Clear();
                VideoName = "认字";
                mpm.oldVideoPath = "";
                mpm.PlayVideoByVideoPathLocal(Application.streamingAssetsPath + "/rz.mp4");
                return;
            }
            else
            {
                mpm.player.Stop();
                play.GetComponent<Image>().sprite = Resources.Load<Sprite>("play");
            }
        }
    }
    #endregion

    public void LoadAllClips()
    {
        // Must run before any full-screen clip is requested, since FullFunction and the button
        // handlers read clips from ab.
        ab = AssetBundle.LoadFromFile(Config.GetLocationResourceJie + path.Replace("|", "/") + "/RenZi/" + "clips");
    }


    /// <summary>
    /// 全屏
    /// </summary>
    public void FullFunction()
    { 
     
        mpm.player.Pause();

        play.GetComponent<Image>().sprite = Resources.Load<Sprite>("play");

        // Before any entry is chosen, or while the intro is the current video, the first entry's
        // picture is shown and no clip is played.
        if (VideoName == ""||VideoName=="认字")
        {
            GetCaiTu(videoS[0] + "IconC", videoS[0]);
        }
        else
        {
            full_UI.GetComponent<AudioSource>().clip = ab.LoadAsset<AudioClip>( VideoName + "Clip");
            GetCaiTu(VideoName + "IconC", VideoName);
        }
     
        // The button list is moved into the full-screen view so the same buttons work there;
        // BackPlay moves it back under List_P.
        list_UI.SetParent(full_UI.transform);
    
        full_UI.SetActive(true);

        if (VideoName == "" || VideoName == "认字")
        {
            
        }
        else
        {
            full_UI.GetComponent<AudioSource>().Play();
        }
        
        
    }


    public void GetZi()
    {
        string zipath = Path.Combine(Config.GetLocationResourceJie, path.Replace("|", "/") + "/RenZi/", "ZiData.txt");
        string viopath = Path.Combine(Config.GetLocationResourceJie, path.Replace("|", "/") + "/RenZi/", "VideoData.txt");
        FileInfo ziFile = new FileInfo(zipath);
        FileInfo videoFile = new FileInfo(viopath);
        string ziText = "";
        string videoText = "";
        if (ziFile.Exists && videoFile.Exists)
        {
            StreamReader ziReader = new StreamReader(zipath);
            StreamReader videoReader = new StreamReader(viopath);
            ziText = ziReader.ReadToEnd();
            videoText = videoReader.ReadToEnd();
            // Entries are split on '|', so both files must list the same number of entries in the
            // same order, or a button index can run past videoS.
            ziS = ziText.Split('|');
            videoS = videoText.Split('|');
            ziReader.Close();
            videoReader.Close();
        }
    }

    public void CreateZiButton(int index, int length)
    {
        // next_UI is moved out of list_UI before the clear below, which would otherwise destroy it
        // together with the old buttons.
        next_UI.SetParent(transform);
        ClearObjsInCreator(list_UI.gameObject);
        for (int i = index; i < length; i++)
        {
            // The label is the first character of each entry, so an empty entry, such as one from
            // a trailing '|', makes Substring throw.
            string zi = ziS[i].Substring(0, 1);
            GameObject ziObj = Instantiate(Prefab_Zi, list_UI);
            ziObj.name = zi;
            ziObj.transform.GetChild(0).GetComponent<Text>().text = zi;

            // Copying i gives each listener its own index, since the loop variable is shared by
            // all the lambdas.
            int ziIndex = i;
            ziObj.GetComponent<Button>().onClick.AddListener(() =>
            {
                if (full_UI.activeSelf)
                {
                    // If the picture already belongs to this entry (either variant), only its clip
                    // is replayed; otherwise the clip plays and the IconC picture is loaded.
                    if (CaiTu.sprite.name == videoS[ziIndex] + "IconC" || CaiTu.sprite.name == videoS[ziIndex] + "IconH")
                    {
                        full_UI.GetComponent<AudioSource>().clip = ab.LoadAsset<AudioClip>( videoS[ziIndex] + "Clip");
                        full_UI.GetComponent<AudioSource>().Play();
                    }
                    else
                    {
                        full_UI.GetComponent<AudioSource>().clip = ab.LoadAsset<AudioClip>(videoS[ziIndex] + "Clip");
                        full_UI.GetComponent<AudioSource>().Play();

                        GetCaiTu(videoS[ziIndex] + "IconC", videoS[ziIndex]);
                    }

                }
                else
                {
                    PlayVideo(videoS[ziIndex]);
                }
              

            });

        }

        // The arrow is added as the last child of list_UI only when there is more than one page.
        if (ziS.Length > 9)
        {
            next_UI.SetParent(list_UI);
            next_UI.gameObject.SetActive(true);
        }


    }

    public void ClickNext()
    {
        // For 20 entries, count is 2 and remainder 2: pages start at 0, 9 and 18, and the arrow
        // turns left on page 2, which shows entries 18 to 19. For 18 entries, remainder is 0, so
        // the arrow turns left on page 1.
        int count = ziS.Length / 9;
        int remainder = ziS.Length % 9;
        print(string.Format("至少有{0}页,余数{1}", count, remainder));
        if (next_UI.GetComponent<Image>().sprite.name == "right")
        {
            index_Ye++;
            if (index_Ye == count || (remainder == 0 && index_Ye == count - 1))
            {
                next_UI.GetComponent<Image>().sprite = Resources.Load<Sprite>("left");
                CreateZiButton(index_Ye * 9, ziS.Length);
            }
            else
            {
                CreateZiButton(index_Ye * 9, (index_Ye + 1) * 9);
            }
        }
        else
        {
            // Going back resets the arrow to right on page 0, which always asks for entries 0 to
            // 8.
            index_Ye--;

            if (index_Ye == 0)
            {
                next_UI.GetComponent<Image>().sprite = Resources.Load<Sprite>("right");
                CreateZiButton(0, 9);
            }
            else
            {
                CreateZiButton(index_Ye * 9, (index_Ye + 1) * 9);
            }
        }
    }

    #region"视频操作"
    public void PlayVideo(string str)
    {
        isFirst = true;
        play.GetComponent<Image>().sprite = Resources.Load<Sprite>("pause");
        // The file is checked under the full resource path, and the player is given the path
        // relative to it.
        if (System.IO.File.Exists(Config.GetLocationResourceJie + path.Replace("|", "/") + "/RenZi/" + str + ".mp4"))
        {
            mpm.PlayVideoByVideoPath(path.Replace("|", "/") + "/RenZi/" + str + ".mp4");
            VideoName = str;
            if (!names.Contains(VideoName))
            {
                names.Add(VideoName);
            }
        }
        else
        {
            Alert.instance.ShowAlert2("文件丢失，请重新进入");
        }
    }

    /// <summary>
    /// 获取彩图
    /// </summary>
    /// <param name="str"></param>
    /// <param name="name"></param>
    public void GetCaiTu(string str, string name)
    {
        // Both the IconC and IconH pictures must exist for the base name, even though only the one
        // named str is loaded.
        if (System.IO.File.Exists(Config.GetLocationResourceJie + path.Replace("|", "/") + "/RenZi/" + name + "IconC.png") && System.IO.File.Exists(Config.GetLocationResourceJie + path.Replace("|", "/") + "/RenZi/" + name + "IconH.png"))
        {
            FileCtrl file = new FileCtrl(Config.GetLocationResourceJie + path.Replace("|", "/") + "/RenZi/", str + ".png");
            byte[] bytes = file.Read();//读取图片到byte[]
            file.Close();
            //通过 LoadImage() 方法，将图片字节流加载到一个空的Texture2D中。
            //当然此时如果图片尺寸大于Texture2D采用的尺寸时，该Texture2D会自行适应大小。
            Texture2D tex = new Texture2D(0, 0);
            tex.LoadImage(bytes);
            Sprite newSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            CaiTu.sprite = newSprite;
            // The sprite is named after the loaded file so ClickResetButton and the button
            // handlers can tell which picture is shown.
            CaiTu.sprite.name = str;

            newSprite = null;
            tex = null;
            // Drops references to the replaced picture so unused textures can be freed.
            Resources.UnloadUnusedAssets();
        }
        else
        {
            Alert.instance.ShowAlert2("文件丢失，请重新进入");
        }
    }

    public void Mute()
    {
        if (mute.GetComponent<Image>().sprite.name == "sound")
        {
            mute.GetComponent<Image>().sprite = Resources.Load<Sprite>("mute");
            mpm.GetComponent<AudioSource>().volume = 0f;
        }
        else
        {
            mute.GetComponent<Image>().sprite = Resources.Load<Sprite>("sound");
            mpm.GetComponent<AudioSource>().volume = 1f;
        }
    }

    public void ClickPlayButton()
    {
        // The first press plays entry 0; later presses toggle pause and play according to the
        // icon.
        if (!isFirst)
        {
            isFirst = true;
            PlayVideo(videoS[0]);
            play.GetComponent<Image>().sprite = Resources.Load<Sprite>("pause");
        }
        else
        {
            if (play.GetComponent<Image>().sprite.name == "play")
            {
                play.GetComponent<Image>().sprite = Resources.Load<Sprite>("pause");
                mpm.player.Play();
            }
            else
            {
                play.GetComponent<Image>().sprite = Resources.Load<Sprite>("play");
                mpm.player.Pause();
            }
        }
    }

    public void ClickResetButton()
    {
        if (CaiTu.sprite.name.Contains("IconC"))
        {
            print("1" + CaiTu.sprite.name.Replace("IconC", "IconH"));

            // Swaps between the two picture variants; "abcIconC" loads "abcIconH", and removing
            // the last five characters recovers the base name "abc".
            GetCaiTu(CaiTu.sprite.name.Replace("IconC", "IconH"), CaiTu.sprite.name.Remove(CaiTu.sprite.name.Length - 5));
        }
        else
        {
            print("2" + CaiTu.sprite.name.Replace("IconH", "IconC"));

            GetCaiTu(CaiTu.sprite.name.Replace("IconH", "IconC"), CaiTu.sprite.name.Remove(CaiTu.sprite.name.Length - 5));
        }
    }
    #endregion
    public void Back()
    {
        if (ab != null)
        {
            ab.Unload(true);
        }
        VideoName = "";
        names.Clear();
        mpm.oldVideoPath = "";
        mpm.isClick = true;
        mpm.player.targetTexture = null;
        mpm.MovieScreen.texture = null;
        mpm.render = null;

        if (mpm.MovieScreen_FULL != null) mpm.MovieScreen_FULL.texture = null;



        // Background music resumes only when the mute control shows sound2.
        if (mute_UI.sprite.name == "sound2")
        {
            bgm.Play();
        }

        mpm.player.Stop();
        mpm.MovieScreen.gameObject.SetActive(false);
        mpm.gameObject.SetActive(false);
        Resources.UnloadUnusedAssets();

        if (Directory.Exists(Config.GetLocationResourceJie + path.Replace("|", "/") + "/RenZi"))
        {
            // Recursively deletes the unpacked RenZi folder, so returning to this content requires
            // its files to be in place again.
            Directory.CreateDirectory(Config.GetLocationResourceJie + path.Replace("|", "/") + "/RenZi").Delete(true);
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// 全文播放后退出来
    /// </summary>
    public void BackPlay()
    {
        full_UI.GetComponent<AudioSource>().Stop();
        full_UI.GetComponent<AudioSource>().clip = null;

        // CaiTu is cleared so the next full-screen entry loads a fresh picture.
        CaiTu.sprite = null;

        Resources.UnloadUnusedAssets();

        list_UI.SetParent(List_P);

        full_UI.SetActive(false);
    }

    public void ClearObjsInCreator(GameObject obj)
    {
        //清除所有子级物体
        for (int i = obj.transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(obj.transform.GetChild(i).gameObject);
        }
    }

    private void OnDestroy()
    {
    }
}
