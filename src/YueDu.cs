/*
 * Plays reading videos for one book. OnEnable converts the third '|'-separated part of path
 * through ChineseAndPinyin.Get into str, which selects the fast (K) and slow (M) video files.
 * Update watches for the last frame: the end of a K or M video leads to the local yd.mp4, and the
 * end of any other video returns to the yuSu_UI menu. Back releases the player's textures, resumes
 * music when the mute icon shows sound2, deletes the YueDu folder and hides this object.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class YueDu : MonoBehaviour
{
    public MoviePlayerManager mpm;

    public string path;

    public AudioSource bgm;

    public GameObject yuSu_UI;

    public bool m;
    public bool k;

    public string str;

    public Image mute_UI;

    private void OnEnable()
    {
        // path must have at least three '|'-separated parts, or the index throws.
        str = ChineseAndPinyin.Get(path.Split('|')[2]);
        m = false;
        k = false;
        bgm.Stop();

        yuSu_UI.SetActive(true);
    }
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

        // m and k mark a K or M video in progress; the return keeps the shared end-of-video check
        // below from also running on that frame.
        if (m || k)
        {
            if (mpm.player.frame == (long)mpm.player.frameCount - 1 && mpm.player.frame != 0)
            {
                Debug.Log("播放结束" + mpm.player.frameCount);
                m = false;
                k = false;
                mpm.PlayVideoByVideoPathLocal(Application.streamingAssetsPath + "/yd.mp4");
                return;
            }
        }

        // With both flags cleared, reaching the last frame means yd.mp4 or another video has
        // ended, so the menu comes back.
        if (mpm.player.frame == (long)mpm.player.frameCount - 1 && mpm.player.frame != 0)
        {
            BackToLast();
        }
    
    }

    public void PlayVideoKuai()
    {
        mpm.PlayVideoByVideoPath(path.Replace("|", "/") + "/YueDu/" + str + "K.mp4");
        k = true;
    }
    public void PlayVideoMan()
    {
        mpm.PlayVideoByVideoPath(path.Replace("|", "/") + "/YueDu/" + str + "M.mp4");
        m = true;
    }

    public IEnumerator Wait()
    {
        // A zero-second wait still yields one frame, so this polls once per frame, starting a new
        // coroutine each time, until the player has shown a frame.
        yield return new WaitForSeconds(0f);

        if (mpm.player.frame >= 1)
        {
            GameObject.Find("Wait").transform.GetChild(0).gameObject.SetActive(false);
        }
        else
        {
            StartCoroutine(Wait());
        }




    }

    public void BackToLast()
    {
        mpm.player.Stop();
        yuSu_UI.SetActive(true);
        mpm.MovieScreen.gameObject.SetActive(false);

        mpm.player.targetTexture = null;
        mpm.MovieScreen.texture = null;
        mpm.render = null;
        mpm.oldVideoPath = "";
        // New render textures are created after the old references are cleared, so the next video
        // has a target to draw into.
        mpm.CreateRenderTextures();

    }


    public void Back()
    {

        mpm.oldVideoPath = "";
        mpm.isClick = true;
        mpm.player.targetTexture = null;
        mpm.MovieScreen.texture = null;
        mpm.render = null;

        if (mpm.MovieScreen_FULL != null) mpm.MovieScreen_FULL.texture = null;

        Resources.UnloadUnusedAssets();

        if (mute_UI.sprite.name == "sound2")
        {
            bgm.Play();
        }

        mpm.player.Stop();
        mpm.MovieScreen.gameObject.SetActive(false);
        mpm.gameObject.SetActive(false);

        if (Directory.Exists(Config.GetLocationResourceJie + path.Replace("|", "/") + "/YueDu"))
        {
            // Recursively removes the YueDu folder under the book path.
            Directory.CreateDirectory(Config.GetLocationResourceJie + path.Replace("|", "/") + "/YueDu").Delete(true);
        }

        gameObject.SetActive(false);
    }
}
