// Pool prefabs of the harbour: cards, entries, previews and effects.
using System.Collections.Generic;
using System.Xml;
using QuickPool;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class Prefabs
	{
		/// <summary>A hull or weapon of the upgrade tables, as its pool prefabs are named: the key and its tier count.</summary>
		internal struct UpgradeItem
		{
			public string Key;
			public int Tiers;
			public bool IsHull;
		}

		/// <summary>
		/// The hulls and weapons of Resources/upgrades, in the game's keys: a hull by its element name, a weapon
		/// by its name and its kind (NAME_cannon, NAME_torpedo, NAME_sniper, NAME_harpoon).
		/// </summary>
		internal static List<UpgradeItem> UpgradeItems()
		{
			List<UpgradeItem> items = new List<UpgradeItem>();
			TextAsset upgrades = Resources.Load<TextAsset>("upgrades");
			if (upgrades == null)
			{
				return items;
			}
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(upgrades.text);
			XmlNode root = doc.GetElementsByTagName("upgrades")[0];
			Dictionary<string, string> kinds = new Dictionary<string, string>
			{
				{ "cannons", "_cannon" }, { "torpedo_launchers", "_torpedo" }, { "snipers", "_sniper" }, { "harpoons", "_harpoon" },
			};
			foreach (XmlNode section in root.ChildNodes)
			{
				if (section.NodeType != XmlNodeType.Element || (section.Name != "ships" && !kinds.ContainsKey(section.Name)))
				{
					continue;
				}
				foreach (XmlNode item in section.ChildNodes)
				{
					if (item.NodeType != XmlNodeType.Element)
					{
						continue;
					}
					int tiers = 0;
					foreach (XmlNode tier in item.ChildNodes)
					{
						if (tier.NodeType == XmlNodeType.Element)
						{
							tiers++;
						}
					}
					bool hull = section.Name == "ships";
					items.Add(new UpgradeItem { Key = hull ? item.Name : item.Name + kinds[section.Name], Tiers = tiers, IsHull = hull });
				}
			}
			return items;
		}

		/// <summary>Tier marks on a card or a preview: as many as an item can gain (its tiers but the first).</summary>
		internal static int TierMarks()
		{
			int most = 1;
			foreach (UpgradeItem item in UpgradeItems())
			{
				most = Mathf.Max(most, item.Tiers);
			}
			return most - 1;
		}

		static void RegisterHarbour()
		{
			int marks = TierMarks();
			ObjectsPool.Register("InventoryItem", () => InventoryCard(marks));
			ObjectsPool.Register("DropPreviewItem", () => DropPreviewCard(marks));
			ObjectsPool.Register("LeagueTableEntry", LeagueTableRow);
			ObjectsPool.Register("FuseEffect", () => HarbourEffect("FuseEffect", "FuseParticleEffect", 2f));
			ObjectsPool.Register("MapItemUnlockEffect", () => HarbourEffect("MapItemUnlockEffect", "ReturnParticleSysToPool", 2f));
			ObjectsPool.Register("ConnectTutorialHand", InstallTutorialHand);
			foreach (UpgradeItem item in UpgradeItems())
			{
				string key = item.Key;
				if (item.IsHull)
				{
					ObjectsPool.Register(key + "_ui", () => HullIcon(key + "_ui"));
					ObjectsPool.Register(key + "_world", () => WorldItem(key + "_world", true));
				}
				else
				{
					for (int t = 0; t < item.Tiers; t++)
					{
						string ui = key + "_ui_level" + t;
						string world = key + "_world_level" + t;
						ObjectsPool.Register(ui, () => WeaponIcon(ui));
						ObjectsPool.Register(world, () => WorldItem(world, false));
					}
				}
			}
		}

		/// <summary>The root of a screen prefab: asleep, with a RectTransform of that size.</summary>
		static GameObject HarbourUiRoot(SceneBuilder prefab, string name, float width, float height)
		{
			GameObject go = prefab.Root(name, false);
			RectTransform rect = go.AddComponent<RectTransform>();
			rect.sizeDelta = new Vector2(width, height);
			return go;
		}

		static GameObject HarbourUi(GameObject parent, string name, float x = 0f, float y = 0f, float width = 100f, float height = 100f, bool active = true)
		{
			return MapSceneBuilder.Ui(parent, name, x, y, width, height, active);
		}

		static TextMeshProUGUI HarbourTmp(GameObject parent, string name, float x = 0f, float y = 0f, float width = 400f, float height = 60f)
		{
			return MapSceneBuilder.Tmp(parent, name, x, y, width, height);
		}

		/// <summary>A card of the shipyard's strip: its icon, tier marks, "new" mark and selection shine.</summary>
		static GameObject InventoryCard(int marks)
		{
			SceneBuilder prefab = new SceneBuilder();
			GameObject go = HarbourUiRoot(prefab, "InventoryItem", 500f, 300f);
			go.AddComponent<Image>();
			go.AddComponent<Animator>();
			InventoryUIItem card = go.AddComponent<InventoryUIItem>();
			card.mRect = (RectTransform)go.transform;
			SceneBuilder.Set(card, "iconContainer", (RectTransform)HarbourUi(go, "Icon", 0f, 20f, 240f, 240f).transform);
			GameObject tiers = HarbourUi(go, "Tiers", 0f, -120f, 240f, 40f);
			SceneBuilder.Set(card, "tiersIconsParent", tiers);
			GameObject[] tierIcons = new GameObject[marks];
			for (int i = 0; i < marks; i++)
			{
				tierIcons[i] = MapSceneBuilder.Img(tiers, "Tier" + i, -90f + 45f * i, 0f, 40f, 40f).gameObject;
			}
			SceneBuilder.Set(card, "tierIcons", tierIcons);
			SceneBuilder.Set(card, "newIcon", MapSceneBuilder.Img(go, "New", 180f, 120f, 60f, 60f, false).gameObject);
			SceneBuilder.Set(card, "selectedShine", MapSceneBuilder.Img(go, "Shine", 0f, 0f, 500f, 300f).gameObject);
			prefab.Finish();
			return go;
		}

		/// <summary>A reward card: an item (icon, name, stats, tiers, fuse bar), an amount of a currency, or a loot box.</summary>
		static GameObject DropPreviewCard(int marks)
		{
			SceneBuilder prefab = new SceneBuilder();
			GameObject go = HarbourUiRoot(prefab, "DropPreviewItem", 1000f, 700f);
			DropPreviewItem card = go.AddComponent<DropPreviewItem>();
			SceneBuilder.Set(card, "title", HarbourTmp(go, "Title", 0f, 300f, 900f, 80f));
			GameObject info = HarbourUi(go, "Item", 0f, 0f, 900f, 500f, false);
			SceneBuilder.Set(card, "itemInfoObj", info);
			SceneBuilder.Set(card, "itemImageContainer", (RectTransform)HarbourUi(info, "Icon", 0f, 100f, 250f, 250f).transform);
			SceneBuilder.Set(card, "itemImageContainerHull", (RectTransform)HarbourUi(info, "HullIcon", 0f, 100f, 400f, 250f).transform);
			SceneBuilder.Set(card, "itemName", HarbourTmp(info, "Name", 0f, 240f, 800f, 60f));
			SceneBuilder.Set(card, "itemStats", HarbourTmp(info, "Stats", 0f, -80f, 800f, 60f));
			SceneBuilder.Set(card, "itemTierIcons", MapSceneBuilder.Images(info, "Tier", marks, -90f, -140f, 45f));
			SceneBuilder.Set(card, "currentFuzeProgress", MapSceneBuilder.Img(info, "FuseProgress", 0f, -200f, 500f, 30f));
			SceneBuilder.Set(card, "textColorGreenHex", "<color=#3CC83C>");
			SceneBuilder.Set(card, "textColorRedHex", "<color=#DC3C3C>");
			SceneBuilder.Set(card, "textColorNormalHex", "<color=#FFFFFF>");
			GameObject currency = HarbourUi(go, "Currency", 0f, 0f, 900f, 500f, false);
			SceneBuilder.Set(card, "currencyBlock", currency);
			SceneBuilder.Set(card, "currencyIcons", new GameObject[]
			{
				MapSceneBuilder.Img(currency, "Piastres", 0f, 100f, 200f, 200f, false).gameObject,
				MapSceneBuilder.Img(currency, "Rubies", 0f, 100f, 200f, 200f, false).gameObject,
				MapSceneBuilder.Img(currency, "Mana", 0f, 100f, 200f, 200f, false).gameObject,
			});
			SceneBuilder.Set(card, "currencyCount", HarbourTmp(currency, "Count", 0f, -100f, 600f, 80f));
			SceneBuilder.Set(card, "doubleForAdsBtn", MapSceneBuilder.Btn(currency, "DoubleForVideo", 0f, -250f, 400f, 100f));
			((Button)SceneBuilder.Get(card, "doubleForAdsBtn")).onClick.AddListener(card.DoubleRaward);
			GameObject lootbox = HarbourUi(go, "Lootbox", 0f, 0f, 900f, 500f, false);
			SceneBuilder.Set(card, "lootboxBlock", lootbox);
			SceneBuilder.Set(card, "lootboxName", HarbourTmp(lootbox, "Name", 0f, 200f, 800f, 60f));
			SceneBuilder.Set(card, "lootboxIcons", MapSceneBuilder.Objects(lootbox, "Lootbox", Constants.LootboxPrices.Length, false));
			prefab.Finish();
			return go;
		}

		/// <summary>A row of the league table: place and nickname, trophies, the medals of the first three.</summary>
		static GameObject LeagueTableRow()
		{
			SceneBuilder prefab = new SceneBuilder();
			GameObject go = HarbourUiRoot(prefab, "LeagueTableEntry", 900f, 100f);
			go.AddComponent<Animator>();
			LeagueTableEntry entry = go.AddComponent<LeagueTableEntry>();
			entry.prizePlaceHightlightImage = go.AddComponent<Image>();
			entry.PlaceAndNick = HarbourTmp(go, "PlaceAndNick", -150f, 0f, 500f, 80f);
			entry.TrophiesCount = HarbourTmp(go, "Trophies", 350f, 0f, 150f, 80f);
			entry.RowButton = go.AddComponent<Button>();
			entry.RowButton.onClick.AddListener(entry.OnClick);
			entry.goldImg = MapSceneBuilder.Img(go, "Gold", -420f, 0f, 60f, 60f, false).gameObject;
			entry.silverImg = MapSceneBuilder.Img(go, "Silver", -420f, 0f, 60f, 60f, false).gameObject;
			entry.bronzeImg = MapSceneBuilder.Img(go, "Bronze", -420f, 0f, 60f, 60f, false).gameObject;
			prefab.Finish();
			return go;
		}

		/// <summary>A particle effect that returns itself to its pool after its time.</summary>
		static GameObject HarbourEffect(string name, string script, float time)
		{
			SceneBuilder prefab = new SceneBuilder();
			GameObject go = prefab.Root(name, false);
			go.AddComponent<ParticleSystem>();
			ReturnParticleSysToPool effect = (ReturnParticleSysToPool)SceneBuilder.Add(go, script);
			effect.time = time;
			prefab.Finish();
			return go;
		}

		/// <summary>The tutorial's hand that drags from a card to a slot of the ship.</summary>
		static GameObject InstallTutorialHand()
		{
			SceneBuilder prefab = new SceneBuilder();
			GameObject go = prefab.Root("ConnectTutorialHand", false);
			go.AddComponent<SpriteRenderer>();
			go.AddComponent<Animator>();
			go.AddComponent<ConnectTutorialHand>();
			prefab.Finish();
			return go;
		}

		/// <summary>A hull's picture on a card or a preview: its four slots and the details of its higher tiers.</summary>
		static GameObject HullIcon(string name)
		{
			SceneBuilder prefab = new SceneBuilder();
			GameObject go = HarbourUiRoot(prefab, name, 400f, 240f);
			go.AddComponent<Image>();
			InventoryHullIcon icon = go.AddComponent<InventoryHullIcon>();
			icon.CatSlots = new GameObject[4];
			for (int i = 0; i < 4; i++)
			{
				icon.CatSlots[i] = MapSceneBuilder.Img(go, "Slot" + i, -120f + 80f * i, 60f, 50f, 50f, false).gameObject;
			}
			icon.bodyUpgradeDetails = HullDetails(go, true);
			prefab.Finish();
			return go;
		}

		/// <summary>A weapon's picture on a card or a preview, one per tier.</summary>
		static GameObject WeaponIcon(string name)
		{
			SceneBuilder prefab = new SceneBuilder();
			GameObject go = HarbourUiRoot(prefab, name, 240f, 240f);
			go.AddComponent<Image>();
			prefab.Finish();
			return go;
		}

		/// <summary>
		/// The item the finger drags over the ship (a hull with its slots, or a weapon of a tier): a sprite with a
		/// trigger box and a kinematic body, so the ship's slots and the shipyard's drop zones feel it.
		/// </summary>
		static GameObject WorldItem(string name, bool hull)
		{
			SceneBuilder prefab = new SceneBuilder();
			GameObject go = prefab.Root(name, false);
			go.AddComponent<SpriteRenderer>();
			go.AddComponent<Animator>();
			// A weapon's box is small, so that it is over one of the ship's slots at a time.
			BoxCollider2D box = MapSceneBuilder.Box(go, hull ? 1.6f : 0.1f, hull ? 0.8f : 0.1f);
			box.isTrigger = true;
			Rigidbody2D body = go.AddComponent<Rigidbody2D>();
			body.isKinematic = true;
			InventoryWorldItem item = go.AddComponent<InventoryWorldItem>();
			GameObject[] slots = new GameObject[hull ? 4 : 0];
			for (int i = 0; i < slots.Length; i++)
			{
				slots[i] = prefab.Child(go, "Slot" + i);
				slots[i].transform.localPosition = new Vector3(-0.6f + 0.4f * i, 0.2f, 0f);
				slots[i].AddComponent<SpriteRenderer>();
			}
			SceneBuilder.Set(item, "slots", slots);
			SceneBuilder.Set(item, "bodyUpgradeDetails", hull ? HullDetails(go, false) : new UpgradeDetailScript[0]);
			prefab.Finish();
			return go;
		}

		/// <summary>A hull's details that appear as it gains tiers: a mast from tier 2 and a flag from tier 4.</summary>
		static UpgradeDetailScript[] HullDetails(GameObject hull, bool onScreen)
		{
			string[] names = { "Mast", "Flag" };
			int[] fromTier = { 2, 4 };
			UpgradeDetailScript[] details = new UpgradeDetailScript[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				GameObject detail;
				if (onScreen)
				{
					detail = MapSceneBuilder.Img(hull, names[i], 0f, 80f + 20f * i, 80f, 80f).gameObject;
				}
				else
				{
					detail = new GameObject(names[i]);
					detail.transform.SetParent(hull.transform, false);
					detail.AddComponent<SpriteRenderer>();
				}
				details[i] = detail.AddComponent<UpgradeDetailScript>();
				details[i].EneabledAtTier = fromTier[i];
			}
			return details;
		}
	}
}
