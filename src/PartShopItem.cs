/*
 * Shop entry for one ship part that can be shown in any of four sets: classic, rome, viking and
 * china. Each set method records the set index and name and activates only that set's objects. It
 * also points fixedIcon and brokenIcon at that set's images, then updates the view. Other methods
 * hide the buy and fix buttons through animator flags and attach a tutorial hand to the fix
 * button.
 */
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PartShopItem : ItemWithDescription
{
	[SerializeField]
	private string partName;

	[SerializeField]
	private GameObject[] classicStuff;

	[SerializeField]
	private Image fixedClassicIcon;

	[SerializeField]
	private Image brokenClassicIcon;

	[SerializeField]
	private GameObject[] romeStuff;

	[SerializeField]
	private Image fixedRomeIcon;

	[SerializeField]
	private Image brokenRomeIcon;

	[SerializeField]
	private GameObject[] vikingStuff;

	[SerializeField]
	private Image fixedVikingIcon;

	[SerializeField]
	private Image brokenVikingIcon;

	[SerializeField]
	private GameObject[] chinaStuff;

	[SerializeField]
	private Image fixedChinaIcon;

	[SerializeField]
	private Image brokenChinaIcon;

	[SerializeField]
	private GameObject fixBtn;

	[SerializeField]
	private GameObject buyBtn;

	[SerializeField]
	private TextMeshProUGUI fixPrice;

	[SerializeField]
	private TextMeshProUGUI buyPrice;

	[SerializeField]
	private int idxInScroll;

	private Image fixedIcon;

	private Image brokenIcon;

	/// <summary>
	/// Classic is the default set name. fixedIcon and brokenIcon stay null until a set method runs.
	/// </summary>
	private string currentSelectedSet = "classic";

	private int setIdx;

	private InventoryScript.InventoryHullData _inventoryHullData;

	private InventoryScript.InventoryWeaponData _inventoryWeaponData;

	private int itemTier = -1;

	private PartShopMenu partShopMenu;

	private bool foundBrokenPart;

	private bool dontShowButtonsForTutorial;

	private bool inFixTutorial;

	/// <summary>
	/// Write-only; there is no getter.
	/// </summary>
	public bool DontShowButtonsForTutorial
	{
		set
		{
			dontShowButtonsForTutorial = value;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// The parent PartShopMenu is looked up once here.
		partShopMenu = GetComponentInParent<PartShopMenu>();
	}

	public void SelectClassicSet()
	{
		setIdx = 0;
		currentSelectedSet = "classic";
		// The loop length comes from classicStuff for all four arrays, so each set's array must be
		// at least that long.
		for (int i = 0; i < classicStuff.Length; i++)
		{
			classicStuff[i].SetActive(true);
			romeStuff[i].SetActive(false);
			vikingStuff[i].SetActive(false);
			chinaStuff[i].SetActive(false);
		}
		fixedIcon = fixedClassicIcon;
		brokenIcon = brokenClassicIcon;
		UpdateView();
	}

	public void SelectRomeSet()
	{
		setIdx = 1;
		currentSelectedSet = "rome";
		for (int i = 0; i < classicStuff.Length; i++)
		{
			classicStuff[i].SetActive(false);
			romeStuff[i].SetActive(true);
			vikingStuff[i].SetActive(false);
			chinaStuff[i].SetActive(false);
		}
		fixedIcon = fixedRomeIcon;
		brokenIcon = brokenRomeIcon;
		UpdateView();
	}

	public void SelectVikingSet()
	{
		setIdx = 2;
		currentSelectedSet = "viking";
		for (int i = 0; i < classicStuff.Length; i++)
		{
			classicStuff[i].SetActive(false);
			romeStuff[i].SetActive(false);
			vikingStuff[i].SetActive(true);
			chinaStuff[i].SetActive(false);
		}
		fixedIcon = fixedVikingIcon;
		brokenIcon = brokenVikingIcon;
		UpdateView();
	}

	public void SelectChinaSet()
	{
		setIdx = 3;
		currentSelectedSet = "china";
		for (int i = 0; i < classicStuff.Length; i++)
		{
			classicStuff[i].SetActive(false);
			romeStuff[i].SetActive(false);
			vikingStuff[i].SetActive(false);
			chinaStuff[i].SetActive(true);
		}
		fixedIcon = fixedChinaIcon;
		brokenIcon = brokenChinaIcon;
		UpdateView();
	}

	private void UpdateView()
	{
	}

	public void UpdateSelection(bool selected)
	{
	}

	public void FixPart()
	{
	}

	public void BuyPart()
	{
	}

	public void UpdateScreenAfterShipIap()
	{
	}

	public void HideBuyAndFixBtn()
	{
		// Clearing both animator flags hides the buy and fix buttons together.
		mAnimator.SetBool("buy_btn_visible", false);
		mAnimator.SetBool("fix_btn_visible", false);
	}

	public void ShowFixTutorialHand(RectTransform handTransform)
	{
		inFixTutorial = true;
		// Parenting the hand to the fix button makes it follow the button. Resetting localScale to
		// 1 makes it take on the button's scale.
		handTransform.SetParent(fixBtn.GetComponent<RectTransform>());
		handTransform.localScale = Vector3.one;
		// The offset is measured from the fix button's pivot; the Vector2 becomes a Vector3 with z
		// set to 0.
		handTransform.localPosition = new Vector2(250f, -100f);
	}
}
