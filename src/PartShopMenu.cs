/*
 * Drives a shop screen that shows one part set at a time across a shared array of PartShopItem
 * entries. Each Select...Set method switches every item to that set, records the open set in
 * openSetIdx (0 classic, 1 Rome, 2 Viking, 3 China), updates the stats and moves the scroll
 * content. Choosing the classic set can also start a fix tutorial from a saved index. That
 * tutorial locks the back button and hides the other items' buttons until DisableFixTutorial
 * releases them and passes an index on to the install tutorial.
 */
using UnityEngine;
using UnityEngine.UI;
using SecPlayerPrefs;
using SmartLocalization;
using DG.Tweening;

public class PartShopMenu : BaseUIMenu
{
	#region variables

	public PartShopItem[] items;
	public Image itemFeatureIcon;
	public Image itemTypeIcon;
	public Text itemCurrentLevel;
	public Text itemCurrentValue;
	public Sprite AttackIcon;
	public Sprite DefenceIcon;
	public Sprite[] weaponFeatureIcons;
	public Sprite[] bodyFeatureIcons;
	[SerializeField]
	private RectTransform fixTutorialHand;
	[SerializeField]
	private RectTransform goBackTutorHand;
	[SerializeField]
	private Button backButton;
	[SerializeField]
	private RectTransform scrollContentRect;
	[SerializeField]
	private Text lvlText;
	[SerializeField]
	private Text collectionText;

    /// <summary>
    /// Stays -1 until the classic set reads a saved tutorial index; after that it holds that index
    /// plus one, which is the item that gets the hand.
    /// </summary>
    private int tutorIdx = -1;
    private int openSetIdx;

	public IapHandler IapHandler;
	#endregion

	public void SelectClassicSet()
	{
		foreach (PartShopItem item in items)
		{
			item.SelectClassicSet();
		}

        // Example: a stored value of 1 gives tutorIdx 2, so item 2 shows the hand, every other
        // item hides its buttons, and the content scrolls to x = -1140 (570 units per item).
        if (SecurePlayerPrefs.HasKey("must_show_fix_tutorial_idx"))
        {
            tutorIdx = SecPlayerPrefs.SecurePlayerPrefs.GetInt("must_show_fix_tutorial_idx") + 1;

            fixTutorialHand.gameObject.SetActive(true);
            fixTutorialHand.GetComponent<Animator>().SetBool("visible", true);

            backButton.interactable = false;

            for (int i = 0; i < items.Length; i++)
            {
                if (i == tutorIdx)
                {
                    items[i].ShowFixTutorialHand(fixTutorialHand);
                }
                else
                {
                    items[i].DontShowButtonsForTutorial = true;
                }
            }


			scrollContentRect.localPosition = new Vector2(-570 * tutorIdx, scrollContentRect.localPosition.y);
        }
        else
        {
            scrollContentRect.localPosition = new Vector2(0, scrollContentRect.localPosition.y);
        }

        openSetIdx = 0;

        UpdateCollectionStats();
	}

	public void SelectRomeSet()
	{
        scrollContentRect.localPosition = new Vector2(0, scrollContentRect.localPosition.y);

		foreach (PartShopItem item in items)
		{
			item.SelectRomeSet();
		}

        openSetIdx = 1;

        UpdateCollectionStats();

        // A short delay later item 0 becomes selected and every other item deselected; the classic
        // set skips this step.
        Invoke("SelectFirstItem", 0.01f);
	}

    private void SelectFirstItem()
    {
        SelectItemByIdx(0);
    }

	public void SelectVikingSet()
	{
        scrollContentRect.localPosition = new Vector2(0, scrollContentRect.localPosition.y);

		foreach (PartShopItem item in items)
		{
			item.SelectVikingSet();
		}

        openSetIdx = 2;

        UpdateCollectionStats();


        Invoke("SelectFirstItem", 0.01f);
	}

	public void SelectChinaSet()
	{
		scrollContentRect.localPosition = new Vector2(0, scrollContentRect.localPosition.y);

		foreach (PartShopItem item in items)
		{
			item.SelectChinaSet();
		}

		openSetIdx = 3;

		UpdateCollectionStats();


		Invoke("SelectFirstItem", 0.01f);
	}

	/// <summary>
	/// An index outside the array deselects every item.
	/// </summary>
	public void SelectItemByIdx(int idx)
	{
        for (int i = 0; i < items.Length; i++)
        {
            items[i].UpdateSelection(idx == i);
        }
	}

    public override void Hide()
    {
        // A second call while hidden returns here, so DisableTutorHand is not scheduled twice.
        if (!visible) return;

        foreach (PartShopItem item in items)
            item.HideBuyAndFixBtn();

        // Hides the back-tutorial hand 0.1 s before the hide transition ends.
        Invoke("DisableTutorHand", visibilityChangeDuration - 0.1f);

        base.Hide();
    }

    public void DisableFixTutorial()
    {
        fixTutorialHand.GetComponent<Animator>().SetBool("visible", false);

        backButton.interactable = true;
        foreach (PartShopItem item in items)
            item.DontShowButtonsForTutorial = false;
        

        goBackTutorHand.gameObject.SetActive(true);
        goBackTutorHand.GetComponent<Animator>().SetBool("visible", true);

        SecurePlayerPrefs.DeleteKey("must_show_fix_tutorial_idx");
        // Stores tutorIdx - 1, which is the value originally read from must_show_fix_tutorial_idx.
        SecurePlayerPrefs.SetInt("must_show_install_tutorial_idx", tutorIdx - 1);

        escHandler.BackByStack();
    }

    public void UpdateCollectionStats()
    {

    }

    private void DisableTutorHand()
    {
        goBackTutorHand.gameObject.SetActive(false);
    }

    public void UpdateInfoAfterShipIap()
    {
		// After a purchase only the China set (openSetIdx 3) is refreshed, and only through item
		// 0.
		if (openSetIdx != 3) {
			return;
		}

		items [0].UpdateScreenAfterShipIap();
    }
}
