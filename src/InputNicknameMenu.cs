using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SecPlayerPrefs;
using SmartLocalization;

/// <summary>
/// Nickname entry on the first visit to the harbor (menuId "input_nickname"). The text field
/// reports each change to OnNicknameChanged; Ok (Confirm) saves a non-empty name, shows it on the
/// top panel and continues the map sequence. The back key is ignored here.
/// </summary>
public class InputNicknameMenu : BaseUIMenu {

	[SerializeField]
	private TextMeshProUGUI nicknameText;

	[SerializeField]
	private TextMeshProUGUI errorText;

	[SerializeField]
	private Button okBtn;

	[SerializeField]
	private int maxLength = 16;

	private string typedNickname = string.Empty;

	private void Awake() {
		if (string.IsNullOrEmpty(menuId)) {
			menuId = "input_nickname";
		}
	}

	public override void Show(bool goingBack = false) {
		if (visible) {
			return;
		}
		base.Show(goingBack);
		OnNicknameChanged(SecurePlayerPrefs.HasKey("nickname") ? SecurePlayerPrefs.GetString("nickname") : string.Empty);
		errorText.text = string.Empty;
	}

	/// <summary>
	/// Value-changed handler of the text field; the name is cut to maxLength.
	/// </summary>
	public void OnNicknameChanged(string value) {
		typedNickname = value == null ? string.Empty : value;
		if (typedNickname.Length > maxLength) {
			typedNickname = typedNickname.Substring(0, maxLength);
		}
		nicknameText.text = typedNickname;
		okBtn.interactable = typedNickname.Trim().Length > 0;
		if (okBtn.interactable) {
			errorText.text = string.Empty;
		}
	}

	/// <summary>
	/// A name of only spaces is refused and the menu stays open.
	/// </summary>
	public void Confirm() {
		if (!visible) {
			return;
		}
		string nick = typedNickname.Trim();
		if (nick.Length == 0) {
			errorText.text = LanguageManager.Instance.GetTextValue("nickname_empty");
			return;
		}

		SecurePlayerPrefs.SetString("nickname", nick);
		sfxManager.PlayButtonClick();
		escHandler.topPanel.UpdateNick();

		// Without a nickname the map skipped loading the league and the quick fight opponent.
		if (BackendCommunicationHandler.instance != null) {
			BackendCommunicationHandler.instance.LoadLeagueHighscores();
			BackendCommunicationHandler.instance.LoadQuickFightOpponent();
		}

		Hide();
		EscHandlerMainMenu mainEscHandler = escHandler as EscHandlerMainMenu;
		if (mainEscHandler != null) {
			mainEscHandler.PendingScreenClosed(this);
		}
	}
}
