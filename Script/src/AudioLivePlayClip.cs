/*
 * Plays the clip named in AudioClipName through AudioLive's queued, throttled effect playback
 * whenever PlayClip is called.
 */
using UnityEngine;

public class AudioLivePlayClip : MonoBehaviour
{
    public string AudioClipName;

    public void PlayClip()
    {
        AudioLive.PlayClip(AudioClipName);
    }
}
