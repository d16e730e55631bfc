using UnityEngine;
using System.Collections.Generic;

// Sound effects and music, each sound played by its own audio source on the sound holder
public class WMSound
{
	private WMManifest _manifest;
	private GameObject _holder;
	private Dictionary<SOUND, AudioClip> _cache;
	private Dictionary<SOUND, WMSoundClip> _clips;
	private WMSoundClip _music;
	private bool _mutedSfx;
	private bool _mutedMusic;

	public WMSound(WMManifest pManifest)
	{
		_manifest = pManifest;
		_cache = new Dictionary<SOUND, AudioClip>();
		_clips = new Dictionary<SOUND, WMSoundClip>();
	}

	// The object the audio sources are put on
	public void setGameObject(GameObject pHolder)
	{
		_holder = pHolder;
	}

	public bool mutedSfx { get { return _mutedSfx; } }

	public bool mutedMusic { get { return _mutedMusic; } }

	public void setMuteSfx(bool pMuted)
	{
		_mutedSfx = pMuted;
		foreach (WMSoundClip clip in _clips.Values)
		{
			if (!clip.isMusic)
			{
				clip.setMute(pMuted);
			}
		}
	}

	public void setMuteMusic(bool pMuted)
	{
		_mutedMusic = pMuted;
		if (_music != null)
		{
			_music.setMute(pMuted);
		}
	}

	// Loads the clips of these sounds ahead of their first play
	public void cacheClips(SOUND[] pSounds)
	{
		foreach (SOUND sound in pSounds)
		{
			_load(sound);
		}
	}

	private AudioClip _load(SOUND pSound)
	{
		AudioClip clip;
		if (!_cache.TryGetValue(pSound, out clip))
		{
			string path = _manifest.getSound(pSound);
			clip = path != string.Empty ? Resources.Load<AudioClip>(path) : null;
			_cache.Add(pSound, clip);
		}
		return clip;
	}

	public WMSoundClip getClip(SOUND pSound)
	{
		WMSoundClip clip;
		if (!_clips.TryGetValue(pSound, out clip))
		{
			clip = new WMSoundClip(_load(pSound));
			_clips.Add(pSound, clip);
		}
		return clip;
	}

	private GameObject _getHolder()
	{
		if (_holder == null)
		{
			_holder = new GameObject("WMSound");
			Object.DontDestroyOnLoad(_holder);
		}
		return _holder;
	}

	// priority: the source is played before others when voices run short; unique: a sound already playing is not started again
	public WMSoundClip playClip(SOUND pSound, float volume = 1f, bool priority = false, bool loop = false, bool unique = false, float pitch = 1f)
	{
		WMSoundClip clip = getClip(pSound);
		if (unique && clip.isPlaying)
		{
			return clip;
		}

		clip.removeCompletionHandler();
		clip.play(_getHolder(), volume, priority, loop, pitch, clip.isMusic ? _mutedMusic : _mutedSfx);
		return clip;
	}

	public void stopClip(SOUND pSound)
	{
		WMSoundClip clip;
		if (_clips.TryGetValue(pSound, out clip))
		{
			clip.stop();
		}
	}

	public bool isPlaying(SOUND pSound)
	{
		WMSoundClip clip;
		return _clips.TryGetValue(pSound, out clip) && clip.isPlaying;
	}

	// One music plays at a time
	public WMSoundClip playMusic(SOUND pSound, float pVolume = 1f, bool pLoop = false)
	{
		stopMusic();

		_music = getClip(pSound);
		_music.isMusic = true;
		_music.removeCompletionHandler();
		_music.play(_getHolder(), pVolume, true, pLoop, 1f, _mutedMusic);
		return _music;
	}

	public void stopMusic()
	{
		if (_music != null)
		{
			_music.stop();
			_music = null;
		}
	}

	public void update(float pDeltaTime)
	{
		foreach (WMSoundClip clip in new List<WMSoundClip>(_clips.Values))
		{
			clip.update(pDeltaTime);
		}
	}
}
