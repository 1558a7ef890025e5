/*
 * Keeps the player's hull, weapon and lootbox inventories in static fields, loads them from
 * SecurePlayerPrefs keys as JSON and saves them back the same way, and builds item definitions
 * from the "upgrades" XML resource. Init must run first, because it fills hullsData and
 * weaponsData, which the first-run starting hull, the random drop methods and AddToInventory all
 * look up. Drops roll a new item's name, slots and stat multipliers against the player's level.
 * AddToInventory then stores the item, saves at once, and locks or unlocks LevelsLibrary patterns
 * from the item's definition and from first-time slot-count milestones. RefreshLootboxes
 * recomputes the remaining opening time from a saved start timestamp.
 */
using System.Collections.Generic;
using SecPlayerPrefs;
using SmartLocalization;
using UnityEngine;
using System.Xml;
using System;
using System.Linq;

public class InventoryScript
{
	#region STRUCTURES

	/// <summary>
	/// Serializable so JsonUtility writes each field when the list in WeaponInventory is saved;
	/// DefaultValue starts every multiplier at 1 and both currentTier and installedSlotIdx at -1.
	/// </summary>
	[System.Serializable]
	public struct InventoryWeaponData
	{
		public string name;
		public int currentTier;
		public int installedSlotIdx;
		/// <summary>
		/// The four FromNominal fields are per-item multipliers; DropWeapon rolls them from one
		/// shared point budget, so a high roll on an earlier one leaves less for the later ones.
		/// </summary>
		public float dmgFromNominal;
		public float extraDmgFromNominal;
		public float realodFromNominal;
		public float critChanceFromNominal;
		public bool isNew;
		public int fuzePoints;

		public static InventoryWeaponData DefaultValue()
		{
			InventoryWeaponData data = new InventoryWeaponData();
			data.name = string.Empty;
			data.currentTier = -1;
			data.installedSlotIdx = -1;
			data.dmgFromNominal = 1f;
			data.extraDmgFromNominal = 1f;
			data.realodFromNominal = 1f;
			data.critChanceFromNominal = 1f;
			data.isNew = true;
			data.fuzePoints = 0;
			return data;
		}
	}
	/// <summary>
	/// Also Serializable for JsonUtility. activeSlots has four entries from DefaultValue; DropHull
	/// sets some of them true and shuffles them.
	/// </summary>
	[System.Serializable]
	public struct InventoryHullData
	{
		public string name;
		public int currentTier;
		public bool[] activeSlots;
		public float hpFromNominal;
		public bool selected;
		public bool isNew;
		public int fuzePoints;

		public static InventoryHullData DefaultValue()
		{
			InventoryHullData data = new InventoryHullData();
			data.name = string.Empty;
			data.currentTier = -1;
			data.selected = false;
			data.isNew = false;
			data.activeSlots = new bool[4];
			data.hpFromNominal = 1f;
			data.fuzePoints = 0;
			return data;
		}
	}

	/// <summary>
	/// Filled from XML by ParseWeaponData and kept in weaponsData; it is not marked Serializable,
	/// and the shown code rebuilds it from XML rather than saving it.
	/// </summary>
	public struct WeaponUpgradeData
	{
		public int type;
		public int mat;
		public int buyPrice;
		public int availibleFrom;
		public int multishot;
		public string unlockPatterns;
		public string lockPatterns;
		/// <summary>
		/// One entry per child element of the weapon's XML node, in document order, so index 0
		/// comes from the first child.
		/// </summary>
		public List<WeaponUpgradeTierData> tiers;

		public static WeaponUpgradeData DefaultValue()
		{
			WeaponUpgradeData data = new WeaponUpgradeData();
			data.type = -1;
			data.mat = 0;
			data.buyPrice = 0;
			data.availibleFrom = 1;
			data.multishot = 1;
			data.unlockPatterns = string.Empty;
			data.lockPatterns = string.Empty;
			data.tiers = new List<WeaponUpgradeTierData>();
			return data;
		}
	}
	public struct WeaponUpgradeTierData
	{
		public float dmg;
		public float extraDmg;
		public float reload;
		public float critChance;

