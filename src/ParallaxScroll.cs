/*
 * Sets up a gameplay scene's background on load. It loads level data for the saved avatar level
 * and switches the music from menu to level. It then turns on the sky, decorations and generator
 * of the current zone. It also fades a thunder-strike background in and out, using one coroutine
 * whose two loops read separate timers.
 */
using SecPlayerPrefs;
using System.Collections;
using UnityEngine;

public class ParallaxScroll : MonoBehaviour
{
	public float NightFadeInOutTime = 0.5f;

	[SerializeField]
	private SpriteRenderer thunderStrikeBackground;

	[SerializeField]
	private GameObject[] skies;

	[SerializeField]
	private GameObject[] skiDecorations;

	[SerializeField]
	private GameObject[] generators;

	private float nightFadeInTimer;

	private float nightFadeOutTimer;

	private Color tmpColor;

	private void Awake()
	{
		int avatarLevel = 1;
		if (SecurePlayerPrefs.HasKey("current_avatar_lvl"))
		{
			avatarLevel = SecurePlayerPrefs.GetInt("current_avatar_lvl");
		}
		LevelsLibrary.LoadLevelData(avatarLevel);
		if (Time.timeScale < 1f)
		{
			SpecialEffectsHelper.SlowMotion(1f);
		}
		if (!object.ReferenceEquals(MusicControllerScript.instance, null))
		{
			MusicControllerScript.instance.PauseMenuMusic();
			MusicControllerScript.instance.PlayLevelMusic();
		}
		// zoneIdx indexes all three arrays, so each needs an entry for every zone.
		skies[LevelsLibrary.zoneIdx].SetActive(true);
		skiDecorations[LevelsLibrary.zoneIdx].SetActive(true);
		generators[LevelsLibrary.zoneIdx].SetActive(true);
		SpecialEffectsHelper.generator = generators[LevelsLibrary.zoneIdx].GetComponent<GeneratorScript>();
		tmpColor = thunderStrikeBackground.color;
	}

	private IEnumerator FadeInOrOutNightSky()
	{
		while (nightFadeInTimer > 0f)
		{
			nightFadeInTimer -= Time.deltaTime;
			if (nightFadeInTimer < 0f)
			{
				nightFadeInTimer = 0f;
			}
			// Alpha rises as the timer falls. With a fade time of 0.5 and a timer of 0.25, alpha
			// is 0.5.
			tmpColor.a = 1f - nightFadeInTimer / NightFadeInOutTime;
			thunderStrikeBackground.color = tmpColor;
			yield return null;
		}
		while (nightFadeOutTimer > 0f)
		{
			nightFadeOutTimer -= Time.deltaTime;
			if (nightFadeOutTimer <= 0f)
			{
				nightFadeOutTimer = 0f;
				// The sprite is disabled once fully transparent, matching FadeInNightSky enabling
				// it.
				thunderStrikeBackground.enabled = false;
			}
			tmpColor.a = nightFadeOutTimer / NightFadeInOutTime;
			thunderStrikeBackground.color = tmpColor;
			yield return null;
		}
		yield return null;
	}

	public void FadeInNightSky(float activationTime)
	{
		thunderStrikeBackground.enabled = true;
		nightFadeInTimer = NightFadeInOutTime;
		StartCoroutine("FadeInOrOutNightSky");
		// The fade-out starts NightFadeInOutTime before activationTime, so the whole effect ends
		// at activationTime. With 3 s and a 0.5 s fade, the fade-out runs from 2.5 s to 3 s.
		Invoke("FadeOutNightSky", activationTime - NightFadeInOutTime);
	}

	private void FadeOutNightSky()
	{
		nightFadeOutTimer = NightFadeInOutTime;
		// The fade-in timer is already 0 by then, so only the coroutine's second loop runs.
		StartCoroutine("FadeInOrOutNightSky");
	}
}
