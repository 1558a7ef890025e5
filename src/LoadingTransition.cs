/*
 * Overlay menu used for scene transitions. On Awake it starts fully shown and hides itself after
 * 0.1 seconds. Once the hide duration has passed, it tells the main menu's map scene to show its
 * post-gameplay content, unless the overlay is marked as gameplay. Show brings it back with a
 * refreshed level title and the water fill hidden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
public class LoadingTransition : BaseUIMenu {

    [SerializeField]
    Text lvlText;
	[SerializeField]
	GameObject titleObj;

    [SerializeField]
    GameObject waterFill;

    [SerializeField]
    bool gameplay;

	bool quitSceneTransition = false;

    public void Awake() {
        Init();
        if (Application.systemLanguage == SystemLanguage.Russian || Application.systemLanguage == SystemLanguage.Ukrainian || Application.systemLanguage == SystemLanguage.Belarusian) {
            SmartLocalization.LanguageManager.Instance.ChangeLanguage("ru");
        }
        UpdateTitle();
		titleObj.SetActive (gameplay);

        // Starting as visible matches the overlay already on screen when the scene opens;
        // OnHideComplete is timed to fire after the hide transition of visibilityChangeDuration
        // ends.
        visible = true;
        Invoke("Hide", 0.1f);
        Invoke("OnHideComplete", 0.1f + visibilityChangeDuration);


    }

    public override void Show(bool goingBack = false)
    {
        // Repeat calls while visible do nothing, and Init runs here if Awake has not run it yet.
        if (visible)
        {
            return;
        }

        if (!inited)
        {
            Init();
        }
        visible = true;
        gameObject.SetActive(true);
        if (hasAnimator)
        {
            mAnimator.SetBool("visible", true);
        }
        UpdateTitle();
        waterFill.SetActive(false);
    }

    void UpdateTitle()
    {
        // The title and label apply only when the pending scene is Gameplay; otherwise the title
        // is hidden and the label is left unchanged. Unlike LoadingScreen, the level defaults to
        // 1.
        string lvl = "Map";
		if (SecPlayerPrefs.SecurePlayerPrefs.HasKey("load_lvl"))
        {
			lvl = SecPlayerPrefs.SecurePlayerPrefs.GetString("load_lvl");
        }

		titleObj.SetActive(lvl.Equals("Gameplay"));

		if (!lvl.Equals ("Gameplay")) {
			return;
		}

		if (SecPlayerPrefs.SecurePlayerPrefs.HasKey ("quick_fight_flag")) {
			lvlText.text = LanguageManager.Instance.GetTextValue ("Harbor_quickfight");
		} else {
			int avatarLvl = 1;
			if (SecPlayerPrefs.SecurePlayerPrefs.HasKey ("current_avatar_lvl")) {
				avatarLvl = SecPlayerPrefs.SecurePlayerPrefs.GetInt ("current_avatar_lvl");
			}
			lvlText.text = LanguageManager.Instance.GetTextValue ("Loading_level") + " " + avatarLvl;
		}
    }

    protected void OnHideComplete()
    {
		// Outside gameplay, escHandler is expected to be an EscHandlerMainMenu.
		if (!gameplay && !quitSceneTransition) {
			((EscHandlerMainMenu)escHandler).mapSceneMngr.ShowStuffAfterGameplay();
		}
    }


}
