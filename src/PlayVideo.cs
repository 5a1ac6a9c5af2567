/*
 * Plays player whenever this object is enabled and pauses it on disable, so playback resumes from
 * the same frame.
 */
using UnityEngine;
using UnityEngine.Video;

public class PlayVideo : MonoBehaviour {

    public VideoPlayer player;

    void Awake()
    {
        
    }

    void OnEnable()
    {
        player.Play();
        
    }

    void OnDisable()
    {
        player.Pause();
    }

 

    void Start()
    {
        
    }

    void Update()
    {

       
    }
}
