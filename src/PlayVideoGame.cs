/*
 * Stops its video when disabled, and once playback has started it stops the video and deactivates
 * itself on reaching the last frame.
 */
using UnityEngine;
using UnityEngine.Video;

public class PlayVideoGame : MonoBehaviour
{
    public VideoPlayer player;
    void Awake()
    {

    }


    void OnEnable()
    {

    }

    void OnDisable()
    {
        player.Stop();
    }

    // Use this for initialization
    void Start()
    {


    }

    // Update is called once per frame
    void Update()
    {
        if (player.frame != 0)
        {

            // Compares against frameCount - 1 because frames are indexed from 0.
            if (player.frame == (long)player.frameCount - 1)
            {
                player.Stop();
                this.gameObject.SetActive(false);
            }
        }


    }

}
