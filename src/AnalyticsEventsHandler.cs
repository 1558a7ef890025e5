/*
 * Turns gameplay events into GameAnalytics calls. Item drops and waste become resource source and
 * sink events, with the item's material tier as the currency and its name in PascalCase as the
 * item id. Currency, progression and design events pass straight through, and design events are
 * also sent to AppsFlyer. The static fields are scratch state that every ToPascalCase call shares.
 */
using System;
using System.Linq;
using System.Text;
using GameAnalyticsSDK;

public class AnalyticsEventsHandler
{
	private static string[] words;
	private static StringBuilder sb;
	private static Func<string, int> ux;

	public static void TrackItemDrop(InventoryScript.InventoryHullData hull, string where)
	{
		// The name looks up the upgrade entry in InventoryScript.hullsData, and that entry's
		// material tier picks the currency name.
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, GetItemMaterial(InventoryScript.hullsData[hull.name]), 1, where,
			ToPascalCase(hull.name));
	}

	public static void TrackItemDrop(InventoryScript.InventoryWeaponData weapon, string where)
	{
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, GetItemMaterial(InventoryScript.weaponsData[weapon.name]), 1, where,
			ToPascalCase(weapon.name));
	}

	public static void TrackItemWaste(InventoryScript.InventoryHullData hull, string how)
	{
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, GetItemMaterial(InventoryScript.hullsData[hull.name]), 1, how,
			ToPascalCase(hull.name));
	}

	public static void TrackItemWaste(InventoryScript.InventoryWeaponData weapon, string how)
	{
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, GetItemMaterial(InventoryScript.weaponsData[weapon.name]), 1, how,
			ToPascalCase(weapon.name));
	}

	public static void TrackCurrencyReceive(string currencyName, int amount, string receiveCategory, string receiveFrom)
	{
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, currencyName, amount, receiveCategory, receiveFrom);
	}

	public static void TrackCurrencySpent(string currencyName, int amount, string spentCategory, string spentOn)
	{
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, currencyName, amount, spentCategory, spentOn);
	}

	public static void TrackProgressionStart(string name)
	{
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, name);
	}

	public static void TrackProgressionComplete(string name)
	{
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, name);
	}

	public static void TrackProgressionFailed(string name)
	{
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Fail, name);
	}

	/// <summary>
	/// The default -100 means "no value": any value below -99 is not sent, so a real value of -99.5
	/// or less is dropped.
	/// </summary>
	public static void DesignEvent(string eventName, float eventData = -100f)
	{
		if (eventData < -99f)
			GameAnalytics.NewDesignEvent(eventName);
		else
			GameAnalytics.NewDesignEvent(eventName, eventData);
		// The AppsFlyer name gets the value appended when there is one, e.g. ("Win", 3) becomes
		// "Win_3".
		AppsflyerSetup.TrackCustomEvent(eventData < -99f ? eventName : eventName + "_" + eventData, string.Empty);
	}

	/// <summary>
	/// Splits on underscores and capitalises the first letter of each part, so "iron_cannon"
	/// becomes "IronCannon"; an empty part, as in "a__b", throws at word[0].
	/// </summary>
	private static string ToPascalCase(string s)
	{
		words = s.Split(new char[]{ '_' });
		// The capacity is the total letter count, which equals the result length because the
		// underscores are dropped.
		sb = new StringBuilder(words.Sum(x => x.Length));
		foreach (var word in words)
		{
			sb.Append(word[0].ToString().ToUpper() + word.Substring(1));
		}
		return sb.ToString();
	}

	private static string GetItemMaterial(InventoryScript.HullUpgradeData hull)
	{
		// A mat of 0 gives wooden and 1 gives metal; any other value, negatives included, gives
		// golden.
		if (hull.mat == 0)
			return "WoodenHull";
		if (hull.mat == 1)
			return "MetalHull";
		return "GoldenHull";
	}

	private static string GetItemMaterial(InventoryScript.WeaponUpgradeData weapon)
	{
		// Weapons use the same tier mapping as hulls.
		if (weapon.mat == 0)
			return "ClassicCat";
		if (weapon.mat == 1)
			return "MetalCat";
		return "GoldenCat";
	}
}
