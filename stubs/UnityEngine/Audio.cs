// Stand-in for the Unity engine: AudioSource and AudioClip. Clips are art and are not here: a source keeps what it is told to play.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length = 1;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop, mute, playOnAwake;
		public float volume = 1, pitch = 1, time;
		public int priority = 128;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = clip != null; time = 0; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
	}
}
