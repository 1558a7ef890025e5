/*
 * Shows one inventory item as a tile in a scrollable list, with a pooled icon and tier markers,
 * and turns a press on it into either a selection or a drag of a pooled world object. Setup must
 * run first, because it sizes and parents the tile, spawns the icon and caches the Animator.
 * OnPointerDown schedules the drag to start after a short hold, and OnPointerUp either starts it
 * at once on a downward swipe or ends the touch. Update follows touch 0, moves the dragged object,
 * and calls TouchEnd when the finger lifts. TouchEnd then tells the harbor what happened, using
 * the slot that the world object last hovered.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Analytics;
using SPStudios.Tools;

public class InventoryUIItem : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
	[SerializeField] private RectTransform iconContainer;
	[SerializeField] private GameObject tiersIconsParent;
	[SerializeField] private GameObject[] tierIcons;
	[SerializeField] private GameObject newIcon;
	[SerializeField] private GameObject selectedShine;
	Animator mAnimator;
	UnityEngine.Analytics.EventTrigger eventTrigger;

	public RectTransform mRect;
	GameObject iconObj;
	public float Width;
	/// <summary>
	/// These static scratch fields are shared by every tile. Because itemWorldObj is static, only
	/// one dragged object is tracked at a time.
	/// </summary>
	static Vector2 tmpVector;
	static RectTransform tmpRect;
	static InventoryWorldItem itemWorldObj;

	string itemName;
	int itemTier;
	int itemType;
	bool[] activeSlots;

	bool touchStarted;
	/// <summary>
	/// The touch state is static, so a press on any tile overwrites the start and current positions
	/// for all tiles.
	/// </summary>
	static Touch touch;
	static Vector3 touchPos;
	static Vector3 touchStartPos;

	public static Camera mainCamera;
	public static HarborScript harbor;
	int inventoryIdx;
	public static ScrollRect inventoryScroll;
	public static bool scrollDisabledForTutor;
	private bool haveNewIcon;

	static InventoryHullIcon hullIcon;
	static UpgradeDetailScript upgradeDetail;

	public void Setup (string itemName, int type, int tier, bool isCat, bool[] activeCatSlots, bool isNew, RectTransform container) {
		this.itemName = itemName;
		this.itemTier = tier;
		this.activeSlots = activeCatSlots;
		this.itemType = type;

		// Tier markers light up to the tier, so tier 3 activates icons 0, 1 and 2.
		for (int i = 0; i < tierIcons.Length; i++) {
			tierIcons[i].SetActive(itemTier > i);
		}

		mRect = GetComponent<RectTransform>();
		// Only the x of sizeDelta changes: 270 for catapult tiles, 500 for the rest.
		Width = isCat ? 270 : 500;
		tmpVector = mRect.sizeDelta;
		tmpVector.x = Width;
		mRect.sizeDelta = tmpVector;

		mRect.SetParent(container);

		haveNewIcon = isNew;
		newIcon.SetActive(isNew);

		iconObj = null;
		hullIcon = null;
		// Catapult icons are found by name alone, and other items by name plus tier, such as the
		// "_ui_level2" suffix for tier 2.
		if (itemType == (int)HarborScript.inventoryItemType.Catipult) {
			iconObj = QuickPool.ObjectsPool.Spawn(itemName + "_ui");
		} else {
			iconObj = QuickPool.ObjectsPool.Spawn(itemName + "_ui_level" + tier);
		}

		// On a failed spawn the method returns before the icon is parented and before mAnimator is
		// cached.
		if (iconObj == null) {
			Debug.Log("cant spawn: " + itemName + tier + "_ui_level");
			return;
		}

		if (itemType == (int)HarborScript.inventoryItemType.Catipult) {
			hullIcon = iconObj.GetComponent<InventoryHullIcon>();
			// activeCatSlots is indexed up to CatSlots.Length, so it must have at least that many
			// entries.
			for (int i = 0; i < hullIcon.CatSlots.Length; i++) {
				hullIcon.CatSlots[i].SetActive(activeCatSlots[i]);
			}
			for (int i = 0; i < hullIcon.bodyUpgradeDetails.Length; i++) {
				upgradeDetail = hullIcon.bodyUpgradeDetails[i];
				upgradeDetail.gameObject.SetActive(itemTier >= upgradeDetail.EneabledAtTier);
			}
		}

		tmpRect = iconObj.GetComponent<RectTransform>();
		tmpRect.SetParent(iconContainer);
		tmpRect.localPosition = Vector3.zero;
		tmpRect.localScale = Vector3.one;

		// Clears the shared position that an earlier tile may have left.
		touchPos = Vector3.zero;

		mAnimator = GetComponent<Animator>();
	}

	public void SetIdxInInventory(int idx) {
		inventoryIdx = idx;
	}

	public void SetSelected(bool selected) {
		mAnimator.SetTrigger(selected ? "Highlighted" : "Normal");
	}

	public void Despawn () {
		// ReferenceEquals tests the C# reference and skips Unity's overloaded null check.
		if (object.ReferenceEquals(iconObj, null) == false) {
			tmpRect = iconObj.GetComponent<RectTransform>();
			tmpRect.SetParent(null);
			QuickPool.ObjectsPool.Despawn(iconObj);
		}

		mRect.SetParent(null);
		QuickPool.ObjectsPool.Despawn(gameObject);
	}

	#region IPointerDownHandler implementation
	public void OnPointerDown (PointerEventData eventData) {
		// Presses are ignored while a fuse runs or during the exit tutorial.
		if (HarborScript.inFuseProcess || ShipyardUIScript.inExitShipyardTutorial) return;

		// Reads touch 0 directly rather than eventData, so a touch must be present.
		touch = Input.GetTouch(0);
		touchStartPos = mainCamera.ScreenToWorldPoint(touch.position);
		touchStarted = true;
		// The drag begins after a 0.15 s hold unless the release or TouchEnd cancels it first.
		Invoke("SpawnItemWorld", 0.15f);
	}
	#endregion

	#region IPointerUpHandler implementation
	public void OnPointerUp (PointerEventData eventData) {
		// If a drag is already running, Update's TouchEnd finishes it instead.
		if (itemWorldObj != null || HarborScript.inFuseProcess || ShipyardUIScript.inExitShipyardTutorial) return;

		// The position updates only while the touch is still active; otherwise the last value set
		// by Update stands.
		if (Input.touchCount > 0) {
			touch = Input.GetTouch(0);
			if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled) {
				touchPos = mainCamera.ScreenToWorldPoint(touch.position);
			}
		}

		// Almost no sideways movement while moving down past a tap's tolerance counts as a swipe,
		// so the drag starts at once.
		if (Mathf.Abs(touchStartPos.x - touchPos.x) < 0.04f && touchStartPos.y - touchPos.y >= 0.005f) {
			// For example, a start of (1.00, 2.00) and an end of (1.02, 1.99) give dx 0.02 < 0.04
			// and dy 0.01 ≥ 0.005. The delay is dropped and the drag starts, then continues in
			// Update until the finger lifts.
			CancelInvoke("SpawnItemWorld");
			
			SpawnItemWorld();
		} else {
			TouchEnd();
		}
	}
	#endregion

	void TouchEnd () {
		// This guard makes the method run only once, even though both OnPointerUp and Update call
		// it.
		if (!touchStarted) return;

		touchStarted = false;
		// Scrolling comes back unless the tutorial has locked it.
		inventoryScroll.enabled = !scrollDisabledForTutor;
		CancelInvoke("SpawnItemWorld");
		
		iconObj.SetActive(true);
		tiersIconsParent.SetActive(true);
		selectedShine.SetActive(true);
		newIcon.SetActive(haveNewIcon);

		if (itemWorldObj != null) {
			// An incorrect drop fires no harbor action, and the world object is still despawned.
			if (itemWorldObj.CorrectDrag) {
				if (itemWorldObj.DraggedSlotIdx == -1) { //catipult merge
					harbor.Fuse(itemWorldObj.transform.position);
				} else if (itemWorldObj.DraggedSlotIdx == -2) { //sell item
					harbor.SellItemByIdx(inventoryIdx);
				} else { //install item
					harbor.ItemInstalledOnShip(inventoryIdx, itemWorldObj.DraggedSlotIdx);
				}
			}
			itemWorldObj.DespawnWithDelay();
			itemWorldObj = null;
		} else if (Vector3.Distance(touchStartPos, touchPos) < 0.005f) { //item selected for inspection
			harbor.InventorySelectionChanged(inventoryIdx);
			Singletons.Get<SfxManager>().PlayButtonClick();
		}

		// Runs after every press that got past the touchStarted guard, whether it ended in a drop,
		// a tap or neither.
		harbor.ItemDragEnd();
	}
	
	void SpawnItemWorld () {
		// Stops if the touch already ended before the delayed call fired.
		if (!touchStarted) return;

		inventoryScroll.enabled = false;
		harbor.ItemDragStart(inventoryIdx);
		iconObj.SetActive(false);
		tiersIconsParent.SetActive(false);
		selectedShine.SetActive(false);
		newIcon.SetActive(false);
		if (itemType == (int)HarborScript.inventoryItemType.Catipult) {
			// The world object spawns under the finger and is named by the same rule as the icon,
			// with "_world" in place of "_ui".
			itemWorldObj = QuickPool.ObjectsPool.Spawn(itemName + "_world", touchPos).GetComponent<InventoryWorldItem>();
		} else {
			itemWorldObj = QuickPool.ObjectsPool.Spawn(itemName + "_world_level" + itemTier, touchPos).GetComponent<InventoryWorldItem>();
		}
		itemWorldObj.Init(itemType, activeSlots, itemTier);
	}

	void Update () {
		if (!touchStarted) return;

		if (Input.touchCount > 0) {
			touch = Input.GetTouch(0);
			// A lifted or cancelled touch ends the interaction; otherwise the current world
			// position is tracked.
			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
				TouchEnd();
			} else {
				touchPos = mainCamera.ScreenToWorldPoint(touch.position);
			}
		}

		if (itemWorldObj != null) {
			// The dragged object follows the finger every frame.
			itemWorldObj.transform.position = touchPos;
		}
	}
}
