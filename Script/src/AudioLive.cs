/*
 * Central audio player: Awake adds an AudioListener and four AudioSources to this GameObject, and
 * static members drive background music, effects and voice through the singleton instance. Clip
 * names resolve through GetAudioClip, which caches ResourceDB results in clips until UnloadClip or
 * UnloadClips removes them. Start applies saved mute flags and volumes, then launches
 * OneShotSound, which drains queued effect names and throttles repeats of one clip. The effect and
 * voice volume setters push values to every registered source. The static members read fields set
 * in Awake, so they need the instance to have run Awake first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AudioLive : MonoSingleton<AudioLive>
{
    /// <summary>
    /// Filled only by ResourceDB hits in GetAudioClip; once an entry is removed, the next request
    /// for that name loads it again.
    /// </summary>
    private Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

    private AudioSource bgMusicSource;
    private AudioSource fxMusicSource;     // fx sound 1
    private AudioSource fxVoiceSource;     // fx sound 2
    /// <summary>
    /// Sources that follow fxVolume: fxMusicSource from Awake plus any passed to
    /// RegisterAudioSource.
    /// </summary>
    private List<AudioSource> fxMusicSourceList = new List<AudioSource>();      // sfx source
    /// <summary>
    /// Sources that follow voiceVolume: fxVoiceSource from Awake plus any passed to
    /// RegisterVoiceSource.
    /// </summary>
    private List<AudioSource> fxVoiceSourceList = new List<AudioSource>();      // voice source

    private AudioSource fxLoopSource;

    public static AudioSource SfxSource { get { return instance.fxMusicSource; } }
    public static AudioSource VoiceSource { get { return instance.fxVoiceSource; } }
    /// <summary>
    /// The mute flags are static state; each setter copies its flag onto the matching built-in
    /// source only, not onto registered sources.
    /// </summary>
    private static bool _isBgmMute = false;
    private static bool _isSfxMute = false;
    private static bool _isVoiceMute = false;
    /// <summary>
    /// When true, UnloadClip and UnloadClips return at once.
    /// </summary>
    private static bool quit;

    /// <summary>
    /// Stored volumes, applied to sources on registration and, for background music, again whenever
    /// a new track starts.
    /// </summary>
    private float fxVoiceVolume = 1f;
    private float fxMusicVolume = 1f;
    private float bgMusicVolume = 1f;

    /// <summary>
    /// Clip names queued by PlayClip with q true; OneShotSound removes at most one per fixed-update
    /// step.
    /// </summary>
    private Queue<string> playOneShotSounds = new Queue<string>();

    /// <summary>
    /// Pauses or resumes all audio through the global AudioListener.pause flag instead of muting
    /// single sources; the value is not saved by this class.
    /// </summary>
    public bool mute
    {
        get
        {
            return AudioListener.pause;
        }

        set
        {
            AudioListener.pause = value;
        }
    }

    public static bool muteBgm
    {
        get
        {
            return _isBgmMute;
        }

        set
        {
            _isBgmMute = value;
            instance.bgMusicSource.mute = _isBgmMute;
        }
    }

    public static bool muteSfx
    {
        get
        {
            return _isSfxMute;
        }

        set
        {
            _isSfxMute = value;
            instance.fxMusicSource.mute = _isSfxMute;
        }
    }

    public static bool muteVoice
    {
        get
        {
            return _isVoiceMute;
        }

        set
        {
            _isVoiceMute = value;
            instance.fxVoiceSource.mute = _isVoiceMute;
        }
    }

    public static float masterVolume
    {
        get { return AudioListener.volume; }
        set
        {
            // Out-of-range input is clamped, e.g. 1.5 becomes 1 and -0.2 becomes 0.
            AudioListener.volume = Mathf.Clamp01(value);
        }
    }

    public static float bgmVolume
    {
        get
        {
            return instance.bgMusicVolume;
        }

        set
        {
            // Only the background source is touched here; a fade already running keeps writing its
            // own volume each frame until it ends.
            instance.bgMusicVolume = value;
            instance.bgMusicSource.volume = value;
        }
    }

    public static float fxVolume
    {
        get
        {
            return instance.fxMusicVolume;
        }

        set
        {
            instance.fxMusicVolume = value;
            instance.fxMusicSource.volume = value;
            // fxMusicSource is also in fxMusicSourceList, so this sets it again along with every
            // registered source.
            instance.ApplyFxMusicVolume();
        }
    }

    public static float voiceVolume
    {
        get
        {
            return instance.fxVoiceVolume;
        }

        set
        {
            instance.fxVoiceVolume = value;
            instance.fxVoiceSource.volume = value;
            instance.ApplyVoiceVolume();
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // Unity expects a single active AudioListener in a scene, and this object supplies one.
        this.gameObject.AddComponent<AudioListener>();

        // Each source plays independently, so music, effects and voice can overlap and be stopped
        // or muted separately.
        fxMusicSource = this.gameObject.AddComponent<AudioSource>();
        fxVoiceSource = this.gameObject.AddComponent<AudioSource>();
        bgMusicSource = this.gameObject.AddComponent<AudioSource>();
        fxLoopSource = this.gameObject.AddComponent<AudioSource>();

        bgMusicSource.playOnAwake = false;
        fxVoiceSource.playOnAwake = false;
        fxMusicSource.playOnAwake = false;
        fxLoopSource.playOnAwake = false;

        // Seeding the lists with the built-in sources lets ApplyFxMusicVolume and ApplyVoiceVolume
        // cover them too.
        fxMusicSourceList.Add(fxMusicSource);
        fxVoiceSourceList.Add(fxVoiceSource);
    }


    private void Start()
    {
        // Defaults are set first and then overwritten by saved values; the fallbacks apply when
        // nothing is saved, e.g. background 0.4 and effects and voice 0.5.
        masterVolume = 1f;
        bgmVolume = 1;
        fxVolume = 1;
        muteBgm = ExtendPlayerPrefs.GetBool("bgm", false);
        muteSfx = ExtendPlayerPrefs.GetBool("sfx", false);
        muteVoice = ExtendPlayerPrefs.GetBool("voice", false);
        bgmVolume = ExtendPlayerPrefs.GetFloat("bgm_vol", 0.4f);
        fxVolume = ExtendPlayerPrefs.GetFloat("sfx_vol", 0.5f);
        voiceVolume = ExtendPlayerPrefs.GetFloat("voice_vol", 0.5f);

        // Runs for the object's lifetime; PlayClip with q true only enqueues, so queued clips play
        // only while this coroutine runs.
        StartCoroutine(this.OneShotSound());
    }

    /// <summary>	
    /// register fxMusic audioSource
    /// </summary>
    public void RegisterAudioSource(AudioSource audioSource)
    {
        // The source takes the current effect volume at once; registering it twice adds two
        // entries, and RemoveAudioSource removes one per call.
        fxMusicSourceList.Add(audioSource);
        audioSource.volume = fxMusicVolume;
    }
    /// <summary>
    /// remove fxMusic audioSource
    /// </summary>
    public void RemoveAudioSource(AudioSource audioSource)
    {
        // A source destroyed while still listed is still visited by ApplyFxMusicVolume, so remove
        // it before destroying it.
        fxMusicSourceList.Remove(audioSource);
    }
    private void ApplyFxMusicVolume()
    {
        foreach (AudioSource source in fxMusicSourceList)
        {
            source.volume = fxMusicVolume;
        }
    }

    /// <summary>
    /// register voice audioSource
    /// </summary>
    public void RegisterVoiceSource(AudioSource audioSource)
    {
        fxVoiceSourceList.Add(audioSource);
        audioSource.volume = fxVoiceVolume;
    }
    /// <summary>
    /// remove voice audioSource
    /// </summary>
    public void RemoveVoiceSource(AudioSource audioSource)
    {
        fxVoiceSourceList.Remove(audioSource);
    }
    private void ApplyVoiceVolume()
    {
        foreach (AudioSource source in fxVoiceSourceList)
        {
            source.volume = fxVoiceVolume;
        }
    }

    /// <summary>
    /// Lookup order is cache, then the name bgm_Login loaded from Resources, then ResourceDB; a
    /// miss returns null.
    /// </summary>
    public AudioClip GetAudioClip(string audioClipName)
    {
        // Null or empty names return null without touching the cache.
        if (string.IsNullOrEmpty(audioClipName))
            return null;

        AudioClip audioClip = null;
        if (clips.ContainsKey(audioClipName))
        {
            audioClip = clips[audioClipName];
        }
        else if (audioClipName == "bgm_Login")
        {
            // This clip is not added to clips, so every request for it calls Resources.Load again.
            audioClip = Resources.Load("Sounds/bgm_Login") as AudioClip;
        }
        else
        {
            audioClip = ResourceDB.GetAudioData(audioClipName);

            if (audioClip != null)
            {
                clips.Add(audioClipName, audioClip);
            }
            else
            {
                // The error is logged only once ResourceDB reports its assets loaded, so lookups
                // made earlier return null quietly.
                if (ResourceDB.IsLoadedAssets)
                    A2X.LogError("not in asset bundle : " + audioClipName);
            }
        }

        return audioClip;
    }

    /// <summary>
    /// Usless AudioClip memory unload. 메모리에 등록된 AudioClip을 unload하여 메모리 누수 방지.
    /// </summary>
    /// <param name="clipName">ClipandGami Code</param>
    public static void UnloadClip(string clipName)
    {
        if (quit) return;

        if (instance == null)
            return;

        if (instance.clips.ContainsKey(clipName))
        {
            // Dropping this class's reference lets UnloadUnusedAssets free the clip if nothing
            // else refers to it.
            instance.clips[clipName] = null;
            instance.clips.Remove(clipName);
            Resources.UnloadUnusedAssets();
        }
    }

    // 사용되는 곡이 거의 없기 때문에 모두 unload한다
    public static void UnloadClips()
    {
        if (quit) return;

        if (instance == null)
            return;

        // ToList copies the keys first, because removing entries while enumerating Keys directly
        // would throw.
        foreach (var key in instance.clips.Keys.ToList())
        {
            if (instance.clips[key] != null)
            {
                instance.clips[key] = null;
            }

            instance.clips.Remove(key);
        }

        // Called once after the loop, even when the cache was already empty.
        Resources.UnloadUnusedAssets();
    }

    public static void PlayBgMusic(string audioClipName, string nextClipName)
    {
        PlayBgMusic(instance.GetAudioClip(audioClipName), instance.GetAudioClip(nextClipName));
    }
    public static void PlayBgMusic(AudioClip audioClip, AudioClip nextClip)
    {
        if (audioClip == null)
        {
            A2X.LogWarning("audioClip is null");
            return;
        }

        // The same clip already playing is left alone instead of being restarted.
        if (instance.bgMusicSource.isPlaying && instance.bgMusicSource.clip == audioClip)
            return;

        instance.StartCoroutine(instance.ChangePlayBgMusic(audioClip, nextClip));
    }

    /// <summary>
    /// Plays audioClip once as an intro, then checks each frame; when the intro ends, nextClip
    /// starts and loops.
    /// </summary>
    IEnumerator ChangePlayBgMusic(AudioClip audioClip, AudioClip nextClip)
    {
        instance.bgMusicSource.loop = false;
        instance.bgMusicSource.clip = audioClip;
        instance.bgMusicSource.volume = instance.bgMusicVolume;
        instance.bgMusicSource.Play();

        while (true)
        {
            // A later call replaced the clip, so this coroutine ends without switching to
            // nextClip.
            if (instance.bgMusicSource.clip != audioClip) //if clip is changed
                yield break;

            if (!instance.bgMusicSource.isPlaying)
            {
                instance.bgMusicSource.loop = true;
                instance.bgMusicSource.clip = nextClip;
                instance.bgMusicSource.Play();
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Fade overload: by default the old track fades out over 1 s and the new one fades in over 1
    /// s.
    /// </summary>
    public static void PlayBgMusic(string audioClipName, float inTime = 1f, float outTime = 1f)
    {
        PlayBgMusic(instance.GetAudioClip(audioClipName), inTime, outTime);
    }
    public static void PlayBgMusic(AudioClip audioClip, float inTime = 1f, float outTime = 1f)
    {
        if (audioClip == null)
        {
            A2X.LogWarning("audioClip is null");
            return;
        }

        if (instance.bgMusicSource.isPlaying && instance.bgMusicSource.clip == audioClip)
            return;

        instance.StartCoroutine(instance.ChangePlayBgMusic(audioClip, inTime, outTime));
    }

    public static void StopBgMusic()
    {
        if (instance.bgMusicSource.isPlaying)
        {
            instance.bgMusicSource.Stop();
        }
    }

    /// <summary>
    /// Fades only when something is playing, so the first track skips the fade-out; with both times
    /// at 1 s a switch takes about 2 s.
    /// </summary>
    IEnumerator ChangePlayBgMusic(AudioClip audioClip, float inTime = 0, float outTime = 0)
    {
        if (instance.bgMusicSource.isPlaying)
        {
            yield return StartCoroutine(BgFadeOut(outTime, bgMusicVolume));
        }

        instance.bgMusicSource.loop = true;
        instance.bgMusicSource.clip = audioClip;
        // Full volume here lasts only until BgFadeIn, which runs to its first yield in this same
        // frame and sets the volume to 0.
        instance.bgMusicSource.volume = bgMusicVolume;
        instance.bgMusicSource.Play();
        yield return StartCoroutine(BgFadeIn(inTime, bgMusicVolume));
    }

    /// <summary>
    /// Linear fade toward silence: p is elapsed time over outTime, clamped to 1, e.g. outTime 2 and
    /// 0.5 s elapsed give p 0.25 and volume 0.75 × volume. Playback is not stopped here.
    /// </summary>
    IEnumerator BgFadeOut(float outTime, float volume)
    {
        if (outTime <= 0)
            yield break;

        float p = 0;
        float t = 0;
        while (p < 1f)
        {
            bgMusicSource.volume = Mathf.Lerp(volume, 0f, p);
            p = Mathf.Clamp01((t += Time.deltaTime) / outTime);
            yield return null;
        }
    }

    IEnumerator BgFadeIn(float inTime, float volume)
    {

        // With no fade time, the volume jumps straight to the target.
        if (inTime <= 0)
        {
            bgMusicSource.volume = volume;
            yield break;
        }

        float p = 0;
        float t = 0;

        while (p < 1f)
        {
            // Example: inTime 1 and volume 0.4 give about 0.2 after 0.5 s.
            bgMusicSource.volume = Mathf.Lerp(0, volume, p);
            p = Mathf.Clamp01((t += Time.deltaTime) / inTime);
            yield return null;
        }
    }

    public static void PlayFxMusic(string audioClipName, bool loop = false)
    {
        PlayFxMusic(instance.GetAudioClip(audioClipName), loop);
    }
    /// <summary>
    /// PlayOneShot on the shared effects source lets overlapping effects mix, each using
    /// fxMusicSource's volume and mute.
    /// </summary>
    public static void PlayFxMusic(AudioClip audioClip, bool loop = false)
    {
        instance.fxMusicSource.PlayOneShot(audioClip, 1f);
    }

    public static void StopFxMusic()
    {
        if (instance.fxMusicSource.isPlaying)
        {
            instance.fxMusicSource.Stop();
        }
    }

    /// <summary>
    /// mute true drops the request; q true defers to OneShotSound's throttling, while q false plays
    /// at once without it.
    /// </summary>
    public static void PlayClip(string audioClipName, bool q = true, bool mute = false)
    {
        if (string.IsNullOrEmpty(audioClipName) || mute) return;

        if (q)
            instance.playOneShotSounds.Enqueue(audioClipName);
        else
            instance.fxMusicSource.PlayOneShot(instance.GetAudioClip(audioClipName), 1f);

    }
    /// <summary>
    /// 빠른시간내에 같은 이펙트가 여러번 재생될 가능성이 있을 때 동시에 재생되지 않도록 간격을 조절한다. 
    /// </summary>
    public static void PlayClip(AudioClip audioClip, bool q = true)
    {
        if (audioClip == null) return;

        if (q)
        {
            // Only the name is queued, cut at the first '.', e.g. a clip named hit.wav queues hit,
            // so playback depends on GetAudioClip finding that name.
            string clipName = audioClip.name.Split('.')[0];
            instance.playOneShotSounds.Enqueue(clipName);
        }
        else
            instance.fxMusicSource.PlayOneShot(audioClip, 1f);
    }

    /// <summary>
    /// A name that differs from the last dequeued one plays at once; a repeat plays only if at
    /// least 0.075 s have passed since elapsed was last set, and skipped names are dropped. Example
    /// with elapsed 0: hit at 1.00 plays as new, hit at 1.05 plays and sets elapsed to 1.05, hit at
    /// 1.10 is skipped, hit at 1.13 plays.
    /// </summary>
    IEnumerator OneShotSound()
    {
        float timer = Time.time;
        float elapsed = timer;
        string prevClip = string.Empty;
        string curClip = string.Empty;

        yield return null;
        while (true)
        {
            if (playOneShotSounds.Count > 0)
            {
                timer = Time.time;
                curClip = playOneShotSounds.Dequeue();

                if (curClip != prevClip)
                {
                    fxMusicSource.PlayOneShot(instance.GetAudioClip(curClip), 1f);
                }
                else if (timer - elapsed >= 0.075f)
                {
                    fxMusicSource.PlayOneShot(instance.GetAudioClip(curClip), 1f);
                    elapsed = timer;
                }

                prevClip = curClip;
            }

            yield return new WaitForFixedUpdate();
        }
    }

    public static void PlayVoice(string audioClipName, bool PlayOne = true)
    {
        PlayVoice(instance.GetAudioClip(audioClipName), PlayOne);
    }

    /// <summary>
    /// PlayOne true makes the clip the voice source's main clip, cutting off any other voice unless
    /// the same clip is still playing; false layers it with PlayOneShot.
    /// </summary>
    public static void PlayVoice(AudioClip audioClip, bool PlayOne = true)
    {
        if (PlayOne)
        {
            if (instance.fxVoiceSource.isPlaying && instance.fxVoiceSource.clip == audioClip)
                return;

            instance.fxVoiceSource.loop = false;
            instance.fxVoiceSource.clip = audioClip;
            instance.fxVoiceSource.Play();
        }
        else
        {
            instance.fxVoiceSource.PlayOneShot(audioClip, 1f);
        }
    }



    public static void StopVoice()
    {
        if (instance.fxVoiceSource.isPlaying)
        {
            instance.fxVoiceSource.Stop();
        }
    }
}
