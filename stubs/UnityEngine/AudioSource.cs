// Stand-in for the Unity engine (UnityEngine): plain, headless; an AudioSource keeps its settings and follows a clip's play time by the game clock, no sound.
namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		bool bPlaying;
		float fStart;

		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public AudioClip clip { get; set; }
		public bool playOnAwake { get; set; } = true;

		public void Play() => PlayDelayed(0f);

		public void PlayDelayed(float _delay)
		{
			bPlaying = true;
			fStart = Time.time + _delay;
		}

		public void Stop() => bPlaying = false;

		float fElapsed => Time.time - fStart;

		public bool isPlaying => bPlaying && clip != null && (loop || fElapsed < clip.length);

		public float time
		{
			get
			{
				if (!isPlaying || fElapsed <= 0f || clip.length <= 0f) return 0f;
				return loop ? fElapsed % clip.length : fElapsed;
			}
		}
	}

	// A blank placeholder clip.
	public sealed class AudioClip : Object
	{
		public AudioClip(float _length = 1f) { length = _length; }

		public float length { get; }
	}
}
