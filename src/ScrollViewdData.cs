/*
 * On every scroll change, sets Config.index to the page whose centerNai lies within 160 units of
 * centerWai; DownloadCentre reads that value as the current tao.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollViewdData : MonoBehaviour
{
    public GameObject Content;
    private float oldY;
    public static int index;
    public GameObject centerWai;

    private void Start()
    {
        GetComponent<ScrollRect>().onValueChanged.AddListener((Vector2 v2) =>
        {
            for (int i = 0; i < Content.transform.childCount; i++)
            {
                GetIndex(centerWai.transform.position, Content.transform.GetChild(i).GetComponent<CurrentBookTao>().centerNai.transform.position, i);
            }
        });
    }

    private void Update()
    {
    }

    public void GetIndex(Vector3 centerWaiPosition, Vector3 centerNaiPosition, int i)
    {
        // If several pages are that close, the last one wins, and if none are, Config.index keeps
        // its old value.
        if (Vector3.Distance(centerWaiPosition, centerNaiPosition) < 160f)
        {
            Config.index = i;
        }
    }
}
