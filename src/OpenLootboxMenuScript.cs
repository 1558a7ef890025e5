/*
 * Opens a lootbox and hands what it grants to the drop preview menu. The box is either one from
 * the saved lootbox list, chosen by index, or one bought in the shop and passed in. SetLootboxIdx
 * or SetBoughtLootbox must be called before OpenLootbox. An index of -1 marks a bought box; it
 * chooses the analytics source label and decides whether the box is removed from the saved list.
 * OpenLootbox passes currency amounts to the preview, adds random and guaranteed items to the
 * inventory, saves unlocked patterns and the inventory, and hides. The preview menu is shown when
 * this menu deactivates.
 */
using QuickPool;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class OpenLootboxMenuScript : BaseUIMenu
{
	[SerializeField]
	private GameObject[] lootboxIcons;

	private int lootboxIdx;

	private bool mustShowStuffAfterGameplay;

	private InventoryScript.Lootbox mLootbox;

	public override void Show(bool goingBack = false)
	{
		// Showing again while visible returns early, so setPulse is never scheduled twice.
		if (visible)
		{
			return;
		}
		base.Show(goingBack);
		// The pulse animation starts only after the show transition has had
		// visibilityChangeDuration to finish.
		Invoke("setPulse", visibilityChangeDuration);
	}

	public override void Hide()
	{
		if (visible)
		{
			// Cancelling the pending call keeps the pulse from turning on after the menu has been
			// hidden.
			CancelInvoke("setPulse");
			mAnimator.SetBool("pulse", false);
			base.Hide();
		}
	}

	private void setPulse()
	{
		mAnimator.SetBool("pulse", true);
	}

	public void SetLootboxIdx(int idx, bool showStuffAfterGameplay = false)
	{
		// For a box from the saved list, the first icon is shown whatever the index is.
		for (int i = 0; i < lootboxIcons.Length; i++)
		{
			lootboxIcons[i].SetActive(i == 0);
		}
		mustShowStuffAfterGameplay = showStuffAfterGameplay;
		lootboxIdx = idx;
	}

	public void SetBoughtLootbox(InventoryScript.Lootbox box, int iconIdx)
	{
		for (int i = 0; i < lootboxIcons.Length; i++)
		{
			lootboxIcons[i].SetActive(i == iconIdx);
		}
		mLootbox = box;
		// -1 tells OpenLootbox that this is a bought box and not an entry in the saved list.
		lootboxIdx = -1;
		mustShowStuffAfterGameplay = false;
	}

	public void OpenLootbox()
	{
		sfxManager.PlayLootboxOpenSound();
		if (lootboxIdx >= 0)
		{
			// The entry stays in the list until it is removed at the end of this method.
			mLootbox = InventoryScript.lootboxesInventory.lootboxesList[lootboxIdx];
		}
		if (mLootbox.piastres > 0 || mLootbox.ruby > 0 || mLootbox.mana > 0)
		{
			((EscHandlerMainMenu)escHandler).DropPreviewMenu.SetCurrencyDrop(mLootbox.piastres, mLootbox.ruby, mLootbox.mana);
		}
		for (int i = 0; i < mLootbox.randItemsCount; i++)
		{
			GameObject previewObj = ObjectsPool.Spawn("DropPreviewItem", Vector3.zero, Quaternion.identity);
			DropPreviewItem previewItem = previewObj.GetComponent<DropPreviewItem>();
			// Random.Range(0, 101) returns an integer from 0 to 100. With a probability of 30, for
			// example, values 0–29 (30 of 101 outcomes) give a hull.
			if (Random.Range(0, 101) < Constants.HullDropProbability)
			{
				InventoryScript.InventoryHullData inventoryHullData = InventoryScript.DropHull();
				InventoryScript.AddToInventory(inventoryHullData);
				InventoryScript.SaveInventory();
				AnalyticsEventsHandler.TrackItemDrop(inventoryHullData, (lootboxIdx >= 0) ? "Lootbox" : "Shop");
				previewItem.UpdateView(inventoryHullData);
			}
			else
			{
				InventoryScript.InventoryWeaponData inventoryWeaponData = InventoryScript.DropWeapon();
				InventoryScript.AddToInventory(inventoryWeaponData);
				InventoryScript.SaveInventory();
				AnalyticsEventsHandler.TrackItemDrop(inventoryWeaponData, (lootboxIdx >= 0) ? "Lootbox" : "Shop");
				previewItem.UpdateView(inventoryWeaponData);
			}
			((EscHandlerMainMenu)escHandler).DropPreviewMenu.AddItem(previewItem);
		}
		// Guaranteed items are comma-separated ids; an empty string skips this block.
		if (mLootbox.garanteedItems.Length > 0)
		{
			string[] itemIds = mLootbox.garanteedItems.Split(',');
			for (int i = 0; i < itemIds.Length; i++)
			{
				GameObject previewObj = ObjectsPool.Spawn("DropPreviewItem", Vector3.zero, Quaternion.identity);
				DropPreviewItem previewItem = previewObj.GetComponent<DropPreviewItem>();
				// For a bought box, an id starting with "hull_" gives a hull and one starting with
				// "cat_" gives a weapon. Any other id picks a hull or a weapon at random with the
				// same hull probability and passes the id along. For a saved box, an id found in
				// weaponsData gives a weapon, and any other id gives a hull.
				if (lootboxIdx < 0)
				{
					if (itemIds[i].StartsWith("hull_"))
					{
						InventoryScript.InventoryHullData inventoryHullData = InventoryScript.DropHull(itemIds[i]);
						InventoryScript.AddToInventory(inventoryHullData);
						AnalyticsEventsHandler.TrackItemDrop(inventoryHullData, "Shop");
						previewItem.UpdateView(inventoryHullData);
						((EscHandlerMainMenu)escHandler).DropPreviewMenu.AddItem(previewItem);
					}
					else if (itemIds[i].StartsWith("cat_"))
					{
						InventoryScript.InventoryWeaponData inventoryWeaponData = InventoryScript.DropWeapon(itemIds[i]);
						InventoryScript.AddToInventory(inventoryWeaponData);
						previewItem.UpdateView(inventoryWeaponData);
						AnalyticsEventsHandler.TrackItemDrop(inventoryWeaponData, "Shop");
						((EscHandlerMainMenu)escHandler).DropPreviewMenu.AddItem(previewItem);
					}
					else if (Random.Range(0, 101) < Constants.HullDropProbability)
					{
						InventoryScript.InventoryHullData inventoryHullData = InventoryScript.DropHull(itemIds[i]);
						InventoryScript.AddToInventory(inventoryHullData);
						AnalyticsEventsHandler.TrackItemDrop(inventoryHullData, "Shop");
						((EscHandlerMainMenu)escHandler).DropPreviewMenu.AddItem(previewItem);
						previewItem.UpdateView(inventoryHullData);
					}
					else
					{
						InventoryScript.InventoryWeaponData inventoryWeaponData = InventoryScript.DropWeapon(itemIds[i]);
						InventoryScript.AddToInventory(inventoryWeaponData);
						AnalyticsEventsHandler.TrackItemDrop(inventoryWeaponData, "Shop");
						((EscHandlerMainMenu)escHandler).DropPreviewMenu.AddItem(previewItem);
						previewItem.UpdateView(inventoryWeaponData);
					}
				}
				else
				{
					if (InventoryScript.weaponsData.ContainsKey(itemIds[i]))
					{
						InventoryScript.InventoryWeaponData inventoryWeaponData = InventoryScript.DropWeapon(itemIds[i]);
						InventoryScript.AddToInventory(inventoryWeaponData);
						AnalyticsEventsHandler.TrackItemDrop(inventoryWeaponData, "Lootbox");
						previewItem.UpdateView(inventoryWeaponData);
					}
					else
					{
						InventoryScript.InventoryHullData inventoryHullData = InventoryScript.DropHull(itemIds[i]);
						InventoryScript.AddToInventory(inventoryHullData);
						AnalyticsEventsHandler.TrackItemDrop(inventoryHullData, "Lootbox");
						previewItem.UpdateView(inventoryHullData);
					}
					((EscHandlerMainMenu)escHandler).DropPreviewMenu.AddItem(previewItem);
				}
			}
		}
		// Builds a comma-joined list of unlocked patterns; the Remove call drops the trailing
		// comma.
		StringBuilder stringBuilder = new StringBuilder(string.Empty);
		LevelsLibrary.LoadAvailiblePatterns();
		foreach (string unlockedPattern in LevelsLibrary.unlockedPatterns)
		{
			stringBuilder.Append(unlockedPattern).Append(",");
		}
		stringBuilder.Remove(stringBuilder.Length - 1, 1);
		SecPlayerPrefs.SecurePlayerPrefs.SetString("unlocked_patterns", stringBuilder.ToString());
		InventoryScript.SaveInventory();
		// Opening a box during the tutorial marks the tutorial complete in saved prefs and clears
		// both flags.
		if (EscHandlerMainMenu.InOpenLootboxTutorial)
		{
			SecPlayerPrefs.SecurePlayerPrefs.SetBool("open_box_tutor_complete", true);
			EscHandlerMainMenu.InOpenLootboxTutorial = false;
			EscHandlerMainMenu.RequiredStuffShown = false;
		}
		if (lootboxIdx >= 0)
		{
			// The opened box is removed and the list is saved. The flag is passed on to
			// DropPreviewMenu and reset, so it is not used again for a later box.
			InventoryScript.lootboxesInventory.lootboxesList.RemoveAt(lootboxIdx);
			InventoryScript.SaveLootboxes();
			DropPreviewMenu.MustShowMapStuff = mustShowStuffAfterGameplay;
			mustShowStuffAfterGameplay = false;
			((EscHandlerMainMenu)escHandler).harborUi.RefreshLootboxes(false);
		}
		HarborScript.shouldRebuildInventory = true;
		Hide();
	}

	/// <summary>
	/// Shows the drop preview menu that OpenLootbox filled.
	/// </summary>
	protected override void BeforeDeactivateSelf()
	{
		((EscHandlerMainMenu)escHandler).DropPreviewMenu.Show(false);
	}
}