		public static WeaponUpgradeTierData DefaultValue()
		{
			WeaponUpgradeTierData data = new WeaponUpgradeTierData();
			data.dmg = 0.0f;
			data.extraDmg = 0.0f;
			data.reload = 1f;
			data.critChance = 20f;
			return data;
		}
	}

	public struct HullUpgradeData
	{
		public int buyPrice;
		public List<HullUpgradeTierData> tiers;
		/// <summary>
		/// Four rows, one per slot, each holding the item type numbers parsed from
		/// supported_items_per_slot; rows not given in the XML stay null.
		/// </summary>
		public int[][] supportedItemTypesPerSlot;
		public int availibleFrom;
		public string unlockPatterns;
		public string lockPatterns;
		public int type;
		public int mat;

		public static HullUpgradeData DefaultValue()
		{
			HullUpgradeData data = new HullUpgradeData();
			data.buyPrice = 0;
			data.tiers = new List<HullUpgradeTierData>();
			data.supportedItemTypesPerSlot = new int[4][];
			data.availibleFrom = 1;
			data.unlockPatterns = string.Empty;
			data.lockPatterns = string.Empty;
			data.type = 0;
			data.mat = 0;
			return data;
		}
	}
	public struct HullUpgradeTierData
	{
		public int hp;

		public static HullUpgradeTierData DefaultValue()
		{
			HullUpgradeTierData data = new HullUpgradeTierData();
			data.hp = 0;
			return data;
		}
	}

	/// <summary>
	/// Wrapper so that JsonUtility, which cannot take a bare List as its root object, serializes
	/// the list as a field; HullInventory and LootboxesInventory follow the same pattern.
	/// </summary>
	public struct WeaponInventory
	{
		public List<InventoryWeaponData> weaponList;

		public WeaponInventory(List<InventoryWeaponData> list) { weaponList = list; }
	}
	public struct HullInventory
	{
		public List<InventoryHullData> hullsList;

		public HullInventory(List<InventoryHullData> list) { hullsList = list; }
	}

	/// <summary>
	/// openingStartTime is empty until opening starts, then holds a DateTime.ToBinary value as a
	/// decimal string that RefreshLootboxes parses back; secLeftToOpen is derived from it and
	/// secToOpen.
	/// </summary>
	[System.Serializable]
	public struct Lootbox
	{
		public int randItemsCount;
		public string garanteedItems;
		public string openingStartTime;
		public int secToOpen;
		public int secLeftToOpen;
		public string name;
		public int piastres;
		public int ruby;
		public int mana;
		public int imgIdx;

		public static Lootbox DefaultValue()
		{
			Lootbox data = new Lootbox();
			data.imgIdx = 0;
			data.randItemsCount = 0;
			data.piastres = 0;
			data.ruby = 0;
			data.mana = 0;
			data.garanteedItems = string.Empty;
			data.openingStartTime = string.Empty;
			data.secToOpen = 0;
			data.secLeftToOpen = 0;
			data.name = string.Empty;
			return data;
		}
	}
	public struct LootboxesInventory
	{
		public List<Lootbox> lootboxesList;

		public LootboxesInventory(List<Lootbox> list) { lootboxesList = list; }
	}

	#endregion
    
	/// <summary>
	/// Definitions keyed by name: hull keys are the XML element names, and weapon keys are the
	/// element name plus an underscore and a type suffix, so an element big under cannons becomes
	/// big_cannon.
	/// </summary>
	public static Dictionary<string, HullUpgradeData> hullsData;
	public static Dictionary<string, WeaponUpgradeData> weaponsData;
	public static HullInventory hullsInventory;
	public static WeaponInventory weaponInventory;
	public static LootboxesInventory lootboxesInventory;

