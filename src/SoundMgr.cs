using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays the effects and the two looped themes. Each theme has its own source, so one can fade
/// out while the other starts. Volumes come from the options and are kept in PlayerPrefs.
/// </summary>
public class SoundMgr : MonoBehaviour {
	public enum SoundName {
		Armor,
		Bomb1,
		Buff1,
		Button,
		Death,
		Debuff1,
		Deploy,
		DoorSlam,
		Fail,
		Heal,
		Marching,
		Shoot1,
		ThemeBattle,
		ThemeMain,
		UnstablePhaser
	}
	
	/// <summary>
	/// Given to UIButton.soundOnClick, so buttons click at the effects volume.
	/// </summary>
	public AudioSource buttonSource;
	public AudioSource fxSource;
	public AudioSource themeMainSource;
	public AudioSource themeBattleSource;
	
	public float fadeOutTime = 1f;
	
	/// <summary>
	/// Clips load from Resources/Sounds/ by sound name; a sound with no clip is silent.
	/// </summary>
	private Dictionary<SoundName, AudioClip> _clips = new Dictionary<SoundName, AudioClip>();
	
	/// <summary>
	/// Bumped by every fade, restart and stop of a theme, so an older fade sees it and quits.
	/// </summary>
	private Dictionary<SoundName, int> _themeCounts = new Dictionary<SoundName, int>();
	
	private float _musicVolume = 1;
	
	public void Awake() {
		foreach (SoundName soundName in Enum.GetValues(typeof(SoundName))) {
			_clips[soundName] = Resources.Load("Sounds/" + soundName.ToString()) as AudioClip;
			_themeCounts[soundName] = 0;
		}
		
		buttonSource.clip = _clips[SoundName.Button];
		themeMainSource.clip = _clips[SoundName.ThemeMain];
		themeMainSource.loop = true;
		themeBattleSource.clip = _clips[SoundName.ThemeBattle];
		themeBattleSource.loop = true;
		
		// Same keys and defaults as OptionsMenu.Refresh.
		_musicVolume = PlayerPrefs.GetFloat("player1_music_volume", 1);
		float fxVolume = PlayerPrefs.GetFloat("player1_fx_volume", 1);
		themeMainSource.volume = _musicVolume;
		themeBattleSource.volume = _musicVolume;
		fxSource.volume = fxVolume;
		buttonSource.volume = fxVolume;
	}
	
	public void PlayOneShot(SoundName soundName) {
		AudioClip clip = _clips[soundName];
		if (clip != null) {
			fxSource.PlayOneShot(clip);
		}
	}
	
	/// <summary>
	/// The fly-by of a lane runner: a burst of shots while it crosses the lane. Callers start it
	/// and do not wait on it.
	/// </summary>
	public IEnumerator StrafingRun() {
		for (int i = 0; i < 8; i++) {
			PlayOneShot(SoundName.Shoot1);
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	public void SetMusicVolume(float volume) {
		_musicVolume = volume;
		themeMainSource.volume = volume;
		themeBattleSource.volume = volume;
		PlayerPrefs.SetFloat("player1_music_volume", volume);
	}
	
	public void SetSoundFXVolume(float volume) {
		fxSource.volume = volume;
		buttonSource.volume = volume;
		PlayerPrefs.SetFloat("player1_fx_volume", volume);
	}
	
	/// <summary>
	/// Starts the theme over from its beginning, looped, at the music volume. A fade still running
	/// on it is dropped.
	/// </summary>
	public void RestartLoopedTheme(SoundName theme) {
		AudioSource source = ThemeSource(theme);
		_themeCounts[theme]++;
		source.Stop();
		source.loop = true;
		source.volume = _musicVolume;
		source.Play();
	}
	
	/// <summary>
	/// Lowers the theme to silence over fadeOutTime, then stops it and puts its volume back for the
	/// next time it plays.
	/// </summary>
	public void FadeOutTheme(SoundName theme) {
		_themeCounts[theme]++;
		StartCoroutine(FadeOutLoop(theme, _themeCounts[theme]));
	}
	
	private IEnumerator FadeOutLoop(SoundName theme, int themeCount) {
		AudioSource source = ThemeSource(theme);
		float startVolume = source.volume;
		float elapsed = 0;
		while (elapsed < fadeOutTime) {
			if (_themeCounts[theme] != themeCount) {
				yield break;
			}
			source.volume = startVolume * (1f - elapsed / fadeOutTime);
			yield return null;
			elapsed += Time.deltaTime;
		}
		if (_themeCounts[theme] == themeCount) {
			source.Stop();
			source.volume = _musicVolume;
		}
	}
	
	public void StopAll() {
		_themeCounts[SoundName.ThemeMain]++;
		_themeCounts[SoundName.ThemeBattle]++;
		themeMainSource.Stop();
		themeBattleSource.Stop();
		themeMainSource.volume = _musicVolume;
		themeBattleSource.volume = _musicVolume;
		fxSource.Stop();
		buttonSource.Stop();
	}
	
	private AudioSource ThemeSource(SoundName theme) {
		if (theme == SoundName.ThemeBattle) {
			return themeBattleSource;
		}
		return themeMainSource;
	}
}
