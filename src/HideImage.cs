/*
 * Configures the app at launch and shows a splash screen. Awake sets logging, sleep, orientation,
 * canvas scaling and frame rate. Start fades this image and its first two children to opaque white
 * over 2 s, and Update swaps to main_UI once this image's fade stops.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HideImage : MonoBehaviour
{
    public GameObject main_UI;
    private Tweener fadeTween;

    private void Awake()
    {
        Debug.unityLogger.logEnabled = true;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Screen.orientation = ScreenOrientation.Portrait;
        // The ratio is the long side over the short side. For example, 1920x1080 gives about 1.78
        // and matches width only, while 4:3 gives 1.33 and matches 0.4 toward height.
        float aspect = Screen.width > Screen.height ? (float)Screen.width / (float)Screen.height : (float)Screen.height / (float)Screen.width;
        if (aspect < 1.4f)
        {
            transform.parent.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1080f, 1920f);
            transform.parent.GetComponent<CanvasScaler>().matchWidthOrHeight = 0.4f;
        }
        else
        {
            transform.parent.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1080f, 1920f);
            transform.parent.GetComponent<CanvasScaler>().matchWidthOrHeight = 0f;
        }
        SMSManager.Instance.Tips();
        Application.targetFrameRate = 30;
    }

    private void Start()
    {
        fadeTween = GetComponent<Image>().DOColor(new Color(1f, 1f, 1f, 1f), 2f);
        transform.GetChild(0).GetComponent<Image>().DOColor(new Color(1f, 1f, 1f, 1f), 2f);
        transform.GetChild(1).GetComponent<Image>().DOColor(new Color(1f, 1f, 1f, 1f), 2f);
    }

    private void Update()
    {
        if (!fadeTween.IsPlaying())
        {
            main_UI.SetActive(true);
            gameObject.SetActive(false);
        }
    }
}
