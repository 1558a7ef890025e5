using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

/// <summary>
/// Captain ability table read from Resources/CapAbilities: for every ability name, its tiers in
/// order (tier 0 first), each with the mana it costs to use and how long it lasts.
/// </summary>
public class CapAbilityData
{
	public struct AbuilityTier
	{
		public int usePrice;
		public float duration;
	}

	public static Dictionary<string, List<AbuilityTier>> abilitiesData;

	/// <summary>
	/// Reads the table again on every call, so it always matches the data file.
	/// </summary>
	public static void LoadAbilitiesData()
	{
		abilitiesData = new Dictionary<string, List<AbuilityTier>>();

		XmlDocument xml = new XmlDocument();
		xml.XmlResolver = null;
		xml.LoadXml(Resources.Load<TextAsset>("CapAbilities").text);

		foreach (XmlNode ability in xml.GetElementsByTagName("ability"))
		{
			List<AbuilityTier> tiers = new List<AbuilityTier>();
			foreach (XmlNode tierNode in ability.ChildNodes)
			{
				if (tierNode.NodeType != XmlNodeType.Element)
				{
					continue;
				}
				AbuilityTier tier = new AbuilityTier();
				tier.usePrice = int.Parse(tierNode.Attributes.GetNamedItem("usePrice").Value, CultureInfo.InvariantCulture);
				tier.duration = float.Parse(tierNode.Attributes.GetNamedItem("duration").Value, CultureInfo.InvariantCulture);
				tiers.Add(tier);
			}
			abilitiesData[ability.Attributes.GetNamedItem("name").Value] = tiers;
		}
	}
}
