// Stand-in for the Unity engine: audio sources keep their state and play silently for the clip's length.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }

		AudioClip() { }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1.0f;
		public bool loop;
		[System.NonSerialized] bool playing;
		[System.NonSerialized] float startTime;

		// the clip runs in real time, so a paused game (timeScale 0) does not hold it
		public bool isPlaying
		{
			get { return playing && clip != null && (loop || Time.unscaledTime - startTime < clip.length); }
		}

		public void Play()
		{
			playing = true;
			startTime = Time.unscaledTime;
		}

		public void Stop() { playing = false; }
	}
}
