// The world objects of the `Map` scene: the league map above and the harbour below, where the camera looks.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Host
{
	internal sealed partial class MapSceneBuilder
	{
		/// <summary>The leagues on the map; past the last one the map says new leagues come soon.</summary>
		internal const int LeaguesCount = 15;

		/// <summary>The map's width: the circles (and the camera on the map) run from x 0 to here.</summary>
		internal const float MapWidth = 20.5f;

		static readonly int[] BossLeagues = { 5, 10, 15 };

		/// <summary>Decorations that unlock at a league (a harbour crane, a lighthouse, a fort).</summary>
		static readonly int[] UnlockLeagues = { 2, 5, 9 };

		/// <summary>Friends' pictures that can stand on the circles (the backend knows five friends).</summary>
		const int FriendMarkersCount = 6;

		GameObject lvlBlock;
		Transform mapPositionMarker;
		Transform bossPositionMarker;
		readonly List<MapUnlockItem> unlockItems = new List<MapUnlockItem>();
		readonly List<FBFriendMapMarker> friendMarkers = new List<FBFriendMapMarker>();

		/// <summary>The map: one circle per league, with its number balloon, the player's marker, decorations.</summary>
		void BuildWorldMap()
		{
			mapRoot = scene.Root("WorldMap");
			lvlBlock = scene.Child(mapRoot, "LeagueCircles");
			for (int level = 1; level <= LeaguesCount; level++)
			{
				GameObject circle = scene.Child(lvlBlock, "League" + level);
				Place(circle, (level - 1) * MapWidth / (LeaguesCount - 1), level % 2 == 0 ? 0.9f : -0.9f);
				circle.AddComponent<SpriteRenderer>();
				circle.AddComponent<Animator>();
				MapLvlCircle script = circle.AddComponent<MapLvlCircle>();
				script.Level = level;
				script.BossLvl = System.Array.IndexOf(BossLeagues, level) >= 0;
				GameObject balloon = scene.Child(circle, "Balloon");
				balloon.transform.localPosition = new Vector3(0f, 0.7f, 0f);
				balloon.AddComponent<SpriteRenderer>();
				balloon.AddComponent<Animator>();
				GameObject number = scene.Child(balloon, "League" + level + "Number");
				number.AddComponent<TextMesh>();
				SceneBuilder.Set(script, "baloon", balloon);
				SceneBuilder.Set(script, "stars", new GameObject[0]);
				GameObject chest = scene.Child(circle, "Chest");
				chest.transform.localPosition = new Vector3(0.5f, -0.4f, 0f);
				SceneBuilder.Set(script, "chest", chest.AddComponent<SpriteRenderer>());
			}

			GameObject marker = scene.Child(mapRoot, "PlayerMarker");
			marker.AddComponent<SpriteRenderer>();
			mapPositionMarker = marker.transform;
			GameObject bossMarker = scene.Child(mapRoot, "BossMarker");
			bossMarker.AddComponent<SpriteRenderer>();
			bossPositionMarker = bossMarker.transform;

			mapDecorations = scene.Child(mapRoot, "MapDecorations");
			for (int i = 0; i < UnlockLeagues.Length; i++)
			{
				GameObject item = scene.Child(mapRoot, "UnlockAtLeague" + UnlockLeagues[i]);
				Place(item, (UnlockLeagues[i] - 1) * MapWidth / (LeaguesCount - 1), 2.2f);
				item.AddComponent<SpriteRenderer>();
				item.AddComponent<Animator>();
				MapUnlockItem unlock = item.AddComponent<MapUnlockItem>();
				SceneBuilder.Set(unlock, "UnlockAtLvl", UnlockLeagues[i]);
				unlockItems.Add(unlock);
			}

			GameObject friends = scene.Child(mapRoot, "FriendMarkers");
			for (int i = 0; i < FriendMarkersCount; i++)
			{
				GameObject friend = scene.Child(friends, "Friend" + i);
				friend.AddComponent<Animator>();
				FBFriendMapMarker friendMarker = friend.AddComponent<FBFriendMapMarker>();
				GameObject picture = scene.Child(friend, "Picture");
				friendMarker.ProfilePic = picture.AddComponent<SpriteRenderer>();
				friendMarkers.Add(friendMarker);
			}
		}

		void SetUpWorldMap(GameMapScript gameMap)
		{
			SceneBuilder.Set(gameMap, "currentLvlBlocks", new List<GameObject> { lvlBlock });
			SceneBuilder.Set(gameMap, "unlockItems", unlockItems.ToArray());
			SceneBuilder.Set(gameMap, "levelsWithBoss", BossLeagues);
			SceneBuilder.Set(gameMap, "escHandler", escHandler);
			SceneBuilder.Set(gameMap, "mapPositionMarker", mapPositionMarker);
			SceneBuilder.Set(gameMap, "bossPositionMarker", bossPositionMarker);
			SceneBuilder.Set(gameMap, "friendsMapMarkers", friendMarkers);
		}

		// The harbour's world objects, named so the menus can find them.
		Transform shipsContainer;
		Transform aboveShipUi;
		Transform tableShipContainer;
		Animator sceneTableStuff;
		Transform quickFightPlayer;
		Transform quickFightOpponent;
		Transform quickFightOpponentDeck;
		Animator quickFightBg;
		GameObject dropZones;
		BoxCollider2D upgradeZone;
		BoxCollider2D sellZone;

		/// <summary>
		/// The harbour, under the camera: the player's ship, the loot-box chests on the quay, the slots of the
		/// ship that open their weapon tab, the league table's and the quick fight's ship places, the drop zones
		/// of the shipyard. It moves along x with the camera over the map.
		/// </summary>
		void BuildHarbourWorld()
		{
			harbourRoot = scene.Root("Harbour");

			GameObject ships = scene.Child(harbourRoot, "ShipsContainer");
			Place(ships, 0f, HarbourY - 0.6f);
			shipsContainer = ships.transform;
			GameObject above = scene.Child(harbourRoot, "AboveShip");
			Place(above, 0f, HarbourY + 1.2f);
			aboveShipUi = above.transform;

			// Loot-box chests on the quay, clear of the harbour's buttons: one per stored box, at most four.
			chests = new LootboxHarborChest[4];
			float[] chestX = { -4.6f, -3.2f, 3.2f, 4.6f };
			for (int i = 0; i < chests.Length; i++)
			{
				GameObject chest = scene.Child(harbourRoot, "LootboxChest" + i);
				Place(chest, chestX[i], HarbourY - 1.8f);
				chest.AddComponent<SpriteRenderer>();
				Animator animator = chest.AddComponent<Animator>();
				LootboxHarborChest script = chest.AddComponent<LootboxHarborChest>();
				GameObject labels = Ui(chest, "Panel", 0f, 0f, 200f, 100f);
				ShownWhileAnimatorBool.Add(chest, animator, "panel_visible", labels);
				script.timeText = Tmp(labels, "Chest" + i + "Timer", 0f, 30f, 200f, 40f);
				script.openPrice = Tmp(labels, "Chest" + i + "OpenPrice", 0f, -20f, 200f, 40f);
				GameObject button = scene.Child(chest, "Button");
				Box(button, 1.2f, 1f);
				button.AddComponent<Animator>();
				SpriteButton spriteButton = button.AddComponent<SpriteButton>();
				SceneBuilder.Set(spriteButton, "collidLayerMask", (LayerMask)(~0));
				UnityEvent onClick = (UnityEvent)SceneBuilder.Get(spriteButton, "m_OnClick");
				onClick.AddListener(script.OpenDetailsMenu);
				chests[i] = script;
			}

			// The ship's slots: a tap on one opens its weapon tab in the shipyard.
			for (int i = 0; i < 4; i++)
			{
				GameObject slot = scene.Child(harbourRoot, "SlotTap" + i);
				Place(slot, -1.35f + 0.9f * i, HarbourY - 0.2f);
				Box(slot, 0.6f, 0.6f);
				ShipWeaponClick click = slot.AddComponent<ShipWeaponClick>();
				SceneBuilder.Set(click, "slotIndex", i);
			}

			// The league table's ship, beside the table, and the scene's table decorations.
			GameObject table = scene.Child(harbourRoot, "TableShipContainer");
			Place(table, 1.96f, HarbourY - 0.6f);
			tableShipContainer = table.transform;
			GameObject tableStuff = scene.Child(harbourRoot, "LeagueTableScenery", false);
			sceneTableStuff = tableStuff.AddComponent<Animator>();

			// The quick fight: the player's ship on the left, the opponent's on the right.
			GameObject player = scene.Child(harbourRoot, "QuickFightPlayer");
			Place(player, -3.7f, HarbourY - 0.6f);
			quickFightPlayer = player.transform;
			GameObject opponent = scene.Child(harbourRoot, "QuickFightOpponent");
			Place(opponent, 3.7f, HarbourY - 0.6f);
			opponent.AddComponent<Animator>();
			quickFightOpponent = opponent.transform;
			GameObject deck = scene.Child(opponent, "OpponentDeck");
			deck.transform.localPosition = new Vector3(0f, -1.6f, 0f);
			quickFightOpponentDeck = deck.transform;
			GameObject bg = scene.Child(harbourRoot, "QuickFightScenery", false);
			quickFightBg = bg.AddComponent<Animator>();

			// The shipyard's drop zones: fuse (left edge) and sell (bottom right); the shipyard places them.
			dropZones = scene.Child(harbourRoot, "DropZones", false);
			dropZones.AddComponent<Animator>();
			upgradeZone = DropZone("UpgradeZone", -1, 3f, 2f * CameraSize);
			sellZone = DropZone("SellZone", -2, 3f, 3f);
		}

		/// <summary>A drop zone of the shipyard (-1 fuse, -2 sell): a slot with no ship, that tells a dragged item it is over it.</summary>
		BoxCollider2D DropZone(string name, int slotIdx, float width, float height)
		{
			GameObject zone = scene.Child(dropZones, name);
			zone.AddComponent<SpriteRenderer>();
			BoxCollider2D box = Box(zone, width, height);
			box.isTrigger = true;
			box.enabled = false;
			CatSlotScript slot = zone.AddComponent<CatSlotScript>();
			SceneBuilder.Set(slot, "slotIdx", slotIdx);
			return box;
		}
	}
}
