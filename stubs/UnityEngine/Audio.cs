// Stand-ins for UnityEngine.AudioSource and AudioClip: state only, no sound. A source plays from Play until
// Stop/Pause, or until its clip's length has run out in real time unless it loops. A blank clip (every clip
// here: there are no sound files) has length 0, so it ends at once unless looping.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal float seconds;
		internal AudioClip() { }
		public float length => seconds;
	}

	public class AudioSource : Behaviour
	{
		bool playing;
		float started, oneShotEnd;
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;

		public bool isPlaying
		{
			get
			{
				float now = Time.realtimeSinceStartup;
				return now < oneShotEnd || playing && clip && (loop || now - started < clip.length);
			}
		}
		public void Play() { playing = true; started = Time.realtimeSinceStartup; }
		public void Pause() => playing = false;
		public void Stop() { playing = false; oneShotEnd = 0f; }
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			if (clip) oneShotEnd = Mathf.Max(oneShotEnd, Time.realtimeSinceStartup + clip.length);
		}
	}
}