	/// <summary>
	/// Scratch values reused by the drop methods; each drop resets it with DefaultValue, which
	/// allocates a new activeSlots array, so hulls returned by earlier drops do not share their
	/// slot array.
	/// </summary>
	private static InventoryHullData tmpInventoryHullData;
	private static InventoryWeaponData tmpInventoryWeaponData;

	/// <summary>
	/// Needs hullsData already filled, because a first run with no saved hulls calls DropFirstHull.
	/// Missing weapon data just starts an empty list and, unlike hulls, is not written until a
	/// later save.
	/// </summary>
	private static void LoadInventory()
	{
		if (SecurePlayerPrefs.HasKey("hulls_inventory"))
		{
			hullsInventory = JsonUtility.FromJson<InventoryScript.HullInventory>(SecurePlayerPrefs.GetString("hulls_inventory"));
		}
		else
		{
			hullsInventory = new HullInventory(new List<InventoryHullData>());
			hullsInventory.hullsList.Add(DropFirstHull());
			// Kept at once, so the starting hull keeps its rolled hp on the next run.
			SecurePlayerPrefs.SetString("hulls_inventory", JsonUtility.ToJson(hullsInventory));
		}
		if (SecurePlayerPrefs.HasKey("weapon_inventory"))
		{
			weaponInventory = JsonUtility.FromJson<InventoryScript.WeaponInventory>(SecurePlayerPrefs.GetString("weapon_inventory"));
		}
		else
		{
			weaponInventory = new WeaponInventory(new List<InventoryWeaponData>());
		}
	}

	/// <summary>
	/// Writes hulls and weapons together; lootboxes are saved separately by SaveLootboxes.
	/// </summary>
	public static void SaveInventory()
	{
		SecurePlayerPrefs.SetString("hulls_inventory", JsonUtility.ToJson(hullsInventory));
		SecurePlayerPrefs.SetString("weapon_inventory", JsonUtility.ToJson(weaponInventory));
	}

	public static void LoadLootboxes()
	{
		if (SecurePlayerPrefs.HasKey("lootboxes_inventory"))
		{
			lootboxesInventory = JsonUtility.FromJson<LootboxesInventory>(SecurePlayerPrefs.GetString("lootboxes_inventory"));
		}
		else
		{
			lootboxesInventory = new LootboxesInventory(new List<Lootbox>());
		}
	}

	/// <summary>
	/// Only the first lootbox with a start time is updated; the loop breaks after it whether or not
	/// it is ready, so later ones keep their stored secLeftToOpen.
	/// </summary>
	public static void RefreshLootboxes()
	{
		for (int i = 0; i < lootboxesInventory.lootboxesList.Count; i++)
		{
			if (lootboxesInventory.lootboxesList[i].openingStartTime.Length == 0)
			{
				continue;
			}

			// The list indexer returns a copy of the struct, so the copy is edited and then
			// written back at the same index.
			Lootbox lb = lootboxesInventory.lootboxesList[i];
			// Example: secToOpen 3600 and a start 4000 seconds ago give 3600 - 4000 = -400, so the
			// next check flags this index to be shown as openable.
			lb.secLeftToOpen = lootboxesInventory.lootboxesList[i].secToOpen - (int)(DateTime.Now - DateTime.FromBinary(Convert.ToInt64(lootboxesInventory.lootboxesList[i].openingStartTime))).TotalSeconds;
			lootboxesInventory.lootboxesList[i] = lb;
			if (lootboxesInventory.lootboxesList[i].secLeftToOpen <= 0)
			{
				MapSceneManager.mustShowLootboxOpenByIdx = i;
			}
			break;
		}
	}

	public static void SaveLootboxes()
	{
		SecurePlayerPrefs.SetString("lootboxes_inventory", JsonUtility.ToJson(lootboxesInventory));
	}

