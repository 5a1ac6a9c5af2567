/*
 * Each frame checks the sibling VideoPlayer; once it is past frame 1, pauses it and removes this
 * component, so the check runs until then only.
 */
using UnityEngine;

public class VideoStop : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (GetComponent<UnityEngine.Video.VideoPlayer>().frame > 1)
        {
            GetComponent<UnityEngine.Video.VideoPlayer>().Pause();
            DestroyImmediate(this);
        }
    }
}
