// Pool prefabs of the fight: ships and their weapons, enemy patterns and enemies, bosses, shots and effects.
using System.Collections.Generic;
using System.Xml;
using QuickPool;
using UnityEngine;

namespace Host
{
	public static partial class Prefabs
	{
		// The layers of the fight's colliders, as the project's physics settings name them: the player's ship
		// (hull and shield), the slots of the ship a finger takes to drag their weapons, the coins a finger picks
		// up; enemies, the player's shots and the enemies' shots keep the engine's names.
		internal const int PlayerLayer = 11;
		internal const int ShipTouchLayer = 12;
		internal const int CoinLayer = 13;
		internal static int EnemyLayer { get { return LayerMask.NameToLayer("Enemy"); } }
		internal static int BulletLayer { get { return LayerMask.NameToLayer("Bullet"); } }
		internal static int EnemyBulletLayer { get { return LayerMask.NameToLayer("EnemyBullet"); } }

		// The scenery of a zone: tile widths and heights (the tiles are placed edge to edge by the generator).
		internal const float ShoreWidth = 8f;
		internal const float ShoreY = 0.9f;
		internal const float BackgroundWidth = 12f;
		internal const float BackgroundY = 1.6f;
		internal const float MidgroundWidth = 8f;
		internal const float MidgroundY = 0.5f;
		internal const float WaveWidth = 4f;
		internal const float CloudsWidth = 10f;
		internal const float CloudsY = 2.4f;
		internal const float GroundWidth = 20.48f;

		static readonly string[] SceneryLayers = { "Shore", "Background", "Midground", "FrontWave", "MidWave", "BackWave", "Clouds", "Ground" };
		static readonly Vector2[] ScenerySizes =
		{
			new Vector2(ShoreWidth, 1.2f), new Vector2(BackgroundWidth, 3f), new Vector2(MidgroundWidth, 1f),
			new Vector2(WaveWidth, 0.5f), new Vector2(WaveWidth, 0.5f), new Vector2(WaveWidth, 0.5f),
			new Vector2(CloudsWidth, 1.5f), new Vector2(GroundWidth, 1f),
		};

		static void RegisterFight()
		{
			for (int zone = 1; zone <= GameplaySceneBuilder.Zones; zone++)
			{
				for (int i = 0; i < SceneryLayers.Length; i++)
				{
					string name = SceneryName(SceneryLayers[i], zone);
					Vector2 size = ScenerySizes[i];
					ObjectsPool.Register(name, () => Tile(name, size));
				}
			}
			RegisterShips();
			RegisterEnemies();
			RegisterBosses();
			RegisterShots();
			RegisterEffects();
		}

		/// <summary>The pool name of a zone's scenery tile, e.g. Shore_Zone1.</summary>
		internal static string SceneryName(string layer, int zone)
		{
			return layer + "_Zone" + zone;
		}

		/// <summary>
		/// What a serialized prefab field points at: an object that is never in play, whose name is the pool
		/// that QuickPool.Spawn(prefab) takes instances from.
		/// </summary>
		internal static GameObject Template(string poolName)
		{
			GameObject go = new GameObject(poolName);
			go.SetActive(false);
			return go;
		}

		/// <summary>A scenery tile: a picture of its width, placed by the generator.</summary>
		static GameObject Tile(string name, Vector2 size)
		{
			SceneBuilder prefab = new SceneBuilder();
			GameObject go = prefab.Root(name, false);
			go.AddComponent<SpriteRenderer>().size = size;
			prefab.Finish();
			return go;
		}

		/// <summary>A sprite of a size at a place under a parent; missing art is a blank picture.</summary>
		static SpriteRenderer Sprite(SceneBuilder prefab, GameObject parent, string name, float x, float y, float width, float height, bool active = true)
		{
			GameObject go = prefab.Child(parent, name, active);
			go.transform.localPosition = new Vector3(x, y, 0f);
			SpriteRenderer sprite = go.AddComponent<SpriteRenderer>();
			sprite.size = new Vector2(width, height);
			return sprite;
		}