	/// <summary>
	/// Name handling example: hull_brig2 first loses its trailing digit, which forces 2 active
	/// slots, then its prefix, leaving brig. Only one trailing digit is read, and a slot count
	/// above 4 would run past activeSlots.
	/// </summary>
	public static InventoryHullData DropHull(string hullName = null)
	{
		int customSlotCount = -1;
		if (!string.IsNullOrEmpty(hullName) && Char.IsNumber(hullName[hullName.Length - 1])) {
			customSlotCount = (int)Char.GetNumericValue(hullName[hullName.Length - 1]);
			hullName = hullName.Substring(0, hullName.Length - 1);
		}
		if (hullName != null && hullName.StartsWith("hull_")) {
			hullName = hullName.Substring(5);
		}

		tmpInventoryHullData = InventoryHullData.DefaultValue();
		// An exact key is used as is, with no level check. Otherwise, any key that contains the
		// name, or any key at all when no name is given, qualifies if its availibleFrom is at most
		// the player's level, which defaults to 1. If no key qualifies, indexing the empty list
		// throws.
		if (string.IsNullOrEmpty(hullName) || !hullsData.ContainsKey(hullName)) {
			int playerLvl = 1;
			if (SecurePlayerPrefs.HasKey("current_avatar_lvl"))
			{
				playerLvl = SecurePlayerPrefs.GetInt("current_avatar_lvl");
			}

			List<string> keysFiltered = new List<string>();
			if (string.IsNullOrEmpty (hullName)) {
				foreach (string k in hullsData.Keys) {
					if (hullsData [k].availibleFrom <= playerLvl) {
						keysFiltered.Add(k);
					}
				}
			} else {
				foreach (string k in hullsData.Keys) {
					if (k.Contains(hullName)) {
						if (hullsData [k].availibleFrom <= playerLvl) {
							keysFiltered.Add(k);
						}
					}
				}
			}

			tmpInventoryHullData.name = keysFiltered[UnityEngine.Random.Range(0, keysFiltered.Count)]; 
		} else {
			tmpInventoryHullData.name = hullName;
		}

		tmpInventoryHullData.currentTier = 0;

		int slotCountLimit = 1;
		if (SecurePlayerPrefs.HasKey("max_slots_count"))
		{
			slotCountLimit = SecurePlayerPrefs.GetInt("max_slots_count");
		}

		int slotCount = customSlotCount;
		// A digit of 0, or no digit, falls back to a random count from 1 to max_slots_count
		// inclusive, since the int Range excludes its upper bound.
		if (slotCount < 1) 
		{
			slotCount = UnityEngine.Random.Range(1, slotCountLimit + 1);
		}
		
		for (int i = 0; i < slotCount; i++) 
		{
			tmpInventoryHullData.activeSlots[i] = true;
		}
        
		// Fills the first slotCount entries and then shuffles, so which of the four slots are
		// active is random while the count stays fixed.
		tmpInventoryHullData.activeSlots = Shuffle(tmpInventoryHullData.activeSlots);

		tmpInventoryHullData.hpFromNominal = 1f + UnityEngine.Random.Range(Constants.HullHpMultMinRand, Constants.HullHpMultMaxRand);

		// The first slot is free; each further slot rolls once and, on success, subtracts
		// HullLossHpWithActiveSlot. Range(0, 101) yields 0 to 100, so a probability of P passes on
		// P + 1 of 101 values. Example: 3 slots give 2 rolls, so the amount is lost zero, one or
		// two times.
		slotCount --;

		for (; slotCount > 0; slotCount--) 
		{
			if (UnityEngine.Random.Range(0, 101) <= Constants.HullLossHpWithSlotProbability) 
			{
				tmpInventoryHullData.hpFromNominal -= Constants.HullLossHpWithActiveSlot;
			}
		}

		return tmpInventoryHullData;
	}

