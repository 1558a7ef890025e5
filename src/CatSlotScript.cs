using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A place on a ship that holds one weapon (a slot, the cap slot or the hull slot), or, with no
/// ship above it, a drop zone of the shipyard (-1 fuse, -2 sell). In a fight it passes the
/// player's commands to the installed weapon. In the shipyard, while ItemsDragNDropEnabled, it
/// tells a dragged item whether it may be dropped here, and its installed weapon can be dragged
/// off: onto another slot, a zone, or away to take it off the ship.
/// </summary>
public class CatSlotScript : MonoBehaviour
{
	/// <summary>
	/// Set while the shipyard is open.
	/// </summary>
	public static bool ItemsDragNDropEnabled;

	/// <summary>
	/// Index a dropped item gets when this is not one of the ship's CatSlots: -1 the fuse zone, -2
	/// the sell zone; the hull slot takes hulls whatever its index.
	/// </summary>
	[SerializeField]
	private int slotIdx;

	private AngryWeapon weapon;

	private Collider2D mCollider;

	private GameObject harborWeapon;
	private string worldItemName;
	private int inventoryIdx = -1;

	private static HarborScript harbor;
	private bool touchStarted;
	private Vector2 touchStartPos;
	private InventoryWorldItem draggedItem;

	private void Awake()
	{
		mCollider = GetComponent<Collider2D>();
	}

	/// <summary>
	/// The weapon answers to touches on this slot's collider, or on its own when the slot has none.
	/// </summary>
	public void SetupWeapon(AngryWeapon weapon)
	{
		this.weapon = weapon;
		if (mCollider == null)
		{
			mCollider = GetComponent<Collider2D>();
		}
		if (mCollider != null)
		{
			weapon.TouchCollider = mCollider;
			return;
		}
		Transform weaponRoot = weapon.transform.parent != null ? weapon.transform.parent : weapon.transform;
		weapon.TouchCollider = weaponRoot.GetComponentInChildren<Collider2D>();
	}

	public void SetIsWeaponEnabled(bool enabled)
	{
		if (weapon == null)
		{
			return;
		}
		weapon.SetDisabled = !enabled;
		if (!enabled)
		{
			weapon.CancelDrag();
		}
	}

	public void SetBreakthrough()
	{
		if (weapon != null)
		{
			weapon.IsBreakThrough = true;
		}
	}

	public void SetStun()
	{
		if (weapon != null)
		{
			weapon.IsFreeze = true;
		}
	}

	public void SetElectric()
	{
		if (weapon != null)
		{
			weapon.IsElectric = true;
		}
	}

	public void DisableWeaponModifier()
	{
		if (weapon != null)
		{
			weapon.DisableAllModfiers();
		}
	}

	public void PlayAppear()
	{
		if (weapon != null)
		{
			weapon.PlayAppearAnimation();
		}
	}

	public void PlayDeath()
	{
		if (weapon != null)
		{
			weapon.DisableIfTouchStarted();
			weapon.PlayDeathAnimation();
		}
	}

	public void SwithWeaponSettingsForVs()
	{
		if (weapon != null)
		{
			weapon.SwithSettingsToVersus();
		}
	}

	/// <summary>
	/// Shipyard display: the weapon shown here, the pool name of its draggable copy and its index
	/// in InventoryScript.weaponInventory.weaponList.
	/// </summary>
	public void SetupHarborWeapon(GameObject weapon, string worldItemName, int inventoryIdx)
	{
		harborWeapon = weapon;
		this.worldItemName = worldItemName;
		this.inventoryIdx = inventoryIdx;
	}

	public void ClearHarborInstalledItem()
	{
		CancelItemDrag();
		harborWeapon = null;
		worldItemName = null;
		inventoryIdx = -1;
		weapon = null;
	}

	public void UpdateInventoryIdx(int newInventoryIdx)
	{
		inventoryIdx = newInventoryIdx;
	}

	/// <summary>
	/// Item type ids (WeaponUpgradeData.type; 5 is a hull) this place accepts: a ship slot those
	/// its hull's supported_items_per_slot lists for it (all weapons when the list is missing), the
	/// hull and cap slots hulls only, the shipyard zones everything. The ship's object is named
	/// after its hull.
	/// </summary>
	public bool IsWeaponTypeSupported(int type)
	{
		bool isHull = type == (int)HarborScript.inventoryItemType.Catipult;
		PlayerScript ship = GetComponentInParent<PlayerScript>();
		if (ship == null)
		{
			return true;
		}
		int idx = Array.IndexOf(ship.CatSlots, this);
		if (idx < 0)
		{
			return isHull;
		}
		if (isHull)
		{
			return false;
		}
		InventoryScript.HullUpgradeData hull;
		if (InventoryScript.hullsData == null || !InventoryScript.hullsData.TryGetValue(ship.name.Replace("(Clone)", "").Trim(), out hull)
			|| idx >= hull.supportedItemTypesPerSlot.Length || hull.supportedItemTypesPerSlot[idx] == null)
		{
			return true;
		}
		return Array.IndexOf(hull.supportedItemTypesPerSlot[idx], type) >= 0;
	}

