/*
 * Drives the top bar. It shows currency, nickname, level and star count, read from
 * SecurePlayerPrefs, and runs the settings toggles, which write their state back to the same
 * store. Visibility changes go through Animator bools and triggers. Star effects chain DOTween
 * tweens: earned stars are queued, then flown one by one into the corner counter, each tween's
 * completion starting the next.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SecPlayerPrefs;
using System.Collections.Generic;
using DG.Tweening;
using SPStudios.Tools;

public class UiTopPanel : MonoBehaviour {

	[SerializeField]
	private TextMeshProUGUI currencyLabel;

	[SerializeField]
	private TextMeshProUGUI nicknameLabel;

	[SerializeField]
	private Text lvlLabel;

	[SerializeField]
	private Button backBtn;

	[SerializeField]
	private Button addCurrencyBtn;

	[SerializeField]
	private bool gameplay;

	[SerializeField]
	private Image musicSfxBtnImage;

	[SerializeField]
	private Sprite[] musicSfxModeSprites;

	/// <summary>
	/// Index into musicSfxModeSprites. 0 means sound on, and any other index mutes the music.
	/// </summary>
	private int currentMusicSfxTogglePosition;

	private bool settingsOpened;

	[SerializeField]
	private Image notificationBtnImage;

	[SerializeField]
	private Sprite[] notificationSprites;

	private bool isNotificationsEnabled = true;

	[SerializeField]
	private TextMeshProUGUI starsCounter;

	[SerializeField]
	private RectTransform starRect;

	[SerializeField]
	private RectTransform starCornerRect;

	/// <summary>
	/// Set on the first TravelNextStarToCounter call and never set back, so only that one call
	/// skips the counter increment.
	/// </summary>
	private bool firstCallOfStarTravelToCounter = true;

	private Animator mAnimator;

	private RectTransform addCurrencyRect;

	/// <summary>
	/// Created lazily by AddEarnedStarToQueue. It stays null until a star is queued.
	/// </summary>
	private Queue<RectTransform> starsToAddToCounter;

	private int shownStarsCount;

	/// <summary>
	/// The star count and level are read only on gameplay panels. shownStarsCount seeds the counter
	/// that TravelNextStarToCounter increments.
	/// </summary>
	private void Awake() {
		mAnimator = GetComponent<Animator>();

		if (gameplay) {
			shownStarsCount = 0;
			if (SecurePlayerPrefs.HasKey("current_stars_count")) {
				shownStarsCount = SecurePlayerPrefs.GetInt("current_stars_count");
			}
			RefreshStarsCount();
			int lvl = 1;
			if (SecurePlayerPrefs.HasKey("current_avatar_lvl")) {
				lvl = SecurePlayerPrefs.GetInt("current_avatar_lvl");
			}

			SetCurrentAvatarLvl(lvl);
		}

		UpdateNick();

		RefreshCurrency();

		currentMusicSfxTogglePosition = 0;
		if (SecurePlayerPrefs.HasKey("current_sfx_music_mode")) {
			currentMusicSfxTogglePosition = SecurePlayerPrefs.GetInt("current_sfx_music_mode");
		}

		if (musicSfxBtnImage != null) {
			musicSfxBtnImage.sprite = musicSfxModeSprites[currentMusicSfxTogglePosition];
		}

		if (SecurePlayerPrefs.HasKey("current_notification_mode")) {
			// With no stored key, notifications stay enabled. Sprite 0 is the enabled look and
			// sprite 1 the disabled one.
			isNotificationsEnabled = SecurePlayerPrefs.GetBool("current_notification_mode");
		}

		if (notificationBtnImage != null) {
			notificationBtnImage.sprite = isNotificationsEnabled ? notificationSprites[0] : notificationSprites[1];
		}
	}

	public void UpdateNick() {
		string nick = "NICKNAME";
		if (SecurePlayerPrefs.HasKey("nickname")) {
			nick = SecurePlayerPrefs.GetString("nickname");
		}
		nicknameLabel.text = nick;
	}

	public void RefreshCurrency() {
		int ruby = 0;
		if (SecurePlayerPrefs.HasKey("ruby")) {
			// Currency is stored as a float and truncated toward zero for display.
			ruby = (int)SecurePlayerPrefs.GetFloat("ruby");
		}
		int coin = 0;
		if (SecurePlayerPrefs.HasKey("money")) {
			coin = (int)SecurePlayerPrefs.GetFloat("money");
		}
		currencyLabel.text = "<size=130%><sprite=\"button_icons\" index=0></size> " + coin + " <size=130%><sprite=\"button_icons\" index=1></size> " + ruby;
		if (gameplay)
			return;
		// Gameplay panels return before this point, so their add-currency button is never
		// repositioned.
		if (addCurrencyRect == null) {
			addCurrencyRect = addCurrencyBtn.GetComponent<RectTransform>();
		}
		// The button sits after the label, 260 units plus 15 per digit. Example: coin 120 and ruby
		// 5 give "1205", 4 digits, so the offset is 260 + 60 = 320.
		addCurrencyRect.anchoredPosition = new Vector2(currencyLabel.GetComponent<RectTransform>().anchoredPosition.x + 260f + 15 * (coin + "" + ruby).Length, addCurrencyRect.anchoredPosition.y);
	}

	public void RefreshStarsCount(int starsCount = -1) {
		int starsCountToShow = 0;
		// Only a positive argument is used. 0 or the default -1 falls back to the stored count, or
		// 0 if none is stored.
		if(starsCount > 0) {
			starsCountToShow = starsCount;
		}
		else if (SecurePlayerPrefs.HasKey("current_stars_count")) {
			starsCountToShow = SecurePlayerPrefs.GetInt("current_stars_count");
		}
		starsCounter.text = starsCountToShow + "";
	}

	public void SetVisiblity(bool b) {
		mAnimator.SetBool("visible", b);
	}

	public void SetBackButtonVisiblility(bool b) {
		backBtn.interactable = b;
		mAnimator.SetBool("backBtnVisible", b);
	}

	public void SetAddCurrencyBtnVisiblility(bool b) {
		addCurrencyBtn.interactable = b;
		mAnimator.SetBool("addCurrencyBtnVisible", b);
	}

	public void SetCurrentAvatarLvl(int lvl) {
		lvlLabel.text = lvl + "";
	}

	public void ToggleSettings() {
		settingsOpened = !settingsOpened;
		mAnimator.SetBool("settings_open", settingsOpened);
	}

	public void ToggleMusicSfxMode() {
		currentMusicSfxTogglePosition++;
		// Wraps the index back to 0 after the last sprite, so the modes cycle.
		if (currentMusicSfxTogglePosition == musicSfxModeSprites.Length)
			currentMusicSfxTogglePosition = 0;
		SecurePlayerPrefs.SetInt("current_sfx_music_mode", currentMusicSfxTogglePosition);
		musicSfxBtnImage.sprite = musicSfxModeSprites[currentMusicSfxTogglePosition];
		if (!ReferenceEquals(MusicControllerScript.instance, null)) {
			if (currentMusicSfxTogglePosition == 0) {
				MusicControllerScript.instance.MuteMenuMusic(false);
				MusicControllerScript.instance.MuteLevelMusic(false);
			}
			else {
				MusicControllerScript.instance.MuteMenuMusic(true);
				MusicControllerScript.instance.MuteLevelMusic(true);
			}
		}

		Singletons.Get<SfxManager>().HandelAudioSettings();
	}

	public void ToggleNotifications() {
		isNotificationsEnabled = !isNotificationsEnabled;
		SecurePlayerPrefs.SetBool("current_notification_mode", isNotificationsEnabled);
		notificationBtnImage.sprite = isNotificationsEnabled ? notificationSprites[0] : notificationSprites[1];
	}

	public void SetSettingsBtnVisibility(bool v) {
		mAnimator.SetBool("SettingsBtnsVisible", v);
		// Closing the settings when their buttons hide keeps settingsOpened in step with the
		// Animator.
		if(!v && settingsOpened) {
			ToggleSettings();
		}
	}

	public void BreakStar() {
		Vector3 origPos = starRect.position;
		starRect.gameObject.SetActive(true);
		starRect.position = starCornerRect.position;
		// The star starts at the corner and tweens back to its own position over 1 s, ignoring
		// timeScale. When it arrives, the break animation runs and the counter reloads the stored
		// count.
		DOTween.To(() => starRect.position, x => starRect.position = x, origPos, 1f)
			.SetEase(Ease.InOutQuad)
			.OnComplete(PlayStarBreakAnim)
			.SetUpdate(true)
			.Play();
		mAnimator.SetTrigger("scale_star");
	}

	private void PlayStarBreakAnim() {
		mAnimator.SetTrigger("break_star");
		RefreshStarsCount();
		Singletons.Get<SfxManager>().PlayStarBreakSound();
	}

	public void AddEarnedStarToQueue(RectTransform star) {
		if (starsToAddToCounter == null) {
			starsToAddToCounter = new Queue<RectTransform>();
		}
		starsToAddToCounter.Enqueue(star);
	}

	public void TravelNextStarToCounter() {
		// The first call only starts the chain. Each later call is a tween completion, meaning a
		// star has arrived, so the count goes up. Example: 2 queued stars and shownStarsCount 3
		// give calls that show 4, then 5, and then stop on the empty queue.
		if (firstCallOfStarTravelToCounter) {
			firstCallOfStarTravelToCounter = false;
		}
		else {
			shownStarsCount++;
			RefreshStarsCount(shownStarsCount);
			Singletons.Get<SfxManager>().PlayAddStarToCounterSound();
		}

		if (starsToAddToCounter == null || starsToAddToCounter.Count == 0) {
			return;
		}

		var star = starsToAddToCounter.Dequeue();
		// Completion calls this method again, which counts this star and flies the next one.
		DOTween.To(() => star.position, x => star.position = x, starCornerRect.position, 0.34f)
			.SetEase(Ease.InOutQuad)
			.OnComplete(TravelNextStarToCounter)
			.SetUpdate(true)
			.Play();
		// Shrinks the star to nothing over the same 0.34 s as the move.
		DOTween.To(() => star.localScale, x => star.localScale = x, Vector3.zero, 0.34f)
			.SetEase(Ease.InExpo)
			.SetUpdate(true)
			.Play();
	}
}