	/// <summary>
	/// In-place Fisher–Yates shuffle: each step swaps position n with a random index from 0 to n.
	/// The returned array is the same one passed in.
	/// </summary>
	public static bool[] Shuffle(bool[] arr) {
		int n = arr.Length;
		while (n > 1) {
			n--;
			int k = UnityEngine.Random.Range(0, n + 1);
			bool value = arr[k];
			arr[k] = arr[n];
			arr[n] = value;
		}
		return arr;
	}

	/// <summary>
	/// Starting hull: the first key in hullsData's enumeration order, one active slot at index 0,
	/// tier 0 and a random hp multiplier, with no level filter and no per-slot hp loss.
	/// </summary>
	public static InventoryHullData DropFirstHull()
	{		
		tmpInventoryHullData = InventoryHullData.DefaultValue();
		tmpInventoryHullData.name = hullsData.Keys.ToList()[0];
		tmpInventoryHullData.currentTier = 0;
		tmpInventoryHullData.activeSlots[0] = true;
		tmpInventoryHullData.hpFromNominal = 1f + UnityEngine.Random.Range(Constants.HullHpMultMinRand, Constants.HullHpMultMaxRand);
		AnalyticsEventsHandler.TrackItemDrop(tmpInventoryHullData, "FirstHull");		
		return tmpInventoryHullData;
	}

	/// <summary>
	/// The cat_ prefix is stripped and wooden maps to classic. A given name is always matched as a
	/// substring of weapon keys, so a type suffix such as cannon matches every cannon. The level
	/// filter applies in both branches, and an empty result throws on indexing.
	/// </summary>
	public static InventoryWeaponData DropWeapon(string weaponName = null)
	{
		if (weaponName != null && weaponName.StartsWith("cat_")) {
			weaponName = weaponName.Substring(4);
		}
		if (weaponName != null && weaponName.Equals("wooden"))
		{
			weaponName = "classic";
		}

		tmpInventoryWeaponData = InventoryWeaponData.DefaultValue();
		List<string> keysFiltered = new List<string>();
		if (string.IsNullOrEmpty(weaponName))
		{
			int playerLvl = 1;
			if (SecurePlayerPrefs.HasKey("current_avatar_lvl"))
			{
				playerLvl = SecurePlayerPrefs.GetInt("current_avatar_lvl");
			}

			foreach (string k in weaponsData.Keys)
			{
				if (weaponsData[k].availibleFrom <= playerLvl)
				{
					keysFiltered.Add(k);
				}
			}
		}
		else {
			int playerLvl = 1;
			if (SecurePlayerPrefs.HasKey("current_avatar_lvl"))
			{
				playerLvl = SecurePlayerPrefs.GetInt("current_avatar_lvl");
			}

			foreach (string k in weaponsData.Keys)
			{
				if (k.Contains(weaponName)) 
				{
					if (weaponsData [k].availibleFrom <= playerLvl) {
						keysFiltered.Add(k);
					}
				}
			}
		}
		tmpInventoryWeaponData.name = keysFiltered[UnityEngine.Random.Range(0, keysFiltered.Count)]; 
		tmpInventoryWeaponData.currentTier = 0;

		// Stats share a random budget of 3 to 5 points, spent in this order: reload, damage, extra
		// damage, crit chance. Each roll is capped by the smaller of its maximum and what remains,
		// and the remainder is then raised to at least the just-rolled stat's minimum. Example: a
		// budget of 4 with reload rolling 1.2 leaves 2.8 as the cap for damage.
		float avaliblePoints = UnityEngine.Random.Range(3f, 5f);

		tmpInventoryWeaponData.realodFromNominal = UnityEngine.Random.Range(Constants.WeaponMinReloadMult, Mathf.Min(Constants.WeaponMaxReloadMult, avaliblePoints));
		avaliblePoints -= tmpInventoryWeaponData.realodFromNominal;
		avaliblePoints = Mathf.Max(Constants.WeaponMinReloadMult, avaliblePoints);

		tmpInventoryWeaponData.dmgFromNominal = UnityEngine.Random.Range(Constants.WeaponMinDmgMult, Mathf.Min(Constants.WeaponMaxDmgMult, avaliblePoints));
		avaliblePoints -= tmpInventoryWeaponData.dmgFromNominal;
		avaliblePoints = Mathf.Max(Constants.WeaponMinDmgMult, avaliblePoints);

		tmpInventoryWeaponData.extraDmgFromNominal = UnityEngine.Random.Range(Constants.WeaponMinExtraDmgMult, Mathf.Min(Constants.WeaponMaxExtraDmgMult, avaliblePoints));
		avaliblePoints -= tmpInventoryWeaponData.extraDmgFromNominal;
		avaliblePoints = Mathf.Max(Constants.WeaponMinExtraDmgMult, avaliblePoints);

		tmpInventoryWeaponData.critChanceFromNominal = UnityEngine.Random.Range(Constants.WeaponMinCritChanceMult, Mathf.Min(Constants.WeaponMaxCritChanceMult, avaliblePoints));

		return tmpInventoryWeaponData;
	}

