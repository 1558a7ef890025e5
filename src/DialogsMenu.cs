using UnityEngine;
using TMPro;
using SecPlayerPrefs;
using SmartLocalization;
using SPStudios.Tools;

/// <summary>
/// Story dialogs (menuId "dialog"): a start dialog before the first wave of a level, an end
/// dialog when it is over, and a dialog on the map after reaching an avatar level. Each line is
/// the localization key "dialog_&lt;kind&gt;_&lt;lvl&gt;_&lt;line&gt;"; a tap (Next) goes to the
/// next line, and after the last one the menu closes and the game goes on: the map sequence
/// continues, the first wave starts, or the scripted level-zero defeat returns to the harbor.
/// Quick fights have no story dialogs. The back key is ignored here.
/// </summary>
public class DialogsMenu : BaseUIMenu {

	[System.Serializable]
	public class StoryDialog {
		/// <summary>
		/// "start", "end" or "map".
		/// </summary>
		public string kind;
		public int lvl;
		public int linesCount;
	}

	[SerializeField]
	private StoryDialog[] dialogs = {
		new StoryDialog { kind = "start", lvl = 0, linesCount = 3 },
		new StoryDialog { kind = "end", lvl = 0, linesCount = 2 },
		new StoryDialog { kind = "map", lvl = 1, linesCount = 3 },
		new StoryDialog { kind = "map", lvl = 5, linesCount = 2 },
		new StoryDialog { kind = "map", lvl = 10, linesCount = 2 },
		new StoryDialog { kind = "map", lvl = 15, linesCount = 2 },
	};

	[SerializeField]
	private TextMeshProUGUI dialogText;

	[SerializeField]
	private GameObject[] captains;

	private StoryDialog currentDialog;

	private int currentLine;

	private bool startDialogShown;

	private bool endDialogShown;

	private void Awake() {
		if (string.IsNullOrEmpty(menuId)) {
			menuId = "dialog";
		}
	}

	public bool HasMapDialogAfterLvl(int lvl) {
		return FindDialog("map", lvl) != null;
	}

	public void ShowMapDialogByLvl(int lvl) {
		if (visible) {
			return;
		}
		StoryDialog dialog = FindDialog("map", lvl);
		if (dialog == null) {
			((EscHandlerMainMenu)escHandler).mapSceneMngr.ShowStuffAfterGameplay();
			return;
		}
		Open(dialog);
	}

	/// <summary>
	/// True while this fight's start dialog exists and has not been shown yet.
	/// </summary>
	public bool HaveStartDialog() {
		return !startDialogShown && FindDialog("start", FightLvl()) != null;
	}

	public bool HaveEndDialog() {
		return !endDialogShown && FindDialog("end", FightLvl()) != null;
	}

	public void ShowStartDialog() {
		if (visible || !HaveStartDialog()) {
			return;
		}
		Open(FindDialog("start", FightLvl()));
		// Marked only once shown: a menu hidden by this one may still ask HaveStartDialog while
		// it closes, and must not start the waves under the dialog.
		startDialogShown = true;
	}

	public void ShowEndDialog() {
		if (visible || endDialogShown) {
			return;
		}
		StoryDialog dialog = FindDialog("end", FightLvl());
		if (dialog == null) {
			FinishEndDialog();
			return;
		}
		Open(dialog);
		endDialogShown = true;
	}

	/// <summary>
	/// Tap on the dialog: the next line, or the end of the dialog after the last one.
	/// </summary>
	public void Next() {
		if (!visible || currentDialog == null) {
			return;
		}
		currentLine++;
		if (currentLine < currentDialog.linesCount) {
			ShowLine();
			return;
		}
		Finish();
	}

	private void Open(StoryDialog dialog) {
		currentDialog = dialog;
		currentLine = 0;
		base.Show(false);
		for (int i = 0; i < captains.Length; i++) {
			captains[i].SetActive(i == 0);
		}
		ShowLine();
	}

	private void ShowLine() {
		dialogText.text = LanguageManager.Instance.GetTextValue("dialog_" + currentDialog.kind + "_" + currentDialog.lvl + "_" + currentLine);
	}

	private void Finish() {
		StoryDialog finished = currentDialog;
		currentDialog = null;
		Hide();

		EscHandlerMainMenu mainEscHandler = escHandler as EscHandlerMainMenu;
		if (mainEscHandler != null) {
			mainEscHandler.PendingScreenClosed(this);
			return;
		}

		if (finished.kind.Equals("start")) {
			// A full-screen dialog hid and paused the game screen; showing it again resets the
			// stack to the game and resumes the ship.
			if (fullScreen) {
				escHandler.gameScreen.Show();
			} else {
				escHandler.RemoveTopElementFromStack();
			}
			Singletons.Get<SpecialEffectsHelper>().RestoreTimeScale(1f);
			SpecialEffectsHelper.generator.SetPlayerSpawnedFlag();
		} else {
			escHandler.RemoveTopElementFromStack();
			FinishEndDialog();
		}
	}

	/// <summary>
	/// Level zero ends with the scripted defeat and has no result screen, so its end dialog leads
	/// back to the harbor; after a won level the result screen follows by itself.
	/// </summary>
	private void FinishEndDialog() {
		if (FightLvl() == 0) {
			escHandler.lvlComplete.GoToMainMenu();
		}
	}

	/// <summary>
	/// The fight's level is the avatar level, 0 before any is stored, as the generator reads it.
	/// A quick fight has no level, so -1.
	/// </summary>
	private int FightLvl() {
		if (SecurePlayerPrefs.HasKey("quick_fight_flag")) {
			return -1;
		}
		if (SecurePlayerPrefs.HasKey("current_avatar_lvl")) {
			return SecurePlayerPrefs.GetInt("current_avatar_lvl");
		}
		return 0;
	}

	private StoryDialog FindDialog(string kind, int lvl) {
		for (int i = 0; i < dialogs.Length; i++) {
			if (dialogs[i].kind.Equals(kind) && dialogs[i].lvl == lvl && dialogs[i].linesCount > 0) {
				return dialogs[i];
			}
		}
		return null;
	}
}
