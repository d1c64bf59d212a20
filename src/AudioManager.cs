using UnityEngine;
using System.Collections;

/// <summary>
/// Plays the game's sounds, one AudioSource per sound. The on/off setting is kept under the
/// "Sound" pref as 0 or 1, so it lasts across level loads and restarts.
/// </summary>
public class AudioManager : MonoBehaviour
{
	public enum eSounds
	{
		SOUND_BG,
		SOUND_MENU_CLICK,
		SOUND_WOOSH,
		SOUND_HEROPOINTS,
		SOUND_KEYGET,
		SOUND_EXPLOSION,
		SOUND_SFIRE,
		SOUND_LFIRE,
		SOUND_LOCK,
		SOUND_TRUCK1,
		SOUND_TRUCK2,
		SOUND_TRUCK3,
		SOUND_TRUCKSPAWN,
		SOUNDS_TRUCKMOVE,
		SOUNDS_DICE,
		SOUND_HELICOPTER,
		SOUND_VICTIMSPAWN,
		SOUND_VICTIMDIE,
		SOUND_WATER
	};

	// One clip per eSounds entry, in the same order. Set in engine.
	public AudioClip[] arrClips;

	private AudioSource[] arrSources;

	private void Awake()
	{
		arrSources = new AudioSource[arrClips.Length];
		for(int i = 0; i < arrClips.Length; ++i)
		{
			arrSources[i] = gameObject.AddComponent<AudioSource>();
			arrSources[i].clip = arrClips[i];
		}
	}

	public void PlaySound(eSounds _Sound, float _fVolume, int _nPriority, bool _bLoop)
	{
		if(!IsSoundEnabled())
			return;

		AudioSource source = arrSources[(int)_Sound];
		source.volume = _fVolume;
		source.priority = _nPriority;
		source.loop = _bLoop;
		source.Play();
	}

	public bool IsSoundPlaying(eSounds _Sound)
	{
		return arrSources[(int)_Sound].isPlaying;
	}

	public void FadeOutSound(float _fSeconds, eSounds _Sound)
	{
		StartCoroutine(FadeOut(_fSeconds, arrSources[(int)_Sound]));
	}

	private IEnumerator FadeOut(float _fSeconds, AudioSource _Source)
	{
		float fStartVolume = _Source.volume;
		while(_Source.volume > 0)
		{
			_Source.volume -= fStartVolume * Time.deltaTime / _fSeconds;
			yield return null;
		}
		_Source.Stop();
	}

	public bool IsSoundEnabled()
	{
		return PlayerPrefs.GetInt("Sound", 1) == 1;
	}

	public void EnableSounds()
	{
		PlayerPrefs.SetInt("Sound", 1);
	}

	public void DisableSounds()
	{
		PlayerPrefs.SetInt("Sound", 0);
		foreach(AudioSource source in arrSources)
		{
			source.Stop();
		}
	}
}
