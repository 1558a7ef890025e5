using UnityEngine;

/// <summary>
/// Icon of a hull card ('<hull>_ui'): one object per weapon slot, switched by the hull's active
/// slots, and body details shown from the tier each one names.
/// </summary>
public class InventoryHullIcon : MonoBehaviour {

	public UpgradeDetailScript[] bodyUpgradeDetails;

	public GameObject[] CatSlots;
}
