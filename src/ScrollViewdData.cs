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

    public void GetIndex(Vector3 v3_1, Vector3 v3_2, int i)
    {
        if (Vector3.Distance(v3_1, v3_2) < 160f)
        {
            Config.index = i;
        }
    }
}