	/// <summary>
	/// The hull is a copy, so isNew is set only on the stored entry, which is saved at once. Lock
	/// patterns are removed before unlock patterns are added, so a name in both lists ends up
	/// unlocked.
	/// </summary>
	public static void AddToInventory(InventoryHullData hull)
	{
		hull.isNew = true;
		hullsInventory.hullsList.Add(hull);
		SecurePlayerPrefs.SetString("hulls_inventory", JsonUtility.ToJson(hullsInventory));
		if (hullsData[hull.name].lockPatterns.Length > 0)
		{
			LockPatterns(hullsData[hull.name].lockPatterns);
		}
		if (hullsData[hull.name].unlockPatterns.Length > 0)
		{
			UnlockPatterns(hullsData[hull.name].unlockPatterns);
		}
		int activeSlotCount = 0;
		for (int i = 0; i < hull.activeSlots.Length; i++)
		{
			if (hull.activeSlots[i]) {
				activeSlotCount ++;
			}
		}
		// Slot milestones fire once each. Once the four-slot flag exists, the method returns
		// before the three- and two-slot checks; once the three-slot flag exists, the two-slot
		// check is skipped. Example: a first hull with 4 slots sets only the four-slot flag, and
		// later 3- or 2-slot hulls change nothing here.
		if (SecurePlayerPrefs.HasKey("first_4slots_droped"))
		{
			return;
		}

		if (activeSlotCount == 4) {
			if (Constants.FourSlotsLockPatterns.Length > 0)
			{
				LockPatterns(Constants.FourSlotsLockPatterns);
			}
			if (Constants.FourSlotsUnlockPatterns.Length > 0)
			{
				UnlockPatterns(Constants.FourSlotsUnlockPatterns);
			}
			SecurePlayerPrefs.SetBool("first_4slots_droped", true);
			return;
		}
		if (SecurePlayerPrefs.HasKey("first_3slots_droped"))
		{
			return;
		}

		if (activeSlotCount == 3)
		{
			if (Constants.ThreeSlotsLockPatterns.Length > 0)
			{
				LockPatterns(Constants.ThreeSlotsLockPatterns);
			}
			if (Constants.ThreeSlotsUnlockPatterns.Length > 0)
			{
				UnlockPatterns(Constants.ThreeSlotsUnlockPatterns);
			}

			SecurePlayerPrefs.SetBool("first_3slots_droped", true);
		}
		else if (activeSlotCount == 2 && !SecurePlayerPrefs.HasKey("first_2slots_droped")) 
		{
			if (Constants.TwoSlotsLockPatterns.Length > 0)
			{
				LockPatterns(Constants.TwoSlotsLockPatterns);
			}
			if (Constants.TwoSlotsUnlockPatterns.Length > 0)
			{
				UnlockPatterns(Constants.TwoSlotsUnlockPatterns);
			}

			SecurePlayerPrefs.SetBool("first_2slots_droped", true);
		}
	}
	/// <summary>
	/// Same save and pattern steps as the hull overload, without slot milestones; the name must be
	/// a weaponsData key, like the ones DropWeapon returns.
	/// </summary>
	public static void AddToInventory(InventoryWeaponData weapon)
	{
		weapon.isNew = true;
		weaponInventory.weaponList.Add(weapon);
		SecurePlayerPrefs.SetString("weapon_inventory", JsonUtility.ToJson(weaponInventory));

		if (weaponsData[weapon.name].lockPatterns.Length > 0)
		{
			LockPatterns(weaponsData[weapon.name].lockPatterns);
		}
		if (weaponsData[weapon.name].unlockPatterns.Length > 0)
		{
			UnlockPatterns(weaponsData[weapon.name].unlockPatterns);
		}
	}