		static GameObject Point(SceneBuilder prefab, GameObject parent, string name, float x, float y)
		{
			GameObject go = prefab.Child(parent, name);
			go.transform.localPosition = new Vector3(x, y, 0f);
			return go;
		}

		static BoxCollider2D Trigger(GameObject go, float width, float height, float x = 0f, float y = 0f)
		{
			BoxCollider2D box = go.AddComponent<BoxCollider2D>();
			box.size = new Vector2(width, height);
			box.offset = new Vector2(x, y);
			box.isTrigger = true;
			return box;
		}

		/// <summary>A body moved by its scripts, not by the physics, that still meets triggers.</summary>
		static Rigidbody2D Kinematic(GameObject go)
		{
			Rigidbody2D body = go.AddComponent<Rigidbody2D>();
			body.isKinematic = true;
			body.gravityScale = 0f;
			return body;
		}

		// ---- ships ----

		/// <summary>Each hull of Resources/upgrades with its type (0 submarine, 1 boat, 2 air), read as InventoryScript reads it.</summary>
		internal static Dictionary<string, short> HullTypes()
		{
			Dictionary<string, short> types = new Dictionary<string, short>();
			TextAsset upgrades = Resources.Load<TextAsset>("upgrades");
			if (upgrades == null)
			{
				return types;
			}
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(upgrades.text);
			foreach (XmlNode ships in doc.GetElementsByTagName("ships"))
			{
				foreach (XmlNode hull in ships.ChildNodes)
				{
					if (hull.NodeType == XmlNodeType.Element)
					{
						XmlNode type = hull.Attributes.GetNamedItem("type");
						types[hull.Name] = type == null ? (short)1 : short.Parse(type.Value);
					}
				}
			}
			return types;
		}

		/// <summary>The ships (pool = hull name) and their weapons (pool = key_level_n, n from 1 to the key's tiers).</summary>
		static void RegisterShips()
		{
			foreach (KeyValuePair<string, short> hull in HullTypes())
			{
				string name = hull.Key;
				short type = hull.Value;
				ObjectsPool.Register(name, () => Ship(name, type));
			}
			foreach (UpgradeItem item in UpgradeItems())
			{
				if (item.IsHull)
				{
					continue;
				}
				for (int n = 1; n <= item.Tiers; n++)
				{
					string key = item.Key;
					string name = key + "_level_" + n;
					ObjectsPool.Register(name, () => Weapon(name, key));
				}
			}
		}

