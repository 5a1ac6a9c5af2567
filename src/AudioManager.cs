/*
 * Plays clips through the AudioSource this object must have. Play also starts a coroutine that
 * runs an optional callback after a delay equal to the clip's length. Play2 uses a second source
 * assigned in the inspector and schedules nothing.
 */
using System.Collections;
using UnityEngine;

//音频管理
[RequireComponent(typeof(AudioSource))]
public class AudioManager : MonoBehaviour
{
    //音频源
    private AudioSource audioSource;

    /// <summary>
    /// Fetches the required AudioSource on first access and caches it in the backing field.
    /// </summary>
    private AudioSource AudioSource
    {
        get
        {
            if (audioSource == null)
            {
                audioSource = GetComponent<AudioSource>();
            }
            return audioSource;
        }
    }

    //音频状态负责判断
    private bool AudioState
    {
        get
        {
            return audioSource.isPlaying;
        }
    }

    //委托
    public delegate void AudioCallBack();

    private IEnumerator DelayCallback(float time, AudioCallBack callback)
    {
        yield return new WaitForSeconds(time);
        callback?.Invoke();
    }

    /// <summary>
    /// 播放音频-单点，声音只能从一个地方发出
    /// </summary>
    /// <param name="clip">音频文件</param>
    /// <param name="callback">回调函数</param>
    public void Play(AudioClip clip, AudioCallBack callback = null)
    {
        AudioSource.clip = clip;
        AudioSource.Play();
        // Earlier coroutines are not stopped, so playing a new clip before the last one ends lets
        // the older callback fire during the newer clip.
        StartCoroutine(DelayCallback(AudioSource.clip.length, callback));
    }

    public AudioSource audioSource2;

    public void Play2(AudioClip clip)
    {
        audioSource2.clip = clip;
        audioSource2.Play();
    }
}
