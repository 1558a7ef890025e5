/*
 * Loading scene that reads the target scene name from secure prefs, starts loading it
 * asynchronously in Start and moves a wave graphic to follow the load progress. Awake also
 * switches to Russian on Russian, Ukrainian or Belarusian systems and fills in the level label.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using SmartLocalization;
using SecPlayerPrefs;

public class LoadingScreen : MonoBehaviour {

	public RectTransform Waves;
	public float ZeroPercentY, FullLoadingY;

	private Vector3 wavesPosition;

	AsyncOperation async = null;

    [SerializeField] Text lvlText;
	[SerializeField] GameObject titleObj;

	string loadingLevel;

	void Awake(){
        if (Application.systemLanguage == SystemLanguage.Russian || Application.systemLanguage == SystemLanguage.Ukrainian || Application.systemLanguage == SystemLanguage.Belarusian) {
            SmartLocalization.LanguageManager.Instance.ChangeLanguage("ru");
        }

		async = null;
		wavesPosition = Waves.localPosition;

		if (SecurePlayerPrefs.HasKey ("quick_fight_flag")) {
			lvlText.text = LanguageManager.Instance.GetTextValue ("Harbor_quickfight");
		} else {
			// When no avatar level is stored, the label shows level 0.
			int avatarLvl = 0;
			if (SecurePlayerPrefs.HasKey ("current_avatar_lvl")) {
				avatarLvl = SecurePlayerPrefs.GetInt ("current_avatar_lvl");
			}
			lvlText.text = LanguageManager.Instance.GetTextValue ("Loading_level") + " " + avatarLvl;
		}

		loadingLevel = "Map";
		if (SecurePlayerPrefs.HasKey ("load_lvl")) {
			loadingLevel = SecurePlayerPrefs.GetString ("load_lvl");
		}

		// The title appears only when the scene being loaded is the one named Gameplay.
		titleObj.SetActive (loadingLevel.Equals ("Gameplay"));
	}

	void Start() {        
		StartCoroutine(LoadALevel(loadingLevel));
    }
	
	void Update () {
		if (async != null) {
			// Maps progress 0 to 1 onto ZeroPercentY up to ZeroPercentY + |ZeroPercentY| +
			// FullLoadingY; with -200 and 100, progress 0.5 gives y = -50, and the Lerp eases the
			// graphic toward that value.
			wavesPosition.y = ZeroPercentY + async.progress * (Mathf.Abs(ZeroPercentY)+FullLoadingY);
			Waves.localPosition = Vector3.Lerp (Waves.localPosition, wavesPosition, Time.deltaTime * 10.0f);
		}
	}

    IEnumerator LoadALevel(string levelName) {
       
		async = SceneManager.LoadSceneAsync (levelName);

        yield return async;
    }


}
