/*
 * Keeps one audio source each for menu music, level music and the versus jingle alive across scene
 * loads, and fades each in or out with a coroutine. Each fade coroutine lowers its own timer every
 * frame by unscaled time and sets the volume from it, so it keeps running while the game is paused
 * or slowed. Any method can change a timer to end or shorten a fade that is running. Fade-ins last
 * two seconds and fade-outs one second; a finished fade-out pauses the music or stops the jingle.
 * Awake registers the instance that other code reaches through the static field, and applies the
 * saved music mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MusicControllerScript : MonoBehaviour
{
	[SerializeField]
	private AudioSource menuMusic;

	[SerializeField]
	private AudioSource vsJingle;

	public static MusicControllerScript instance;

	public AudioSource levelMusic;

	private float gameplayFadeInTimer;

	private float gameplayFadeOutTimer;

	private float mainMenuFadeInTimer;

	private float mainMenuFadeOutTimer;

	private float vsJingleFadeInTimer;

	private float vsJingleFadeOutTimer;

	private void Awake()
	{
		// A later copy, for example one placed in another scene, destroys itself, so the first
		// instance is the one that survives.
		if (instance != null)
		{
			Object.Destroy(base.gameObject);
			return;
		}
		// These sources ignore AudioListener.volume, so changing the global listener volume leaves
		// their loudness alone.
		levelMusic.ignoreListenerVolume = true;
		menuMusic.ignoreListenerVolume = true;
		// A missing key counts as mode 0, which leaves music on; any other saved value mutes menu
		// and level music. The jingle is not affected.
		int musicMode = 0;
		if (SecPlayerPrefs.SecurePlayerPrefs.HasKey("current_sfx_music_mode"))
		{
			musicMode = SecPlayerPrefs.SecurePlayerPrefs.GetInt("current_sfx_music_mode");
		}
		if (musicMode == 0)
		{
			menuMusic.mute = false;
			levelMusic.mute = false;
		}
		else
		{
			menuMusic.mute = true;
			levelMusic.mute = true;
		}
		instance = this;
		Object.DontDestroyOnLoad(base.gameObject);
	}

	public void PlayMenuMusic()
	{
		if (!menuMusic.isPlaying)
		{
			menuMusic.Play();
		}
		CancelInvoke("FadeOutMainMenu");
		// A negative timer fails the fade-out loop's check on its next frame, so a running
		// fade-out ends there without pausing the music.
		mainMenuFadeOutTimer = -100f;
		menuMusic.volume = 0f;
		menuMusic.pitch = 1f;
		// The fade-in lowers this timer at half the unscaled frame time, so volume goes from 0 to
		// 1 over two seconds: after 0.5 s the timer is 0.75 and the volume is 0.25.
		mainMenuFadeInTimer = 1f;
		StartCoroutine(FadeInMainMenu());
	}

	public void PauseMenuMusic()
	{
		// The volume goes from 1 to 0 over one second, and then the music is paused.
		mainMenuFadeOutTimer = 1f;
		StartCoroutine(FadeOutMainMenu());
	}

	public void PlayVsJingle()
	{
		if (vsJingle.isPlaying)
		{
			// Stopping first makes Play start the jingle from its beginning even when it is
			// already sounding.
			vsJingle.Stop();
		}
		vsJingle.Play();
		// A fade-out timer of zero ends a fade-out still running on its next frame, without the stop
		// that a timer running out gives.
		vsJingleFadeOutTimer = 0f;
		vsJingle.volume = 0f;
		vsJingleFadeInTimer = 1f;
		StartCoroutine(FadeInVsJingle());
	}

	public void PauseVsJingle()
	{
		// A jingle that is not playing is left alone, so no fade-out is started for it.
		if (vsJingle.isPlaying)
		{
			vsJingleFadeOutTimer = 1f;
			StartCoroutine(FadeOutVsJingle());
		}
	}

	public void PlayLevelMusic()
	{
		if (!levelMusic.isPlaying)
		{
			levelMusic.Play();
		}
		CancelInvoke("FadeOutGameplay");
		gameplayFadeOutTimer = -100f;
		levelMusic.volume = 0f;
		levelMusic.pitch = 1f;
		gameplayFadeInTimer = 1f;
		StartCoroutine(FadeInGameplay());
	}

	public void PauseLevelMusic()
	{
		CancelInvoke("FadeInGameplay");
		// Ending a running fade-in here stops it from raising the volume while the fade-out lowers
		// it.
		gameplayFadeInTimer = -1f;
		gameplayFadeOutTimer = 1f;
		StartCoroutine(FadeOutGameplay());
	}

	public void MuteMenuMusic(bool mute)
	{
		menuMusic.mute = mute;
	}

	public void MuteLevelMusic(bool mute)
	{
		levelMusic.mute = mute;
	}

	private IEnumerator FadeInGameplay()
	{
		// Each frame the timer drops by half the unscaled delta and is clamped at 0, so the last
		// frame sets the volume to exactly 1.
		while (gameplayFadeInTimer > 0f)
		{
			gameplayFadeInTimer -= Time.unscaledDeltaTime * 0.5f;
			if (gameplayFadeInTimer < 0f)
			{
				gameplayFadeInTimer = 0f;
			}
			levelMusic.volume = 1f - gameplayFadeInTimer;
			yield return null;
		}
		yield return null;
	}

	private IEnumerator FadeOutGameplay()
	{
		while (gameplayFadeOutTimer > 0f)
		{
			gameplayFadeOutTimer -= Time.unscaledDeltaTime;
			// When one second has passed, the volume is clamped to 0 and the music is paused.
			if (gameplayFadeOutTimer < 0f && gameplayFadeOutTimer > -99f)
			{
				gameplayFadeOutTimer = 0f;
				levelMusic.Pause();
			}
			levelMusic.volume = gameplayFadeOutTimer;
			yield return null;
		}
		yield return null;
	}

	private IEnumerator FadeInMainMenu()
	{
		while (mainMenuFadeInTimer > 0f)
		{
			mainMenuFadeInTimer -= Time.unscaledDeltaTime * 0.5f;
			if (mainMenuFadeInTimer < 0f)
			{
				mainMenuFadeInTimer = 0f;
			}
			menuMusic.volume = 1f - mainMenuFadeInTimer;
			yield return null;
		}
		yield return null;
	}

	private IEnumerator FadeOutMainMenu()
	{
		while (mainMenuFadeOutTimer > 0f)
		{
			mainMenuFadeOutTimer -= Time.unscaledDeltaTime;
			if (mainMenuFadeOutTimer < 0f)
			{
				mainMenuFadeOutTimer = 0f;
				menuMusic.Pause();
			}
			menuMusic.volume = mainMenuFadeOutTimer;
			yield return null;
		}
		yield return null;
	}

	private IEnumerator FadeInVsJingle()
	{
		while (vsJingleFadeInTimer > 0f)
		{
			vsJingleFadeInTimer -= Time.unscaledDeltaTime * 0.5f;
			if (vsJingleFadeInTimer < 0f)
			{
				vsJingleFadeInTimer = 0f;
			}
			vsJingle.volume = 1f - vsJingleFadeInTimer;
			yield return null;
		}
		yield return null;
	}

	private IEnumerator FadeOutVsJingle()
	{
		while (vsJingleFadeOutTimer > 0f)
		{
			vsJingleFadeOutTimer -= Time.unscaledDeltaTime;
			if (vsJingleFadeOutTimer < 0f)
			{
				vsJingleFadeOutTimer = 0f;
				// The jingle is stopped rather than paused, so the next PlayVsJingle starts it
				// from its beginning.
				vsJingle.Stop();
			}
			vsJingle.volume = vsJingleFadeOutTimer;
			yield return null;
		}
		yield return null;
	}
}
