/*
 * Booster shop menu selling small and big packs of three boosters (thunder strike, slow motion,
 * shield) for rubies held in SecurePlayerPrefs. Awake caches the owned counts, Show lays out the
 * cards unlocked at the current level and fills the price labels, and each Buy method charges
 * rubies and saves the new count. A stored buy_booster_tutorial_idx puts the dialog in tutorial
 * mode: one small pack is free, a hand points at it, closing is disabled, and the other buy
 * methods do nothing until that purchase ends the tutorial and goes back.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BoosterShopDialog : BaseUIMenu
{
	[SerializeField]
	private BoosterStoreItem[] shopItems;
	[SerializeField]
	private RectTransform contentRect;
	[SerializeField]
	private TextMeshProUGUI thunderSmallPrice;
	[SerializeField]
	private TextMeshProUGUI slowMoSmallPrice;
	[SerializeField]
	private TextMeshProUGUI shieldSmallPrice;
	[SerializeField]
	private TextMeshProUGUI thunderBigPrice;
	[SerializeField]
	private TextMeshProUGUI slowMoBigPrice;
	[SerializeField]
	private TextMeshProUGUI shieldBigPrice;
	[SerializeField]
	private Text thunderSmallQuantity;
	[SerializeField]
	private Text slowMoSmallQuantity;
	[SerializeField]
	private Text shieldSmallQuantity;
	[SerializeField]
	private Text thunderBigQuantity;
	[SerializeField]
	private Text slowMoBigQuantity;
	[SerializeField]
	private Text shieldBigQuantity;
	[SerializeField]
	private Animator buyThunderTutorialHand;
	[SerializeField]
	private Animator buySlowMoTutorialHand;
	[SerializeField]
	private Animator buyShieldTutorialHand;
	[SerializeField]
	private Animator openBoosterShopTutorHand;
	[SerializeField]
	private Button closeBtn;
	private int thunderCount;
	private int slowMotionCount;
	private int shieldCount;
	/// <summary>
	/// -1 means no tutorial; 0, 1 and 2 select the thunder, slow-motion and shield tutorials,
	/// matching the checks in Show and the Buy methods.
	/// </summary>
	private int tutorIdx = -1;

	/// <summary>
	/// Counts load once here. The Buy methods add to these cached values and write them back rather
	/// than rereading the keys.
	/// </summary>
	public void Awake()
	{
		if (SecPlayerPrefs.SecurePlayerPrefs.HasKey("UltraAttackCount"))
		{
			thunderCount = SecPlayerPrefs.SecurePlayerPrefs.GetInt("UltraAttackCount");
		}
		if (SecPlayerPrefs.SecurePlayerPrefs.HasKey("SlowMotionCount"))
		{
			slowMotionCount = SecPlayerPrefs.SecurePlayerPrefs.GetInt("SlowMotionCount");
		}
		if (SecPlayerPrefs.SecurePlayerPrefs.HasKey("ShieldCount"))
		{
			shieldCount = SecPlayerPrefs.SecurePlayerPrefs.GetInt("ShieldCount");
		}
	}

	public override void Show(bool goingBack = false)
	{
		base.Show(goingBack);

		// Without a stored level, 1 is used, so only cards with openedFromLvl of 1 or lower stay
		// visible.
		int lastCompletedLvl = 1;
		if (SecPlayerPrefs.SecurePlayerPrefs.HasKey("current_avatar_lvl"))
		{
			lastCompletedLvl = SecPlayerPrefs.SecurePlayerPrefs.GetInt("current_avatar_lvl");
		}
		int itemsCount = shopItems.Length;
		foreach (BoosterStoreItem item in shopItems)
		{			
			if (item.openedFromLvl > lastCompletedLvl)
			{
				item.hidden = true;
				item.gameObject.SetActive(false);
				itemsCount--;
			}
			else
			{
				item.hidden = false;
				item.gameObject.SetActive(true);
			}
		}
		// Each card is 570 wide plus 100 of padding, and the first card's centre sits 50 + 285 in
		// from the left edge. For example, three visible cards give a width of 1810 and centres at
		// -570, 0 and 570.
		float contentSizeX = 570 * itemsCount + 100;
		contentRect.sizeDelta = new Vector2(contentSizeX, contentRect.sizeDelta.y);
		float offsetX = -contentSizeX / 2 + 50 + 285;
		foreach (BoosterStoreItem item in shopItems)
		{
			if (!item.hidden)
			{
				RectTransform rTransform = item.GetComponent<RectTransform>();
				rTransform.localPosition = new Vector3(offsetX, rTransform.localPosition.y, rTransform.localPosition.z);
				offsetX += 570;
			}
		}

		// Chained assignment gives all three boosters the same pack price and quantity text. The
		// TextMeshPro sprite tag appends an icon after the number.
		thunderSmallPrice.text = shieldSmallPrice.text = slowMoSmallPrice.text = thunderSmallPrice.text = Constants.SmallBoosterPackPrice + "<sprite=\"button_icons\" index=\"1\">";
		thunderBigPrice.text = shieldBigPrice.text = slowMoBigPrice.text = thunderBigPrice.text = Constants.BigBoostersPackPrice + "<sprite=\"button_icons\" index=\"1\">";
		thunderSmallQuantity.text = shieldSmallQuantity.text = slowMoSmallQuantity.text = thunderSmallQuantity.text = "X" + Constants.SmallBoosterPackQuantity;
		thunderBigQuantity.text = shieldBigQuantity.text = slowMoBigQuantity.text = thunderBigQuantity.text = "X" + Constants.BigBoosterPackQuantity;

		// The index is reread on each Show only while the key exists. Index 0, 1 or 2 shows that
		// booster's small pack as free with its hand, and index 2 also shifts the content 700
		// units left.
		if (SecPlayerPrefs.SecurePlayerPrefs.HasKey("buy_booster_tutorial_idx"))
		{
			tutorIdx = SecPlayerPrefs.SecurePlayerPrefs.GetInt("buy_booster_tutorial_idx");
			if (tutorIdx == 0)
			{
				thunderSmallPrice.text = 0 + "<sprite=\"button_icons\" index=\"1\">";
				buyThunderTutorialHand.gameObject.SetActive(true);
				buyThunderTutorialHand.SetBool("visible", true);
			}
			else if (tutorIdx == 1)
			{
				slowMoSmallPrice.text = 0 + "<sprite=\"button_icons\" index=\"1\">";
				buySlowMoTutorialHand.gameObject.SetActive(true);
				buySlowMoTutorialHand.SetBool("visible", true);
			}
			else if (tutorIdx == 2)
			{
				shieldSmallPrice.text = 0 + "<sprite=\"button_icons\" index=\"1\">";
				buyShieldTutorialHand.gameObject.SetActive(true);
				buyShieldTutorialHand.SetBool("visible", true);
				contentRect.localPosition += new Vector3(-700, 0, 0);
			}
			// For any stored index the open-shop hand is hidden and the close button disabled; the
			// tutorial purchase re-enables it.
			openBoosterShopTutorHand.SetBool("visible", false);
			closeBtn.interactable = false;
		}
	}

	/// <summary>
	/// isBig selects the big or small pack. Rubies are stored as a float and truncated here; for
	/// example, with 150 stored and a price of 100, 50 are saved and the pack quantity is added to
	/// thunderCount under UltraAttackCount.
	/// </summary>
	public void BuyThunderStrike(bool isBig)
	{
		// During another booster's tutorial this purchase is ignored.
		if (tutorIdx > -1 && tutorIdx != 0)
		{
			return;
		}
		int rubyCount = 0;
		if (SecPlayerPrefs.SecurePlayerPrefs.HasKey("ruby"))
		{
			rubyCount = (int)SecPlayerPrefs.SecurePlayerPrefs.GetFloat("ruby");
		}
		int price = isBig ? Constants.BigBoostersPackPrice : Constants.SmallBoosterPackPrice;
		if (tutorIdx == 0 && !isBig)
		{
			price = 0;
		}
		int increaseQuantity = isBig ? Constants.BigBoosterPackQuantity : Constants.SmallBoosterPackQuantity;
		if (rubyCount >= price)
		{
			rubyCount -= price;
			thunderCount += increaseQuantity;
			SecPlayerPrefs.SecurePlayerPrefs.SetFloat("ruby", rubyCount);
			SecPlayerPrefs.SecurePlayerPrefs.SetInt("UltraAttackCount", thunderCount);
			escHandler.topPanel.RefreshCurrency();
			
			// The catch discards any exception from fetching or playing the sound, so the
			// achievement update still runs.
			try
			{				
				SPStudios.Tools.Singletons.Get<SfxManager>().PlayPurchaseRubySound();
			}catch(System.Exception ex){}

			AchievementHandler.OnBoostersBought(increaseQuantity);
		}
		else
		{
			// With too few rubies, a click sound plays and the NotEnoughCurrency menu opens
			// instead. The cast requires escHandler to be an EscHandlerMainMenu.
			try
			{				
				SPStudios.Tools.Singletons.Get<SfxManager>().PlayButtonClick();
			}catch(System.Exception ex){}
			((EscHandlerMainMenu)escHandler).NotEnoughCurrency.Show("buy thunderstrike", true);
		}

		// Runs whether or not the purchase went through. It restores the real price label, hides
		// the hand, re-enables close, leaves via the EscHandler stack, deletes the tutorial key
		// and saves the learned flag.
		if (tutorIdx == 0 && !isBig)
		{
			thunderSmallPrice.text = Constants.SmallBoosterPackPrice + "<sprite=\"button_icons\" index=\"1\">";
			buyThunderTutorialHand.SetBool("visible", false);
			closeBtn.interactable = true;
			openBoosterShopTutorHand.gameObject.SetActive(false);
			escHandler.BackByStack();
			SecPlayerPrefs.SecurePlayerPrefs.DeleteKey("buy_booster_tutorial_idx");
			SecPlayerPrefs.SecurePlayerPrefs.SetBool("buy_thunder_is_learned", true);
			tutorIdx = -1;
		}
	}

	/// <summary>
	/// Same flow as BuyThunderStrike for slow motion, with tutorial index 1 and the SlowMotionCount
	/// key.
	/// </summary>
	public void BySlowMo(bool isBig)
	{
		if (tutorIdx > -1 && tutorIdx != 1)
		{
			return;
		}
		int rubyCount = 0;
		if (SecPlayerPrefs.SecurePlayerPrefs.HasKey("ruby"))
		{
			rubyCount = (int)SecPlayerPrefs.SecurePlayerPrefs.GetFloat("ruby");
		}
		int price = isBig ? Constants.BigBoostersPackPrice : Constants.SmallBoosterPackPrice;
		if (tutorIdx == 1 && !isBig)
		{
			price = 0;
		}
		int increaseQuantity = isBig ? Constants.BigBoosterPackQuantity : Constants.SmallBoosterPackQuantity;
		if (rubyCount >= price)
		{
			rubyCount -= price;
			slowMotionCount += increaseQuantity;
			SecPlayerPrefs.SecurePlayerPrefs.SetFloat("ruby", rubyCount);
			SecPlayerPrefs.SecurePlayerPrefs.SetInt("SlowMotionCount", slowMotionCount);
			escHandler.topPanel.RefreshCurrency();
			
			try
			{				
				SPStudios.Tools.Singletons.Get<SfxManager>().PlayPurchaseRubySound();
			}catch(System.Exception ex){}

			AchievementHandler.OnBoostersBought(increaseQuantity);
		}
		else
		{
			try
			{				
				SPStudios.Tools.Singletons.Get<SfxManager>().PlayButtonClick();
			}catch(System.Exception ex){}
			((EscHandlerMainMenu)escHandler).NotEnoughCurrency.Show("buy slowmo", true);
		}
		if (tutorIdx == 1 && !isBig)
		{
			slowMoSmallPrice.text = Constants.SmallBoosterPackPrice + "<sprite=\"button_icons\" index=\"1\">";
			buySlowMoTutorialHand.SetBool("visible", false);
			closeBtn.interactable = true;
			openBoosterShopTutorHand.gameObject.SetActive(false);
			escHandler.BackByStack();
			SecPlayerPrefs.SecurePlayerPrefs.DeleteKey("buy_booster_tutorial_idx");
			SecPlayerPrefs.SecurePlayerPrefs.SetBool("buy_slowmo_is_learned", true);
			tutorIdx = -1;
		}
	}

	/// <summary>
	/// Same flow for shields, with tutorial index 2 and the ShieldCount key.
	/// </summary>
	public void BuyShield(bool isBig)
	{
		if (tutorIdx > -1 && tutorIdx != 2)
		{
			return;
		}
		int rubyCount = 0;
		if (SecPlayerPrefs.SecurePlayerPrefs.HasKey("ruby"))
		{
			rubyCount = (int)SecPlayerPrefs.SecurePlayerPrefs.GetFloat("ruby");
		}
		int price = isBig ? Constants.BigBoostersPackPrice : Constants.SmallBoosterPackPrice;
		if (tutorIdx == 2 && !isBig)
		{
			price = 0;
		}
		int increaseQuantity = isBig ? Constants.BigBoosterPackQuantity : Constants.SmallBoosterPackQuantity;
		if (rubyCount >= price)
		{
			rubyCount -= price;
			shieldCount += increaseQuantity;
			SecPlayerPrefs.SecurePlayerPrefs.SetFloat("ruby", rubyCount);
			SecPlayerPrefs.SecurePlayerPrefs.SetInt("ShieldCount", shieldCount);
			escHandler.topPanel.RefreshCurrency();
			
			try
			{				
				SPStudios.Tools.Singletons.Get<SfxManager>().PlayPurchaseRubySound();
			}catch(System.Exception ex){}

			AchievementHandler.OnBoostersBought(increaseQuantity);
		}
		else
		{
			try
			{				
				SPStudios.Tools.Singletons.Get<SfxManager>().PlayButtonClick();
			}catch(System.Exception ex){}
			((EscHandlerMainMenu)escHandler).NotEnoughCurrency.Show("buy shield", true);
		}
		if (tutorIdx == 2 && !isBig)
		{
			shieldSmallPrice.text = Constants.SmallBoosterPackPrice + "<sprite=\"button_icons\" index=\"1\">";
			buyShieldTutorialHand.SetBool("visible", false);
			closeBtn.interactable = true;
			openBoosterShopTutorHand.gameObject.SetActive(false);
			escHandler.BackByStack();
			SecPlayerPrefs.SecurePlayerPrefs.DeleteKey("buy_booster_tutorial_idx");
			SecPlayerPrefs.SecurePlayerPrefs.SetBool("buy_shield_is_learned", true);
			tutorIdx = -1;
		}
	}

	/// <summary>
	/// Hides the tutorial hands only on a real hide; the visible check matches base.Hide's own
	/// early return.
	/// </summary>
	public override void Hide()
	{
		if (!visible)
		{
			return;
		}
		base.Hide();
		buyShieldTutorialHand.gameObject.SetActive(false);
		buySlowMoTutorialHand.gameObject.SetActive(false);
		buyThunderTutorialHand.gameObject.SetActive(false);
	}
}