		/// <summary>
		/// A ship (PlayerScript), as the harbour shows it and a fight sails it: the hull's box and the shield's
		/// circle on the root (tag "Player", the shots and rams meet them), four weapon slots and the cap slot on
		/// the deck, the hull slot of the shipyard, the HP flag and number, damage states, the hull's upgrade
		/// details, the Tesla parts, the points enemies aim at, and the thunderstrike and Tesla gun.
		/// </summary>
		static GameObject Ship(string name, short hullType)
		{
			SceneBuilder prefab = new SceneBuilder();
			GameObject go = prefab.Root(name, false);
			go.tag = "Player";
			go.layer = PlayerLayer;
			go.AddComponent<Animator>();
			BoxCollider2D hull = Trigger(go, 2.4f, 0.9f, 0f, -0.15f);
			CircleCollider2D shield = go.AddComponent<CircleCollider2D>();
			shield.radius = 1.7f;
			shield.isTrigger = true;
			shield.enabled = false;
			PlayerScript ship = go.AddComponent<PlayerScript>();
			SceneBuilder.Set(ship, "hullType", hullType);
			ship.hullCollider = hull;
			SceneBuilder.Set(ship, "shieldCollider", shield);
			ship.SpawnPoint = new Vector2(0f, -0.2f);
			Sprite(prefab, go, "Body", 0f, 0f, 2.6f, 1.4f);

			ship.CapSlot = Slot(prefab, go, "CapSlot", 1.05f, 0.55f);
			ship.CatSlots = new CatSlotScript[4];
			for (int i = 0; i < 4; i++)
			{
				ship.CatSlots[i] = Slot(prefab, go, "Slot" + i, -0.95f + 0.6f * i, 0.55f);
			}
			GameObject hullSlot = prefab.Child(go, "HullSlot", false);
			Trigger(hullSlot, 2.4f, 1f);
			SceneBuilder.Set(ship, "HullSlot", hullSlot.AddComponent<CatSlotScript>());

			GameObject hp = Point(prefab, go, "HpBar", -0.6f, 1.3f);
			GameObject pole = Point(prefab, hp, "Pole", 0f, 0f);
			GameObject flag = Point(prefab, pole, "Flag", 0.2f, 0f);
			flag.AddComponent<MeshRenderer>();
			SceneBuilder.Set(ship, "hpFlag", flag.GetComponent<MeshRenderer>());
			SceneBuilder.Set(ship, "hpText", Point(prefab, go, "HpText", -0.6f, 1.7f).AddComponent<TextMesh>());

			// Damage states: smoke below 80 %, fire below 55 %, holes below 35 %; the sails come down at the last.
			SceneBuilder.Set(ship, "Dmg80HPAnimatorKeys", new[] { "damaged_80" });
			SceneBuilder.Set(ship, "Dmg50HPAnimatorKeys", new[] { "damaged_50" });
			SceneBuilder.Set(ship, "Dmg30HPAnimatorKeys", new[] { "damaged_30" });
			SceneBuilder.Set(ship, "Enable80HPElements", new[] { Sprite(prefab, go, "Smoke", 0.3f, 0.9f, 0.6f, 0.6f, false).gameObject });
			SceneBuilder.Set(ship, "Enable50HPElements", new[] { Sprite(prefab, go, "Fire", -0.3f, 0.4f, 0.5f, 0.5f, false).gameObject });
			SceneBuilder.Set(ship, "Enable30HPElements", new[] { Sprite(prefab, go, "Holes", 0f, -0.2f, 1.5f, 0.4f, false).gameObject });
			SceneBuilder.Set(ship, "Disable30HPElements", new[] { Sprite(prefab, go, "Sails", 0f, 1f, 1.2f, 1f).gameObject });

			UpgradeDetailScript mast = Sprite(prefab, go, "Mast", 0f, 1f, 0.2f, 1.4f).gameObject.AddComponent<UpgradeDetailScript>();
			mast.EneabledAtTier = 2;
			UpgradeDetailScript banner = Sprite(prefab, go, "Banner", 0f, 1.8f, 0.4f, 0.3f).gameObject.AddComponent<UpgradeDetailScript>();
			banner.EneabledAtTier = 4;
			SceneBuilder.Set(ship, "bodyUpgradeDetails", new[] { mast, banner });
			SceneBuilder.Set(ship, "TeslaParts", new[]
			{
				Sprite(prefab, go, "TeslaCoil0", -0.8f, 0.9f, 0.3f, 0.6f, false).gameObject,
				Sprite(prefab, go, "TeslaCoil1", 0.8f, 0.9f, 0.3f, 0.6f, false).gameObject,
			});

			ship.topPoint = Point(prefab, go, "TopPoint", 0f, 0.6f).transform;
			ship.bottomPoint = Point(prefab, go, "BottomPoint", 0f, -0.6f).transform;
			SceneBuilder.Set(ship, "blackHoleForPiastres", Point(prefab, go, "Porthole", 0.4f, 0f).transform);
			Point(prefab, go, "Target", 0f, 0f).AddComponent<RocketTargerMarker>();

			Point(prefab, go, "Thunderstrike", 0f, 0f).AddComponent<ThunderstrikeScript>();
			GameObject tesla = Point(prefab, go, "TeslaGun", 0.8f, 0.9f);
			tesla.AddComponent<Animator>();
			TeslaGunScript teslaGun = tesla.AddComponent<TeslaGunScript>();
			SceneBuilder.Set(teslaGun, "bulletPrefab", Template("TeslaShot"));
			SceneBuilder.Set(teslaGun, "firePoint", tesla.transform);
			prefab.Finish();
			// The rage bar and the aim line are the fight scene's, handed over when the ship is set up.
			Unjoin(ship, "RageProgress");
			Unjoin(ship, "sightLine");
			return go;
		}

