/*
 * Opens a game packaged as an asset bundle. On enable, it loads game.scene from the YouXi folder
 * under the book path and adds the scene named scene on top of the current one, with the book city
 * hidden and background music stopped. On disable, Back reverses this: it resumes music if the
 * mute icon shows sound2, unloads the scene and bundle, deletes the YouXi folder and shows the
 * book city again.
 */
using System.IO;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class YouXi : MonoBehaviour
{
    public string path;

    public GameObject wait;

    public GameObject UI_bookcity;
    public AssetBundle ab;

    public AudioSource bgm;
    public Image mute_UI;

    public static bool isYouxi;

    private void OnEnable()
    {
        isYouxi = true;
        // A bundle left from an earlier visit is released before the same file is loaded again.
        if (ab != null)
        {
            ab.Unload(true);
        }
        bgm.Stop();
        ab = AssetBundle.LoadFromFile(Config.GetLocationResourceJie + path.Replace("|", "/") + "/YouXi/" + "game.scene");
        // The bundle must be loaded before this call, because the scene named scene is taken from
        // it.
        SceneManager.LoadScene("scene", LoadSceneMode.Additive);

        UI_bookcity.SetActive(false);
        BookShow.Instance.isOne = true;
    }


    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

        if (Input.GetKeyDown(KeyCode.Space) && ab != null)
        {
            ab.Unload(true);
        }

        // SetActiveScene returns false until the added scene has loaded, so this check runs each
        // frame until the wait indicator can be hidden; it also makes that scene the active one.
        if (wait.transform.GetChild(0).gameObject.activeSelf
            &&
            SceneManager.SetActiveScene(SceneManager.GetSceneByName("scene")))
        {
            wait.transform.GetChild(0).gameObject.SetActive(false);
        }




    }

    private void OnDisable()
    {
        Back();
    }

    public void Back()
    {
        if (mute_UI.sprite.name == "sound2")
        {
            bgm.Play();
        }

        SceneManager.UnloadSceneAsync("scene");

        if (ab != null)
        {
            ab.Unload(true);
        }
        if (Directory.Exists(Config.GetLocationResourceJie + path.Replace("|", "/") + "/YouXi"))
        {
            Directory.CreateDirectory(Config.GetLocationResourceJie + path.Replace("|", "/") + "/YouXi").Delete(true);
        }
        
        UI_bookcity.SetActive(true);
    }

}
