using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The harbor, the home screen at the bottom of the menu stack (menuId "harbor"). It drives the
/// lootbox chests standing in the harbor, one chest per stored lootbox, and the hand that points
/// at a chest during the open-box tutorial.
/// </summary>
public class HarborUIScript : BaseUIMenu
{
	/// <summary>
	/// Set while the harbor gives way to the map (or the league result), so the chests stay in
	/// place while the camera slides away.
	/// </summary>
	public static bool goingToMap;

	/// <summary>
	/// Lootbox indexes that have just been added. Their chests play the presenting animation
	/// instead of the plain one; MapSceneManager drains the list one entry every 2 seconds.
	/// </summary>
	public static List<int> newLootboxesIdxes = new List<int>();

	/// <summary>
	/// Chest i shows lootbox i of InventoryScript.lootboxesInventory; chests without a box stay
	/// hidden.
	/// </summary>
	[SerializeField]
	private LootboxHarborChest[] lootboxChests;

	[SerializeField]
	private GameObject openLootboxTutorHand;

	[SerializeField]
	private int tutorCutoutSize = 600;

	private void Awake()
	{
		if (string.IsNullOrEmpty(menuId))
		{
			menuId = "harbor";
		}
	}

	public override void Show(bool goingBack = false)
	{
		if (visible)
		{
			return;
		}
		base.Show(goingBack);
		goingToMap = false;
		RefreshLootboxes(true);

		// The tutorial hand waits for the show animation, so it lands on the chest in its final
		// place.
		if (EscHandlerMainMenu.InOpenLootboxTutorial)
		{
			Invoke("ShowOpenLootboxTutorHand", visibilityChangeDuration);
		}

		// A league that ended while another screen was open is shown once the harbor is back.
		EscHandlerMainMenu mainEscHandler = escHandler as EscHandlerMainMenu;
		if (mainEscHandler != null && mainEscHandler.mapSceneMngr != null)
		{
			mainEscHandler.mapSceneMngr.TryShowLeagueEndByTimeoutIfNeeded();
		}
	}

	/// <summary>
	/// Chests are hidden with the harbor, except on the way to the map, where the camera slides
	/// up past them.
	/// </summary>
	public override void Hide()
	{
		if (!visible)
		{
			return;
		}
		base.Hide();
		CancelInvoke("ShowOpenLootboxTutorHand");
		HideOpenLootboxInfoTutorHand();
		if (!goingToMap)
		{
			SetChestsVisibility(false);
		}
	}

	/// <summary>
	/// Resets every chest to the lootbox of its index. With show set (map start, harbor shown) the
	/// chests of stored boxes appear at once; otherwise they appear only while the harbor is
	/// visible.
	/// </summary>
	public void RefreshLootboxes(bool show)
	{
		LootboxHarborChest.escHandler = escHandler as EscHandlerMainMenu;

		int boxesCount = 0;
		if (InventoryScript.lootboxesInventory.lootboxesList != null)
		{
			boxesCount = InventoryScript.lootboxesInventory.lootboxesList.Count;
		}

		for (int i = 0; i < lootboxChests.Length; i++)
		{
			if (i < boxesCount)
			{
				lootboxChests[i].Reset(i);
				lootboxChests[i].SetVisiblility(show || visible);
			}
			else
			{
				lootboxChests[i].SetVisiblility(false);
			}
		}
	}

	public void HideOpenLootboxInfoTutorHand()
	{
		if (openLootboxTutorHand != null)
		{
			openLootboxTutorHand.SetActive(false);
		}
	}

	private void SetChestsVisibility(bool v)
	{
		int boxesCount = 0;
		if (InventoryScript.lootboxesInventory.lootboxesList != null)
		{
			boxesCount = InventoryScript.lootboxesInventory.lootboxesList.Count;
		}
		for (int i = 0; i < lootboxChests.Length; i++)
		{
			lootboxChests[i].SetVisiblility(v && i < boxesCount);
		}
	}

	/// <summary>
	/// Points the hand at the first chest and cuts the tutorial blackout open over it; tapping
	/// the chest hides the blackout (LootboxHarborChest.OpenDetailsMenu) and the info menu hides
	/// the hand.
	/// </summary>
	private void ShowOpenLootboxTutorHand()
	{
		if (!visible || !EscHandlerMainMenu.InOpenLootboxTutorial || !EscHandlerMainMenu.RequiredStuffShown)
		{
			return;
		}
		if (lootboxChests.Length == 0 || InventoryScript.lootboxesInventory.lootboxesList == null || InventoryScript.lootboxesInventory.lootboxesList.Count == 0)
		{
			return;
		}

		Vector3 chestPos = lootboxChests[0].transform.position;
		if (openLootboxTutorHand != null)
		{
			openLootboxTutorHand.transform.position = chestPos;
			openLootboxTutorHand.SetActive(true);
		}
		if (escHandler.TutorBlackout != null)
		{
			Vector3 cutoutPos;
			RectTransformUtility.ScreenPointToWorldPointInRectangle((RectTransform)escHandler.TutorBlackout.transform, Camera.main.WorldToScreenPoint(chestPos), Camera.main, out cutoutPos);
			escHandler.TutorBlackout.SetCutoutOverUiObj(cutoutPos, tutorCutoutSize);
			escHandler.TutorBlackout.Show();
		}
	}
}
