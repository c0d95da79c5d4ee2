using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	public static SoundManager Instance;

	public enum SoundList { RightMove, LeftMove, BikeUnlock, SirenStinger, SirenWail, SirenYelp }

	// Every clip the scene can play, found by name
	public List<AudioClip> Clips = new List<AudioClip>();
	// Plays the SoundList sounds; the manager's own source when not set
	public AudioSource SelfAudioSource;

	void Awake ()
	{
		Instance = (Instance == null) ? this : Instance;
		if (SelfAudioSource == null)
		{
			SelfAudioSource = GetComponent<AudioSource>();
		}
		if (SelfAudioSource == null)
		{
			SelfAudioSource = gameObject.AddComponent<AudioSource>();
		}
	}

	/// <summary>
	/// Plays the clip named like the sound on the manager's source (replacing what it played).
	/// </summary>
	public void PlaySound (SoundList Sound, float Volume = 1f, float Pitch = 1f, bool Loop = false)
	{
		AudioClip Clip = GetClip (Sound.ToString());
		if (Clip == null)
		{
			return;
		}
		SelfAudioSource.clip = Clip;
		SelfAudioSource.volume = Volume;
		SelfAudioSource.pitch = Pitch;
		SelfAudioSource.loop = Loop;
		SelfAudioSource.Play();
	}

	// Plays a clip at an offset from a transform, following it
	public void PlayOneShot (string ClipName, Transform Parent, Vector3 Offset, float Pitch, float Volume)
	{
		GameObject SoundObject = CreateOneShot (ClipName, Pitch, Volume);
		if (SoundObject == null)
		{
			return;
		}
		SoundObject.transform.SetParent (Parent);
		SoundObject.transform.localPosition = Offset;
		SoundObject.GetComponent<AudioSource>().Play();
	}

	// Plays a clip at a world position
	public void PlayOneShot (string ClipName, Vector3 Position, float Pitch, float Volume)
	{
		GameObject SoundObject = CreateOneShot (ClipName, Pitch, Volume);
		if (SoundObject == null)
		{
			return;
		}
		SoundObject.transform.position = Position;
		SoundObject.GetComponent<AudioSource>().Play();
	}

	/// <summary>
	/// A new object with a source set up for the clip, destroyed once the clip has played.
	/// Null when no clip has that name.
	/// </summary>
	GameObject CreateOneShot (string ClipName, float Pitch, float Volume)
	{
		AudioClip Clip = GetClip (ClipName);
		if (Clip == null)
		{
			return null;
		}
		GameObject SoundObject = new GameObject ("OneShot_" + ClipName);
		AudioSource Source = SoundObject.AddComponent<AudioSource>();
		Source.clip = Clip;
		Source.pitch = Pitch;
		Source.volume = Volume;
		Object.Destroy (SoundObject, Clip.length);
		return SoundObject;
	}

	AudioClip GetClip (string ClipName)
	{
		for (int i = 0; i < Clips.Count; i++)
		{
			if (Clips[i] != null && Clips[i].name == ClipName)
			{
				return Clips[i];
			}
		}
		return null;
	}
}
