/*
 * On enable, plays audioC through audioS when b is set and otherwise stops audioS; on disable it
 * stops any sound still playing.
 */
using UnityEngine;

public class PlayVideoPro : MonoBehaviour
{
    public AudioSource audioS;
    public AudioClip audioC;

    public bool b;

    void OnEnable()
    {
        if (b)
        {
            audioS.clip = audioC;
            audioS.Play();
        }
        else
        {
            audioS.Stop();
        }
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    void OnDisable()
    {
        // audioS may already be destroyed during teardown, so it is checked first.
        if (audioS != null)
        {
            if (audioS.isPlaying)
            {
                audioS.Stop();
            }
        }
    }
}