	/// <summary>
	/// Names are split on commas with no trimming, so spaces become part of a name.
	/// LoadAvailiblePatterns is called before each edit of LevelsLibrary.unlockedPatterns.
	/// </summary>
	private static void UnlockPatterns(string patterns)
	{
		LevelsLibrary.LoadAvailiblePatterns();
		string[] patternNames = patterns.Split(',');
		for (int i = 0; i < patternNames.Length; i++)
		{
			LevelsLibrary.unlockedPatterns.Add(patternNames[i]);
		}
	}
	private static void LockPatterns(string patterns)
	{
		LevelsLibrary.LoadAvailiblePatterns();
		string[] patternNames = patterns.Split(',');
		for (int i = 0; i < patternNames.Length; i++)
		{
			LevelsLibrary.unlockedPatterns.Remove(patternNames[i]);
		}
	}

	/// <summary>
	/// Rebuilds both dictionaries from the Resources text asset upgrades, reading the child
	/// elements of the first upgrades element; each section name picks the parser and the price
	/// table. A repeated element name within a section makes Dictionary.Add throw.
	/// </summary>
	public static void LoadUpgradeData()
	{
		hullsData = new Dictionary<string, HullUpgradeData>();
		weaponsData = new Dictionary<string, WeaponUpgradeData>();

		XmlDocument xmlDoc = new XmlDocument();
		string xmlData = Resources.Load<TextAsset>("upgrades").text;
		xmlDoc.LoadXml(xmlData);
		XmlNodeList nodes = xmlDoc.GetElementsByTagName("upgrades")[0].ChildNodes;

		foreach (XmlNode node in nodes)
		{
			if (node.Name.Equals("ships"))
			{
				int idx = 0;
				foreach (XmlNode child in node.ChildNodes)
				{
					HullUpgradeData data = HullUpgradeData.DefaultValue();
					// Price comes by position: the nth ship element takes the nth entry, so the
					// price table needs at least as many entries as there are ships.
					data.buyPrice = Constants.ShipsBuyPrices[idx];
					data.availibleFrom = int.Parse(child.Attributes.GetNamedItem("availible_from").Value);
					data.type = int.Parse(child.Attributes.GetNamedItem("type").Value);
					data.mat = int.Parse(child.Attributes.GetNamedItem("mat").Value);
					if (child.Attributes.GetNamedItem("lock_patterns") != null)
					{
						data.lockPatterns = child.Attributes.GetNamedItem("lock_patterns").Value;
					}
					if (child.Attributes.GetNamedItem("unlock_patterns") != null)
					{
						data.unlockPatterns = child.Attributes.GetNamedItem("unlock_patterns").Value;
					}

					// Example: 1,2|3 gives slot 0 the types 1 and 2 and slot 1 the type 3; more
					// than four groups run past the four-row array.
					string[] suppItemsPerSlot = child.Attributes.GetNamedItem("supported_items_per_slot").Value.Split('|');

					for (int i = 0; i < suppItemsPerSlot.Length; i++)
					{
						string[] suppItemsNum = suppItemsPerSlot[i].Split(',');

						data.supportedItemTypesPerSlot[i] = new int[suppItemsNum.Length];

						for (int j = 0; j < suppItemsNum.Length; j++)
						{
							data.supportedItemTypesPerSlot[i][j] = int.Parse(suppItemsNum[j]);
						}
					}

					int tierNum = 0;
					// Every child element is a tier, taken in document order and read for its hp
					// attribute.
					foreach (XmlNode childHull in child.ChildNodes)
					{
						HullUpgradeTierData tierData = HullUpgradeTierData.DefaultValue();
						tierData.hp = int.Parse(childHull.Attributes.GetNamedItem("hp").Value);
						data.tiers.Add(tierData);
						tierNum++;
					}
					hullsData.Add(child.Name, data);
					idx++;
				}
			}
			else if (node.Name.Equals("cannons")) {
				ParseWeaponData(weaponsData, node, "cannon", Constants.CannonsBuyPrices);
			}
			else if (node.Name.Equals("torpedo_launchers"))
			{ 
				ParseWeaponData(weaponsData, node, "torpedo", Constants.TorpedosBuyPrices);
			}
			else if (node.Name.Equals("snipers"))
			{
				ParseWeaponData(weaponsData, node, "sniper", Constants.ShipsBuyPrices);
			}
			else if (node.Name.Equals("harpoons"))
			{
				ParseWeaponData(weaponsData, node, "harpoon", Constants.HarpoonsBuyPrices);
			}
		}
	}

