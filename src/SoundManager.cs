using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sound effects, stings and music, on a kept "SoundManager" object made on first use. Clips load
/// by name from Resources/Sounds; a missing clip plays as silence. Each effect name has its own
/// AudioSource, so StopSFX stops that effect; names ending in "_loop" or "_ambience" loop. Stings
/// and music each have one source, and count as music for muting. The two mute settings are kept
/// in PlayerPrefs; MuteAllAudio silences everything while a video or ad plays and is not kept.
/// </summary>
public class SoundManager : MonoBehaviour
{
	private const string SOUND_PATH = "Sounds/";
	private const string SFX_MUTED_KEY = "sfx_muted";
	private const string MUSIC_MUTED_KEY = "music_muted";
	private const string WORLD_MUSIC = "music_world";
	private const string BOARD_MUSIC = "music_board";
	private const string SAFARI_MUSIC = "music_safari";
	private const int MAX_CASCADE_SFX = 5;

	private static SoundManager _instance;
	private static bool _muteAllAudio;

	private Dictionary<string, AudioSource> _sfx = new Dictionary<string, AudioSource>();
	private AudioSource _music;
	private AudioSource _sting;
	private string _musicName;
	private string _stingName;

	private static SoundManager instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("SoundManager");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<SoundManager>();
			}
			return _instance;
		}
	}

	public static bool SFXMuted
	{
		get { return PlayerPrefsUtil.GetBool(SFX_MUTED_KEY, false); }
		set
		{
			PlayerPrefsUtil.SetBool(SFX_MUTED_KEY, value);
			instance.applyMute();
		}
	}

	public static bool MusicMuted
	{
		get { return PlayerPrefsUtil.GetBool(MUSIC_MUTED_KEY, false); }
		set
		{
			PlayerPrefsUtil.SetBool(MUSIC_MUTED_KEY, value);
			instance.applyMute();
		}
	}

	public static bool MuteAllAudio
	{
		get { return _muteAllAudio; }
		set
		{
			_muteAllAudio = value;
			instance.applyMute();
		}
	}

	/// <summary>
	/// With a delay, the effect starts that many seconds later, and not at all if source was given
	/// and has been destroyed by then.
	/// </summary>
	public static void PlaySFX(string name, float delay = 0f, GameObject source = null)
	{
		if (delay > 0f)
		{
			instance.StartCoroutine(instance.playSFXDelayed(name, delay, source));
		}
		else
		{
			instance.playSFX(name);
		}
	}

	public static void StopSFX(string name)
	{
		AudioSource audioSource;
		if (!string.IsNullOrEmpty(name) && instance._sfx.TryGetValue(name, out audioSource))
		{
			audioSource.Stop();
		}
	}

	/// <summary>
	/// A sting replaces the one playing, if any.
	/// </summary>
	public static void PlaySting(string name, bool loop = false, float delay = 0f)
	{
		if (delay > 0f)
		{
			instance.StartCoroutine(instance.playStingDelayed(name, loop, delay));
		}
		else
		{
			instance.playSting(name, loop);
		}
	}

	/// <summary>
	/// Stops the sting only if it is the one named.
	/// </summary>
	public static void StopSting(string name)
	{
		if (instance._stingName == name)
		{
			instance._sting.Stop();
			instance._stingName = null;
		}
	}

	public static void PlayWorldMusic()
	{
		instance.playMusic(WORLD_MUSIC);
	}

	public static void PlayBoardMusic()
	{
		instance.playMusic(BOARD_MUSIC);
	}

	public static void PlaySafariMusic()
	{
		instance.playMusic(SAFARI_MUSIC);
	}

	/// <summary>
	/// The effect of a special combination, named after it, e.g. "match_line_bomb".
	/// </summary>
	public static void PlayMatchSFX(Enum specialCombo)
	{
		PlaySFX("match_" + specialCombo.ToString().ToLowerInvariant());
	}

	/// <summary>
	/// Rises with the cascade: "match_cascade_1" to "match_cascade_5". The combo itself does not
	/// change the sound.
	/// </summary>
	public static void PlayComboSFX(object combo, int cascadeCount)
	{
		PlaySFX("match_cascade_" + Mathf.Clamp(cascadeCount, 1, MAX_CASCADE_SFX));
	}

	void Awake()
	{
		_music = gameObject.AddComponent<AudioSource>();
		_music.loop = true;
		_sting = gameObject.AddComponent<AudioSource>();
		applyMute();
	}

	private IEnumerator playSFXDelayed(string name, float delay, GameObject source)
	{
		yield return new WaitForSeconds(delay);
		// A source that was given and is gone now: the engine's null test is true, the reference is
		// not null.
		if ((object)source == null || source != null)
		{
			playSFX(name);
		}
	}

	private IEnumerator playStingDelayed(string name, bool loop, float delay)
	{
		yield return new WaitForSeconds(delay);
		playSting(name, loop);
	}

	private void playSFX(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return;
		}

		AudioSource audioSource;
		if (!_sfx.TryGetValue(name, out audioSource))
		{
			audioSource = gameObject.AddComponent<AudioSource>();
			audioSource.clip = loadClip(name);
			audioSource.loop = name.EndsWith("_loop") || name.EndsWith("_ambience");
			audioSource.mute = SFXMuted || _muteAllAudio;
			_sfx[name] = audioSource;
		}
		audioSource.Play();
	}

	private void playSting(string name, bool loop)
	{
		_stingName = name;
		_sting.clip = loadClip(name);
		_sting.loop = loop;
		_sting.Play();
	}

	/// <summary>
	/// The music already playing is left to go on.
	/// </summary>
	private void playMusic(string name)
	{
		if (_musicName != name || !_music.isPlaying)
		{
			_musicName = name;
			_music.clip = loadClip(name);
			_music.Play();
		}
	}

	private static AudioClip loadClip(string name)
	{
		return Resources.Load<AudioClip>(SOUND_PATH + name);
	}

	private void applyMute()
	{
		bool musicMuted = MusicMuted || _muteAllAudio;
		bool sfxMuted = SFXMuted || _muteAllAudio;
		_music.mute = musicMuted;
		_sting.mute = musicMuted;
		foreach (AudioSource audioSource in _sfx.Values)
		{
			audioSource.mute = sfxMuted;
		}
	}
}
