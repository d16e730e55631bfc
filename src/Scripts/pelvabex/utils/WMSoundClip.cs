using UnityEngine;

// One sound's clip and the audio source that plays it
public class WMSoundClip
{
	public delegate void SoundCompleteDelegate(params object[] pArgs);

	private AudioClip _clip;
	private AudioSource _source;
	private SoundCompleteDelegate _completionHandler;
	private float _elapsed;
	private bool _playing;

	public bool isMusic;

	public WMSoundClip(AudioClip pClip)
	{
		_clip = pClip;
	}

	public float length { get { return _clip != null ? _clip.length : 0f; } }

	public bool isPlaying { get { return _playing; } }

	public void play(GameObject pHolder, float pVolume, bool pPriority, bool pLoop, float pPitch, bool pMuted)
	{
		if (_source == null)
		{
			_source = pHolder.AddComponent<AudioSource>();
		}

		_source.clip = _clip;
		_source.volume = pVolume;
		_source.priority = pPriority ? 0 : 128;
		_source.loop = pLoop;
		_source.pitch = pPitch;
		_source.mute = pMuted;
		_source.Play();

		_elapsed = 0;
		_playing = true;
	}

	public void stop()
	{
		_playing = false;
		if (_source != null)
		{
			_source.Stop();
		}
	}

	public void setMute(bool pMuted)
	{
		if (_source != null)
		{
			_source.mute = pMuted;
		}
	}

	// Called once when the clip ends by itself (not when stopped)
	public WMSoundClip onComplete(SoundCompleteDelegate pHandler)
	{
		_completionHandler = pHandler;
		return this;
	}

	public void removeCompletionHandler()
	{
		_completionHandler = null;
	}

	// Time runs at the clip's pitch; a clip that does not loop ends after its length
	public void update(float pDeltaTime)
	{
		if (!_playing || _source.loop)
		{
			return;
		}

		_elapsed += pDeltaTime * Mathf.Abs(_source.pitch);
		if (_elapsed < length)
		{
			return;
		}

		stop();

		SoundCompleteDelegate handler = _completionHandler;
		_completionHandler = null;
		if (handler != null)
		{
			handler(this);
		}
	}
}