	/// <summary>
	/// Parses one weapon section: required attributes type, mat, availible_from and multishot,
	/// optional lock and unlock patterns, one tier per child, and a price by position from
	/// buyPrices. The key gets weaponType as a suffix, which DropWeapon's substring match relies
	/// on.
	/// </summary>
	private static void ParseWeaponData(Dictionary<string, WeaponUpgradeData> weaponDataDictionary, XmlNode weaponsNode, string weaponType, int[] buyPrices) {
		int idx = 0;
		foreach (XmlNode child in weaponsNode.ChildNodes)
		{
			WeaponUpgradeData data = WeaponUpgradeData.DefaultValue();
			data.type = int.Parse(child.Attributes.GetNamedItem("type").Value);
			data.mat = int.Parse(child.Attributes.GetNamedItem("mat").Value);
			data.availibleFrom = int.Parse(child.Attributes.GetNamedItem("availible_from").Value);
			data.multishot = int.Parse(child.Attributes.GetNamedItem("multishot").Value);
			data.buyPrice = buyPrices[idx];
			if (child.Attributes.GetNamedItem("lock_patterns") != null)
			{
				data.lockPatterns = child.Attributes.GetNamedItem("lock_patterns").Value;
			}
			if (child.Attributes.GetNamedItem("unlock_patterns") != null)
			{
				data.unlockPatterns = child.Attributes.GetNamedItem("unlock_patterns").Value;
			}

			int tierNum = 0;
			foreach (XmlNode childWeapon in child.ChildNodes)
			{
				WeaponUpgradeTierData tierData = WeaponUpgradeTierData.DefaultValue();
				tierData.dmg = float.Parse(childWeapon.Attributes.GetNamedItem("dmg").Value);
				tierData.extraDmg = float.Parse(childWeapon.Attributes.GetNamedItem("extra_dmg").Value);
				tierData.reload = float.Parse(childWeapon.Attributes.GetNamedItem("reload").Value);
				tierData.critChance = float.Parse(childWeapon.Attributes.GetNamedItem("crit_chance").Value);
				data.tiers.Add(tierData);
				tierNum++;
			}
			weaponDataDictionary.Add(child.Name + "_" + weaponType, data);
			idx++;
		}
	}

	/// <summary>
	/// Order matters: LoadInventory may call DropFirstHull, which reads the hullsData that
	/// LoadUpgradeData fills.
	/// </summary>
	public static void Init() {
		LoadUpgradeData();
		LoadInventory();
		LoadLootboxes();
	}
}
