/*
 * Booster shop card: its buy button, its unlock level and a hidden flag that the shop sets.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoosterStoreItem : MonoBehaviour
{
	public Button BuyButton;

	public int openedFromLvl;

	public bool packWithFewBoosters;

	public bool hidden;
}
