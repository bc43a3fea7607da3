// Stand-in for Unity's audio (UnityEngine): sources and clips hold their state; no sound is played.
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = clip != null; }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public void Stop() { isPlaying = false; }
	}
	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}
