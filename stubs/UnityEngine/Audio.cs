// Stand-in for the Unity engine (not the real engine): audio sources and clips. Nothing is heard;
// a playing source only counts its time, and the frame loop stops it when its clip has played.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		// Not in Unity (there clips are assets or made with AudioClip.Create)
		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}

		public float length { get; private set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float pitch { get; set; } = 1f;
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public float time { get; set; }
		public bool isPlaying { get; private set; }

		// Starts the clip from the beginning; without a clip or while disabled nothing plays
		public void Play()
		{
			if (clip == null || !isActiveAndEnabled) return;
			time = 0f;
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
			time = 0f;
		}

		// Audio runs in real (unscaled) time, faster or slower with the pitch
		internal void Step(float DeltaTime)
		{
			if (!isPlaying) return;
			if (clip == null || !isActiveAndEnabled)
			{
				Stop();
				return;
			}
			time += DeltaTime * System.Math.Abs(pitch);
			if (time >= clip.length)
			{
				if (loop && clip.length > 0f) time %= clip.length;
				else Stop();
			}
		}
	}
}
