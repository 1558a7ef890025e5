/*
 * Serves as the object that follows the finger while an inventory item is dragged. Init resets it
 * and sets which slots and tier details show. CollideWithSlot and LeftSlot record the hovered slot
 * and drive the Animator. On release, InventoryUIItem reads DraggedSlotIdx and CorrectDrag and
 * then calls DespawnWithDelay.
 */
using UnityEngine;

public class InventoryWorldItem : MonoBehaviour {
	[SerializeField] private GameObject[] slots;
	[SerializeField] UpgradeDetailScript[] bodyUpgradeDetails;

	int itemType;
	public int ItemType { get { return itemType; } }
	int draggedSlotIdx;
	public int DraggedSlotIdx { get { return draggedSlotIdx; } }
	bool correctDrag;
	public bool CorrectDrag { get { return correctDrag; } }
	bool draggedUpgrade;
	public bool DraggedUpgrade { get { return draggedUpgrade; } }
	bool draggedSell;
	public bool DraggedSell { get { return draggedSell; } }

	Animator mAnimator;
	static UpgradeDetailScript upgradeDetail;

	void Awake () {
		mAnimator = GetComponent<Animator>();
	}

	/// <summary>
	/// With the default tier of -1, the tier detail update is skipped.
	/// </summary>
	public void Init (int itemType, bool[] activeSlots, int tier = -1) {
		this.itemType = itemType;
		// -1 together with correctDrag false means no slot is hovered.
		draggedSlotIdx = -1;
		correctDrag = false;

		if (activeSlots != null) {
			for (int i = 0; i < slots.Length; i++) {
				// activeSlots needs at least slots.Length entries.
				slots[i].SetActive(activeSlots[i]);
			}
		}

		if (tier < 0) return;

		for (int i = 0; i < bodyUpgradeDetails.Length; i++) {
			upgradeDetail = bodyUpgradeDetails[i];
			upgradeDetail.gameObject.SetActive(tier >= upgradeDetail.EneabledAtTier);
		}
	}

	public void CollideWithSlot (int slotIdx, bool correct) {
		draggedSlotIdx = slotIdx;
		correctDrag = correct;

		mAnimator.SetBool("correctDrag", correct);
		mAnimator.SetBool("incorrectDrag", !correct);
	}

	public void LeftSlot (int idx) {
		// Leaving a slot other than the current one is ignored, so entering B before leaving A
		// keeps B recorded.
		if (idx != draggedSlotIdx) return;

		draggedSlotIdx = -1;
		correctDrag = false;

		mAnimator.SetBool("correctDrag", false);
		mAnimator.SetBool("incorrectDrag", false);
	}

	public void DespawnWithDelay () {
		mAnimator.SetBool("correctDrag", false);
		mAnimator.SetBool("incorrectDrag", false);
		// Moves the object far below the view, then returns it to the pool 0.04 s later.
		transform.position = Vector3.down * 1000f;
		Invoke("DespawnSelf", 0.04f);
	}

	void DespawnSelf () {
		QuickPool.ObjectsPool.Despawn(gameObject);
	}
}
