/*
 * Plays named sounds and keeps one current music track; each sound is an AudioSource on a child
 * found by name. Music volume is the global musicVolume times a per-track factor, reapplied every
 * Update so a changed setting reaches the playing track. FadeOutCurrentMusic detaches the track
 * and lowers it in real time. It leaves the track playing if that track becomes the current music
 * again meanwhile.
 */
using System.Collections;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
	public enum SOUNDEFFECT
	{
		ALL_COINS_COLLECTED,
	};

	public static AudioManager instance = null;

	public float musicVolume = 1.0f; // 0..1
	public float soundVolume = 1.0f; // 0..1

	// the sounds are AudioSources on the child objects named after them
	AudioSource currentMusic = null;
	float currentMusicVolume = 1.0f;

	void Awake()
	{
		// DontDestroyOnLoad only keeps root objects, so the manager first detaches from its
		// parent.
		transform.parent = null;
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void Update()
	{
		// follow the music volume setting
		if (currentMusic)
		{
			currentMusic.volume = musicVolume * currentMusicVolume;
		}
	}

	public void PlayMusic(string name, bool loop, float volume)
	{
		// The 0..1 volume becomes percent: 0.5 gives 50, and PlaySound turns that back into a
		// factor of 0.5.
		PlaySound(name, false, loop, null, true, volume * 100.0f);
	}

	// volume in percent of soundVolume (musicVolume if music)
	public void PlaySound(string name, bool ifNotPlaying = false, bool loop = false, Transform position = null, bool music = false, float volume = 100.0f)
	{
		Transform child = transform.Find(name);
		AudioSource source = child ? child.GetComponent<AudioSource>() : null;
		if (!source)
		{
			Debug.Log("ERROR: AudioManager: PlaySound(): no sound named: " + name);
			return;
		}
		if (ifNotPlaying && source.isPlaying)
		{
			return;
		}
		if (position)
		{
			source.transform.position = position.position;
		}
		source.loop = loop;
		if (music)
		{
			// Starting a different track stops the old one; replaying the same source simply
			// restarts it.
			if (currentMusic && currentMusic != source)
			{
				currentMusic.Stop();
			}
			currentMusic = source;
			currentMusicVolume = volume / 100.0f;
			source.volume = musicVolume * currentMusicVolume;
		}
		else
		{
			source.volume = soundVolume * volume / 100.0f;
		}
		source.Play();
	}

	public void PlaySound(AudioSource source)
	{
		// Plays the source at soundVolume and ignores musicVolume.
		source.volume = soundVolume;
		source.Play();
	}

	public void PlaySoundEffect(SOUNDEFFECT soundEffect, Transform position)
	{
		PlaySound(soundEffect.ToString(), false, false, position);
	}

	public void FadeOutCurrentMusic(float time)
	{
		if (currentMusic)
		{
			AudioSource music = currentMusic;
			currentMusic = null;
			StartCoroutine(FadeOutMusic(music, time));
		}
	}

	// in real time: the game may be paused
	IEnumerator FadeOutMusic(AudioSource source, float time)
	{
		float startVolume = source.volume;
		float endTime = Time.realtimeSinceStartup + time;
		// The loop stops early if the source becomes current again. With time 0 it never runs, and
		// the source stops at once.
		while (source != currentMusic && Time.realtimeSinceStartup < endTime)
		{
			// The fade is linear: from 0.8 over 2 s, with 1 s left, the volume is 0.4.
			source.volume = startVolume * (endTime - Time.realtimeSinceStartup) / time;
			yield return null;
		}
		// not played again meanwhile
		if (source != currentMusic)
		{
			source.volume = 0.0f;
			source.Stop();
		}
	}
}
