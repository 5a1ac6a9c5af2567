/*
 * Each click on this object's Button moves UI_XiaLa up 269 units and sets its x and z to zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class XiaLa : MonoBehaviour
{
    public GameObject UI_XiaLa;
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            float y = UI_XiaLa.GetComponent<RectTransform>().localPosition.y;
            y += 269;
            UI_XiaLa.GetComponent<RectTransform>().localPosition = new Vector3(0, y, 0);
        });
    }

    // Update is called once per frame
    void Update()
    {

    }
}