		/// <summary>
		/// A place for a weapon: its box is what a finger takes to drag the weapon it holds (the weapons' touch
		/// mask), and what the shipyard's dragged items are dropped on.
		/// </summary>
		static CatSlotScript Slot(SceneBuilder prefab, GameObject ship, string name, float x, float y)
		{
			GameObject go = Point(prefab, ship, name, x, y);
			go.layer = ShipTouchLayer;
			Trigger(go, 0.5f, 0.5f);
			return go.AddComponent<CatSlotScript>();
		}

		/// <summary>The weapon's script by its kind: the key's suffix of the upgrade tables.</summary>
		static string WeaponKind(string key)
		{
			if (key.EndsWith("_torpedo"))
			{
				return "TorpedoLauncherScript";
			}
			if (key.EndsWith("_sniper"))
			{
				return "RifleScript";
			}
			if (key.EndsWith("_harpoon"))
			{
				return "HarpoonScript";
			}
			return "CannonScript";
		}

		/// <summary>
		/// A weapon of a tier, put on a slot (whose box the finger drags it by): the root holds its Animator; the
		/// child is the slingshot (its kind's script) with its tail, its face, its aim (it turns as the drag is
		/// pulled) and the shot it fires.
		/// </summary>
		static GameObject Weapon(string name, string key)
		{
			SceneBuilder prefab = new SceneBuilder();
			GameObject go = prefab.Root(name, false);
			go.AddComponent<Animator>();
			GameObject body = Point(prefab, go, "Weapon", 0f, 0f);
			body.AddComponent<SpriteRenderer>().size = new Vector2(0.6f, 0.4f);
			string kind = WeaponKind(key);
			AngryWeapon weapon = (AngryWeapon)SceneBuilder.Add(body, kind);
			SpriteRenderer tail = Sprite(prefab, body, "Tail", -0.3f, 0f, 0.3f, 0.15f);
			SpriteRenderer head = Sprite(prefab, body, "Head", 0.1f, 0.1f, 0.3f, 0.3f);
			SceneBuilder.Set(weapon, "tailSprite", tail);
			SceneBuilder.Set(weapon, "headSpriteRenderer", head);
			SceneBuilder.Set(weapon, "faceStates", MapSceneBuilder.NoSprites(4));
			weapon.rotateElement = body.transform;
			SceneBuilder.Set(weapon, "touchMask", (LayerMask)(1 << ShipTouchLayer));
			bool underwater = kind == "TorpedoLauncherScript";
			SceneBuilder.Set(weapon, "minRotationAngle", underwater ? -45f : -10f);
			SceneBuilder.Set(weapon, "maxRotationAngle", underwater ? 10f : 70f);
			// The arcs fall slowly enough that a full pull from the rearmost slot reaches an enemy held at the
			// right edge of the view, on the water or in the air.
			bool arcs = kind == "CannonScript" || kind == "HarpoonScript";
			SceneBuilder.Set(weapon, "gravity", arcs ? new Vector3(0f, -6f, 0f) : Vector3.zero);
			// A versus opponent sails across the far side of the wide view: a full pull reaches it.
			SceneBuilder.Set(weapon, "maxTesnionVs", 90f);
			weapon.bulletPrefab = Template(PlayerShotName(kind));
			prefab.Finish();
			// The aim line is the scene's, handed to the player's weapons when the fight sets the ship up; the
			// opponent's weapons have none, so they never take the player's touches.
			Unjoin(weapon, "sightLine");
			return go;
		}
	}
}