	private int DropIdx()
	{
		PlayerScript ship = GetComponentInParent<PlayerScript>();
		int idx = ship != null ? Array.IndexOf(ship.CatSlots, this) : -1;
		return idx >= 0 ? idx : slotIdx;
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		if (!ItemsDragNDropEnabled)
		{
			return;
		}
		InventoryWorldItem item = other.GetComponentInParent<InventoryWorldItem>();
		if (item == null)
		{
			return;
		}
		if (IsHullPlaceFor(item))
		{
			return;
		}
		int idx = DropIdx();
		item.CollideWithSlot(idx, IsWeaponTypeSupported(item.ItemType));
		if (idx == -1 && FindHarbor())
		{
			harbor.HoverOverFuzeZone();
		}
	}

	/// <summary>
	/// The hull and cap places lie under the weapon slots; a weapon passing over them is left to
	/// the slots.
	/// </summary>
	private bool IsHullPlaceFor(InventoryWorldItem item)
	{
		PlayerScript ship = GetComponentInParent<PlayerScript>();
		return ship != null && Array.IndexOf(ship.CatSlots, this) < 0 && item.ItemType != (int)HarborScript.inventoryItemType.Catipult;
	}

	private void OnTriggerExit2D(Collider2D other)
	{
		InventoryWorldItem item = other.GetComponentInParent<InventoryWorldItem>();
		if (item == null || IsHullPlaceFor(item))
		{
			return;
		}
		int idx = DropIdx();
		item.LeftSlot(idx);
		if (idx == -1 && FindHarbor())
		{
			harbor.DruggedItemLeftFuzeZone();
		}
	}

	private bool FindHarbor()
	{
		if (harbor == null)
		{
			harbor = FindObjectOfType<HarborScript>();
		}
		return harbor != null;
	}

	/// <summary>
	/// Dragging the installed weapon in the shipyard: a touch that starts on this slot and moves 24
	/// pixels or more (less is ShipWeaponClick's tap) lifts a copy of it.
	/// </summary>
	private void Update()
	{
		if (harborWeapon == null || inventoryIdx < 0)
		{
			return;
		}
		if (!ItemsDragNDropEnabled || HarborScript.inFuseProcess)
		{
			CancelItemDrag();
			return;
		}
		if (Input.touchCount == 0 || mCollider == null)
		{
			return;
		}
		Touch touch = Input.GetTouch(0);
		Vector3 worldPos = Camera.main.ScreenToWorldPoint(touch.position);
		worldPos.z = 0f;
		if (touch.phase == TouchPhase.Began)
		{
			touchStarted = mCollider.OverlapPoint(worldPos)
				&& (EventSystem.current == null || !EventSystem.current.IsPointerOverGameObject(touch.fingerId));
			touchStartPos = touch.position;
		}
		else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
		{
			if (draggedItem != null)
			{
				DropItem();
			}
			touchStarted = false;
		}
		else if (touchStarted)
		{
			if (draggedItem == null && Vector2.Distance(touch.position, touchStartPos) >= 24f)
			{
				LiftItem(worldPos);
			}
			if (draggedItem != null)
			{
				draggedItem.transform.position = worldPos;
			}
		}
	}

	private void LiftItem(Vector3 worldPos)
	{
		if (!FindHarbor() || inventoryIdx >= InventoryScript.weaponInventory.weaponList.Count)
		{
			touchStarted = false;
			return;
		}
		InventoryScript.InventoryWeaponData data = InventoryScript.weaponInventory.weaponList[inventoryIdx];
		GameObject copy = QuickPool.ObjectsPool.Spawn(worldItemName, worldPos);
		if (copy == null)
		{
			touchStarted = false;
			return;
		}
		draggedItem = copy.GetComponent<InventoryWorldItem>();
		if (draggedItem == null)
		{
			QuickPool.ObjectsPool.Despawn(copy);
			touchStarted = false;
			return;
		}
		harbor.ItemDragStart(InventoryScript.hullsInventory.hullsList.Count + inventoryIdx);
		draggedItem.Init(InventoryScript.weaponsData[data.name].type, null, data.currentTier);
		harborWeapon.SetActive(false);
	}

	// As a drop from the inventory strip: a valid slot installs, the zones fuse or sell; dropped
	// anywhere else the weapon comes off the ship.
	private void DropItem()
	{
		InventoryWorldItem item = draggedItem;
		draggedItem = null;
		int itemIdx = InventoryScript.hullsInventory.hullsList.Count + inventoryIdx;
		int weaponIdx = inventoryIdx;
		harborWeapon.SetActive(true);

		if (item.CorrectDrag)
		{
			if (item.DraggedSlotIdx == -1)
			{
				harbor.Fuse(item.transform.position);
			}
			else if (item.DraggedSlotIdx == -2)
			{
				harbor.SellItemByIdx(itemIdx);
			}
			else if (item.DraggedSlotIdx != DropIdx())
			{
				harbor.ItemInstalledOnShip(itemIdx, item.DraggedSlotIdx);
			}
		}
		else if (item.DraggedSlotIdx == -1)
		{
			InventoryScript.InventoryWeaponData data = InventoryScript.weaponInventory.weaponList[weaponIdx];
			data.installedSlotIdx = -1;
			InventoryScript.weaponInventory.weaponList[weaponIdx] = data;
			harbor.UpdateShip();
			InventoryScript.SaveInventory();
		}
		item.DespawnWithDelay();
		harbor.ItemDragEnd();
	}

	private void CancelItemDrag()
	{
		touchStarted = false;
		if (draggedItem == null)
		{
			return;
		}
		draggedItem.DespawnWithDelay();
		draggedItem = null;
		if (harborWeapon != null)
		{
			harborWeapon.SetActive(true);
		}
		if (harbor != null)
		{
			harbor.ItemDragEnd();
		}
	}
}
