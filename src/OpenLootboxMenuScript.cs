using QuickPool;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Opens a lootbox, either one stored in the inventory or one just bought, puts its drops into the
/// inventory and fills the drop preview menu.
/// </summary>
public class OpenLootboxMenuScript : BaseUIMenu
{
	[SerializeField]
	private GameObject[] lootboxIcons;

	/// <summary>
	/// -1 marks a bought lootbox, held in mLootbox. A value of zero or more is an index into
	/// lootboxesList.
	/// </summary>
	private int lootboxIdx;

	private bool mustShowStuffAfterGameplay;

	private InventoryScript.Lootbox mLootbox;

	public override void Show(bool goingBack = false)
	{
		if (visible)
		{
			return;
		}
		base.Show(goingBack);
		// The pulse animation starts only after the show transition has finished.
		Invoke("setPulse", visibilityChangeDuration);
	}

	public override void Hide()
	{
		if (visible)
		{
			CancelInvoke("setPulse");
			mAnimator.SetBool("pulse", false);
			base.Hide();
		}
	}

	private void setPulse()
	{
		mAnimator.SetBool("pulse", true);
	}

	public void SetLootboxIdx(int idx, bool b = false)
	{
		for (int i = 0; i < lootboxIcons.Length; i++)
		{
			lootboxIcons[i].SetActive(i == 0);
		}
		mustShowStuffAfterGameplay = b;
		lootboxIdx = idx;
	}

	public void SetBoughtLootbox(InventoryScript.Lootbox box, int iconIdx)
	{
		for (int i = 0; i < lootboxIcons.Length; i++)
		{
			lootboxIcons[i].SetActive(i == iconIdx);
		}
		mLootbox = box;
		// A negative index makes OpenLootbox use mLootbox as given and report the drops with the
		// "Shop" source.
		lootboxIdx = -1;
		mustShowStuffAfterGameplay = false;
	}

