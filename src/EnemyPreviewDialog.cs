/*
 * Shows a preview of one enemy by activating the child object whose name matches, filling in the
 * localized name and description, and slowing time. Hiding either restores time or opens a pending
 * start dialog, then stores a flag that this enemy was presented.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using SPStudios.Tools;
using SecPlayerPrefs;

public class EnemyPreviewDialog : BaseUIMenu {
    [SerializeField]
    GameObject[] enemies;
    [SerializeField]
    Text enemyDescription;
    [SerializeField]
    GameObject[] captains;
    string enemyName;
    public void Show(string enemyName, bool isGoingBack = false) {
        Show(isGoingBack);
        int idx = 0;
        // idx is fixed at 0, so only the first captain is shown.
        for (int i = 0; i < captains.Length; i++) {
            captains[i].SetActive(i == idx);
        }

        this.enemyName = enemyName;
        for (int i = 0; i < enemies.Length; i++) {
            enemies[i].SetActive(enemies[i].name.Equals(enemyName));
        }
        // Text keys are "Enemy_<name>" and "Enemy_<name>_Description"; the name is wrapped in
        // rich-text size 130.
        enemyDescription.text = "<size=130>" + LanguageManager.Instance.GetTextValue("Enemy_" + enemyName) + "</size>: " 
            + LanguageManager.Instance.GetTextValue("Enemy_" + enemyName + "_Description");
        Singletons.Get<SpecialEffectsHelper>().SlowTimeScale(1f, false);
    }

    public override void Hide() {        
        // Returns early when already hidden, so time and prefs are not touched twice.
        if (!visible) {
            return;
        }
        if (!escHandler.dialogsMenu.HaveStartDialog()) {
            Singletons.Get<SpecialEffectsHelper>().RestoreTimeScale(1f);
            SpecialEffectsHelper.generator.SetPlayerSpawnedFlag();
        }
        else {
            escHandler.dialogsMenu.ShowStartDialog();
        }
        // Stored under "<enemyName>_presented".
        SecurePlayerPrefs.SetBool(enemyName + "_presented", true);
        base.Hide();
    }
}