	public void OpenLootbox()
	{
		sfxManager.PlayLootboxOpenSound();
		if (lootboxIdx >= 0)
		{
			mLootbox = InventoryScript.lootboxesInventory.lootboxesList[lootboxIdx];
		}
		// The currency preview is filled only when the box holds at least one currency.
		if (mLootbox.piastres > 0 || mLootbox.ruby > 0 || mLootbox.mana > 0)
		{
			((EscHandlerMainMenu)escHandler).DropPreviewMenu.SetCurrencyDrop(mLootbox.piastres, mLootbox.ruby, mLootbox.mana);
		}
		// Each random item rolls 0..100 inclusive. A value under HullDropProbability gives a hull,
		// and anything else gives a weapon.
		for (int i = 0; i < mLootbox.randItemsCount; i++)
		{
			GameObject val = ObjectsPool.Spawn("DropPreviewItem", Vector3.zero, Quaternion.identity);
			DropPreviewItem component = val.GetComponent<DropPreviewItem>();
			if (Random.Range(0, 101) < Constants.HullDropProbability)
			{
				InventoryScript.InventoryHullData inventoryHullData = InventoryScript.DropHull();
				InventoryScript.AddToInventory(inventoryHullData);
				InventoryScript.SaveInventory();
				AnalyticsEventsHandler.TrackItemDrop(inventoryHullData, (lootboxIdx >= 0) ? "Lootbox" : "Shop");
				component.UpdateView(inventoryHullData);
			}
			else
			{
				InventoryScript.InventoryWeaponData inventoryWeaponData = InventoryScript.DropWeapon();
				InventoryScript.AddToInventory(inventoryWeaponData);
				InventoryScript.SaveInventory();
				AnalyticsEventsHandler.TrackItemDrop(inventoryWeaponData, (lootboxIdx >= 0) ? "Lootbox" : "Shop");
				component.UpdateView(inventoryWeaponData);
			}
			((EscHandlerMainMenu)escHandler).DropPreviewMenu.AddItem(component);
		}
		// Guaranteed items are a comma-separated id list. Bought boxes sort them by the "hull_" or
		// "cat_" prefix, or by a random roll for other ids. Stored boxes treat any id not found in
		// weaponsData as a hull.
		if (mLootbox.garanteedItems.Length > 0)
		{
			string[] array = mLootbox.garanteedItems.Split(',');
			for (int i = 0; i < array.Length; i++)
			{
				GameObject val2 = ObjectsPool.Spawn("DropPreviewItem", Vector3.zero, Quaternion.identity);
				DropPreviewItem component2 = val2.GetComponent<DropPreviewItem>();
				if (lootboxIdx < 0)
				{
					if (array[i].StartsWith("hull_"))
					{
						InventoryScript.InventoryHullData inventoryHullData2 = InventoryScript.DropHull(array[i]);
						InventoryScript.AddToInventory(inventoryHullData2);
						AnalyticsEventsHandler.TrackItemDrop(inventoryHullData2, "Shop");
						component2.UpdateView(inventoryHullData2);
						((EscHandlerMainMenu)escHandler).DropPreviewMenu.AddItem(component2);
					}
					else if (array[i].StartsWith("cat_"))
					{
						InventoryScript.InventoryWeaponData inventoryWeaponData2 = InventoryScript.DropWeapon(array[i]);
						InventoryScript.AddToInventory(inventoryWeaponData2);
						component2.UpdateView(inventoryWeaponData2);
						AnalyticsEventsHandler.TrackItemDrop(inventoryWeaponData2, "Shop");
						((EscHandlerMainMenu)escHandler).DropPreviewMenu.AddItem(component2);
					}
					else if (Random.Range(0, 101) < Constants.HullDropProbability)
					{
						InventoryScript.InventoryHullData inventoryHullData3 = InventoryScript.DropHull(array[i]);
						InventoryScript.AddToInventory(inventoryHullData3);
						AnalyticsEventsHandler.TrackItemDrop(inventoryHullData3, "Shop");
						((EscHandlerMainMenu)escHandler).DropPreviewMenu.AddItem(component2);
						component2.UpdateView(inventoryHullData3);
					}
					else
					{
						InventoryScript.InventoryWeaponData inventoryWeaponData3 = InventoryScript.DropWeapon(array[i]);
						InventoryScript.AddToInventory(inventoryWeaponData3);
						AnalyticsEventsHandler.TrackItemDrop(inventoryWeaponData3, "Shop");
						((EscHandlerMainMenu)escHandler).DropPreviewMenu.AddItem(component2);
						component2.UpdateView(inventoryWeaponData3);
					}
				}
				else
				{
					if (InventoryScript.weaponsData.ContainsKey(array[i]))
					{
						InventoryScript.InventoryWeaponData inventoryWeaponData4 = InventoryScript.DropWeapon(array[i]);
						InventoryScript.AddToInventory(inventoryWeaponData4);
						AnalyticsEventsHandler.TrackItemDrop(inventoryWeaponData4, "Lootbox");
						component2.UpdateView(inventoryWeaponData4);
					}
					else
					{
						InventoryScript.InventoryHullData inventoryHullData4 = InventoryScript.DropHull(array[i]);
						InventoryScript.AddToInventory(inventoryHullData4);
						AnalyticsEventsHandler.TrackItemDrop(inventoryHullData4, "Lootbox");
						component2.UpdateView(inventoryHullData4);
					}
					((EscHandlerMainMenu)escHandler).DropPreviewMenu.AddItem(component2);
				}
			}
		}
		// The unlocked patterns are saved again as one comma-joined string. Remove drops the
		// trailing comma, so "a,b," is stored as "a,b".
		StringBuilder stringBuilder = new StringBuilder(string.Empty);
		LevelsLibrary.LoadAvailiblePatterns();
		foreach (string unlockedPattern in LevelsLibrary.unlockedPatterns)
		{
			stringBuilder.Append(unlockedPattern).Append(",");
		}
		stringBuilder.Remove(stringBuilder.Length - 1, 1);
		SecPlayerPrefs.SecurePlayerPrefs.SetString("unlocked_patterns", stringBuilder.ToString());
		InventoryScript.SaveInventory();
		// Opening any box while the open-box tutorial is active marks that tutorial complete.
		if (EscHandlerMainMenu.InOpenLootboxTutorial)
		{
			SecPlayerPrefs.SecurePlayerPrefs.SetBool("open_box_tutor_complete", true);
			EscHandlerMainMenu.InOpenLootboxTutorial = false;
			EscHandlerMainMenu.RequiredStuffShown = false;
		}
		// Only stored boxes are removed from the list. The index is read above, before RemoveAt,
		// so it still points at the box that was opened.
		if (lootboxIdx >= 0)
		{
			InventoryScript.lootboxesInventory.lootboxesList.RemoveAt(lootboxIdx);
			InventoryScript.SaveLootboxes();
			DropPreviewMenu.MustShowMapStuff = mustShowStuffAfterGameplay;
			mustShowStuffAfterGameplay = false;
			((EscHandlerMainMenu)escHandler).harborUi.RefreshLootboxes(false);
		}
		// Asks the harbor to rebuild its inventory view, since new items were added above.
		HarborScript.shouldRebuildInventory = true;
		Hide();
	}

	/// <summary>
	/// The drop preview menu opens only once this menu has finished deactivating.
	/// </summary>
	protected override void BeforeDeactivateSelf()
	{
		((EscHandlerMainMenu)escHandler).DropPreviewMenu.Show(false);
	}
}
