// Pool prefabs of the fight's enemies: the patterns (formations), the enemies of each zone, their movement modifiers, the bosses.
using System.Collections.Generic;
using QuickPool;
using UnityEngine;

namespace Host
{
	public static partial class Prefabs
	{
		/// <summary>The enemies, as patterns name them (the pool adds _Zone1.._Zone3) and the new-enemy preview shows them.</summary>
		internal static readonly string[] EnemyKinds = { "LittleShip", "Shark", "Octopus", "Crow", "Airship", "Gull", "DynamicEnemy" };

		// The three lanes an enemy can be in (EnemyScript.SpawnHeights: x = lowest, y = highest local y):
		// under water, on the water, in the air; the line a pattern puts each at; and the six heights a
		// teleporting enemy jumps between (the first three under water, the others in the air).
		static readonly Vector2[] Lanes = { new Vector2(-2.7f, -1.0f), new Vector2(-0.9f, 0.5f), new Vector2(0.6f, 2.8f) };
		static readonly float[] LaneY = { -1.8f, -0.3f, 1.5f };
		static readonly float[] TeleportLines = { -2.2f, -1.8f, -1.4f, 1.1f, 1.6f, 2.1f };

		/// <summary>One kind of enemy: its lane, size, what it fires and what it is worth.</summary>
		sealed class EnemyKind
		{
			public string Name;
			public int Lane;
			public float Width, Height;
			public bool Gun, Rockets, Bombs;
			public short Score = 1;
		}

		static readonly EnemyKind[] Enemies =
		{
			new EnemyKind { Name = "LittleShip", Lane = 1, Width = 1.0f, Height = 0.7f, Gun = true },
			new EnemyKind { Name = "Shark", Lane = 0, Width = 1.2f, Height = 0.5f },
			new EnemyKind { Name = "Octopus", Lane = 0, Width = 0.9f, Height = 0.9f, Gun = true, Score = 2 },
			new EnemyKind { Name = "Crow", Lane = 2, Width = 0.6f, Height = 0.5f, Gun = true },
			new EnemyKind { Name = "Airship", Lane = 2, Width = 1.6f, Height = 0.8f, Gun = true, Score = 2 },
			new EnemyKind { Name = "Gull", Lane = 2, Width = 0.7f, Height = 0.5f, Bombs = true },
			new EnemyKind { Name = "DynamicEnemy", Lane = 1, Width = 1.0f, Height = 0.8f, Gun = true, Rockets = true, Score = 3 },
		};

		/// <summary>A place in a pattern: which enemy, where (x from the pattern's centre, the lane gives y), how fast, and its extras.</summary>
		struct PatternSlot
		{
			public string Enemy;
			public float X;
			public float Speed;
			public string Modifier;
			public int ExtraHp;
			public bool BunchOfRockets;
		}

		static PatternSlot E(string enemy, float x, float speed = 0.8f, string modifier = null, int extraHp = 0, bool bunch = false)
		{
			return new PatternSlot { Enemy = enemy, X = x, Speed = speed, Modifier = modifier, ExtraHp = extraHp, BunchOfRockets = bunch };
		}

		/// <summary>A formation: whether it appears already on screen, whether it halts once its last enemy is in view, its enemies.</summary>
		sealed class Pattern
		{
			public bool OnScreen;
			public bool Stop = true;
			public PatternSlot[] Slots;
		}

		/// <summary>
		/// Every pattern the level data can draw: the base set (LevelsLibrary), and those the hulls' slot counts
		/// and the boosters' tutorials unlock (Constants.*SlotsUnlockPatterns, upgrades' unlock_patterns).
		/// The last enemy of each is its rightmost, so a halting pattern stops when it is wholly in view.
		/// </summary>
		static readonly Dictionary<string, Pattern> Patterns = new Dictionary<string, Pattern>
		{
			{ "pattern_base_boat_0", new Pattern { Slots = new[] { E("LittleShip", -1f, 0.7f), E("LittleShip", 1f, 0.7f) } } },
			{ "pattern_base_boat_1", new Pattern { Slots = new[] { E("LittleShip", -1.5f, 0.8f, "SinUpDown"), E("LittleShip", 0f, 0.8f, "SinUpDown"), E("LittleShip", 1.5f, 0.8f, "SinUpDown") } } },
			{ "pattern_base_boat_2", new Pattern { Slots = new[] { E("Shark", -1.5f, 0.9f, "Rush"), E("LittleShip", -0.5f), E("Shark", 0.5f, 0.9f, "Rush"), E("LittleShip", 1.5f) } } },
			{ "pattern_base_boat_3", new Pattern { Slots = new[] { E("LittleShip", -2.2f), E("LittleShip", -0.8f, 0.8f, null, 15), E("LittleShip", 0.6f), E("LittleShip", 2.2f) } } },
			{ "pattern_base_boat_1D", new Pattern { Slots = new[] { E("LittleShip", -1.5f), E("LittleShip", 0f), E("DynamicEnemy", 1.5f) } } },
			{ "pattern_base_boat_3D", new Pattern { Slots = new[] { E("DynamicEnemy", -2f, 0.8f, null, 0, true), E("LittleShip", 0f, 0.8f, "SinUpDown"), E("DynamicEnemy", 2f, 0.8f, null, 0, true) } } },
			{ "pattern_base_air_1", new Pattern { Slots = new[] { E("Crow", -1.5f, 1f, "SinUpDown"), E("Crow", 0f, 1f, "SinUpDown"), E("Crow", 1.5f, 1f, "SinUpDown") } } },
			{ "pattern_base_air_2", new Pattern { Slots = new[] { E("Crow", -1.5f, 1f, "SinUpDown"), E("Airship", 0f, 0.6f), E("Crow", 1.5f, 1f, "SinUpDown") } } },
			{ "pattern_base_air_3", new Pattern { Slots = new[] { E("Airship", -2f, 0.6f), E("Gull", 0f, 0.9f, "SimpleUpDown"), E("Airship", 2f, 0.6f, null, 20) } } },
			{ "pattern_base_air_1D", new Pattern { Slots = new[] { E("Crow", -1.5f, 1f, "SinUpDown"), E("Crow", 0f, 1f, "SinUpDown"), E("DynamicEnemy", 1.5f) } } },
			{ "pattern_base_air_2D", new Pattern { Slots = new[] { E("Airship", -1.2f, 0.6f), E("DynamicEnemy", 1.2f) } } },
			{ "pattern_base_air_3D", new Pattern { Slots = new[] { E("Gull", -1.5f, 0.9f, "SimpleUpDown"), E("Gull", 0f, 0.9f, "SimpleUpDown"), E("DynamicEnemy", 1.5f, 0.8f, null, 0, true) } } },
			{ "pattern_base_sub_1", new Pattern { Stop = false, Slots = new[] { E("Shark", -1.5f, 1f, "Rush"), E("Shark", 0f, 1f, "Rush"), E("Shark", 1.5f, 1f, "Rush") } } },
			{ "pattern_base_sub_2", new Pattern { Slots = new[] { E("Octopus", -1.5f, 0.7f, "SimpleUpDown"), E("Shark", 0f, 0.9f), E("Octopus", 1.5f, 0.7f, "SimpleUpDown") } } },
			{ "pattern_base_sub_3", new Pattern { Slots = new[] { E("Octopus", -1.5f, 0.7f, "SinUpDown"), E("Octopus", 0f, 0.7f, "SinUpDown", 15), E("Octopus", 1.5f, 0.7f, "SinUpDown") } } },
			{ "pattern_base_sub_1D", new Pattern { Slots = new[] { E("Shark", -1.5f, 1f), E("Octopus", 0f, 0.7f), E("DynamicEnemy", 1.5f) } } },
			{ "pattern_base_sub_2D", new Pattern { Slots = new[] { E("Octopus", -1.2f, 0.7f, "SimpleUpDown"), E("DynamicEnemy", 1.2f) } } },
			{ "pattern_base_sub_3D", new Pattern { Slots = new[] { E("DynamicEnemy", -2f, 0.8f, null, 0, true), E("Octopus", 0f, 0.7f, "SinUpDown"), E("DynamicEnemy", 2f, 0.8f, null, 0, true) } } },
			// Unlocked by the hulls' slots and the boosters' tutorials.
			{ "pattern_9_1", new Pattern { OnScreen = true, Slots = new[] { E("DynamicEnemy", -1f, 0.5f, null, 0, true), E("DynamicEnemy", 1f, 0.5f, null, 0, true) } } },
			{ "pattern_15_1", new Pattern { Slots = new[] { E("Shark", -1.5f, 0.8f), E("Octopus", 0f, 0.7f), E("Octopus", 1.5f, 0.7f) } } },
			{ "pattern_16_1", new Pattern { Slots = new[] { E("Crow", -1.5f, 0.9f, "SinUpDown"), E("Crow", 0f, 0.9f, "SinUpDown"), E("Crow", 1.5f, 0.9f, "SinUpDown") } } },
			{ "pattern_17", new Pattern { Slots = new[] { E("LittleShip", -1.5f), E("LittleShip", 0f), E("LittleShip", 1.5f) } } },
			{ "pattern_18_1", new Pattern { Slots = new[] { E("Airship", -2f, 0.6f), E("Octopus", 0f, 0.7f), E("Airship", 2f, 0.6f) } } },
			{ "pattern_19_1", new Pattern { Slots = new[] { E("LittleShip", -3f), E("Crow", -1.5f, 0.9f, "SinUpDown"), E("Shark", 0f, 0.9f), E("Crow", 1.5f, 0.9f, "SinUpDown"), E("LittleShip", 3f) } } },
		};

		static void RegisterEnemies()
		{
			foreach (KeyValuePair<string, Pattern> pattern in Patterns)
			{
				string name = pattern.Key;
				Pattern data = pattern.Value;
				ObjectsPool.Register(name, () => PatternPrefab(name, data));
			}
			for (int zone = 1; zone <= GameplaySceneBuilder.Zones; zone++)
			{
				foreach (EnemyKind kind in Enemies)
				{
					EnemyKind k = kind;
					string name = k.Name + "_Zone" + zone;
					ObjectsPool.Register(name, () => Enemy(name, k));
				}
			}
			ObjectsPool.Register("Bomb", Bomb);
			ObjectsPool.Register("SinUpDown", () => Modifier("SinUpDown", "SinUpDownMoveModifier"));
			ObjectsPool.Register("SimpleUpDown", () => Modifier("SimpleUpDown", "SimpleUpDownMoveModifier"));
			ObjectsPool.Register("Rush", () => Modifier("Rush", "RushMovementModifier"));
		}

		/// <summary>A pattern: the names, places, speeds and extras of its enemies, and the modifiers they move with.</summary>
		static GameObject PatternPrefab(string name, Pattern data)
		{
			SceneBuilder prefab = new SceneBuilder();
			GameObject go = prefab.Root(name, false);
			EnemyPatternScript pattern = go.AddComponent<EnemyPatternScript>();
			// The formation's width keeps its enemies a unit clear of its right side, so that the preview of the
			// announcement (placed by the width) is still short of the right edge of the view when it goes.
			float right = 0f;
			foreach (PatternSlot slot in data.Slots)
			{
				right = Mathf.Max(right, slot.X + System.Array.Find(Enemies, k => k.Name == slot.Enemy).Width * 0.5f);
			}
			pattern.PatternWidth = 2f * (right + 1.05f);
			pattern.SpawnOnScreen = data.OnScreen;
			pattern.StopWhenAppear = data.Stop;
			pattern.EnemiesInPattern = new List<string>();
			pattern.EnemyStartPositions = new List<Vector2>();
			int n = data.Slots.Length;
			int[] extraHp = new int[n];
			float[] speeds = new float[n];
			bool[] bunches = new bool[n];
			GameObject[] modifiers = new GameObject[n];
			for (int i = 0; i < n; i++)
			{
				PatternSlot slot = data.Slots[i];
				EnemyKind kind = System.Array.Find(Enemies, k => k.Name == slot.Enemy);
				pattern.EnemiesInPattern.Add(slot.Enemy);
				pattern.EnemyStartPositions.Add(new Vector2(slot.X, LaneY[kind.Lane]));
				extraHp[i] = slot.ExtraHp;
				speeds[i] = slot.Speed;
				bunches[i] = slot.BunchOfRockets;
				modifiers[i] = slot.Modifier == null ? null : Template(slot.Modifier);
			}
			SceneBuilder.Set(pattern, "ExtraHp", extraHp);
			SceneBuilder.Set(pattern, "ExtraDmg", new int[0]);
			SceneBuilder.Set(pattern, "EnemiesSpeed", speeds);
			SceneBuilder.Set(pattern, "bunchOfRockets", bunches);
			SceneBuilder.Set(pattern, "MoveModifiers", modifiers);
			prefab.Finish();
			return go;
		}

		/// <summary>
		/// An enemy of a zone: its picture (the camera sees it, then it shoots), its box (tag "Enemy", layer
		/// "Enemy") with a body that meets triggers, its hit points, its mover (leftwards), the lanes, the body
		/// point shots and markers aim at, and its weapon: a machine gun, green-circle bombs, and for a dynamic
		/// enemy a rocket launcher too.
		/// </summary>
		static GameObject Enemy(string name, EnemyKind kind)
		{
			SceneBuilder prefab = new SceneBuilder();
			GameObject go = prefab.Root(name, false);
			go.tag = "Enemy";
			go.layer = EnemyLayer;
			go.AddComponent<SpriteRenderer>().size = new Vector2(kind.Width, kind.Height);
			go.AddComponent<Animator>();
			Trigger(go, kind.Width * 0.9f, kind.Height * 0.9f);
			Kinematic(go);
			go.AddComponent<HealthScript>();
			Mover(go, 0.8f);
			EnemyScript enemy = go.AddComponent<EnemyScript>();
			enemy.SpawnHeights = Lanes;
			SceneBuilder.Set(enemy, "SpawnLinesYCoords", TeleportLines);
			enemy.ExposedWeaponType = (short)(2000 + kind.Lane);
			enemy.DynamicEnemy = kind.Rockets;
			enemy.score = kind.Score;
			Point(prefab, go, "Body", 0f, 0f).AddComponent<RocketTargerMarker>();
			GameObject electric = prefab.Child(go, "ElectricDeath", false);
			electric.AddComponent<ParticleSystem>();
			SceneBuilder.Set(enemy, "ElectricDeathSpecialEffect", electric);

			if (kind.Gun)
			{
				// Guns face left, tilted down from the air and up from under the water towards the ship's line.
				enemy.weapon = MachineGun(prefab, go, "Gun", -kind.Width * 0.5f, 0f, 180f + 15f * (kind.Lane - 1));
			}
			if (kind.Bombs)
			{
				GameObject launcher = Point(prefab, go, "BombBay", 0f, -kind.Height * 0.5f);
				ShotWithGreenCircleEnemyWeapon bombs = launcher.AddComponent<ShotWithGreenCircleEnemyWeapon>();
				bombs.shotPrefab = Template("Bomb");
				bombs.shootingRate = 3f;
				enemy.weapon = bombs;
			}
			if (kind.Rockets)
			{
				RocketLauncher(prefab, go, "EnemyRocket", 0.2f, kind.Height * 0.5f, false);
			}
			prefab.Finish();
			Unjoin(enemy, "fallInWaterCollider");
			Unjoin(enemy, "MovementModifier");
			return go;
		}

		/// <summary>A mover that goes left at its speed (the pattern's speed replaces it).</summary>
		static BaseMoveScript Mover(GameObject go, float speed)
		{
			MoveEnemyScript mover = go.AddComponent<MoveEnemyScript>();
			mover.speed = new Vector2(speed, speed);
			mover.direction = new Vector2(-1f, 0f);
			return mover;
		}

		/// <summary>A machine gun facing left: bursts of bullets (three in 0.75 s) aimed between the ship's top and bottom, then a rest.</summary>
		static MachineGunScript MachineGun(SceneBuilder prefab, GameObject owner, string name, float x, float y, float angle = 180f)
		{
			GameObject go = Point(prefab, owner, name, x, y);
			go.transform.localEulerAngles = new Vector3(0f, 0f, angle);
			MachineGunScript gun = go.AddComponent<MachineGunScript>();
			gun.shotPrefab = Template("EnemyBullet");
			gun.shootingRate = 0.25f;
			gun.shootingTime = 0.75f;
			gun.cooldownBetweenAttacks = 3f;
			gun.yMin = -0.05f;
			gun.yMax = 0.05f;
			gun.WeaponType = 1;
			return gun;
		}

		/// <summary>A rocket launcher: volleys of rockets (the pool of the shot named) that fly a curve to the ship.</summary>
		static WeaponRocketLauncherScript RocketLauncher(SceneBuilder prefab, GameObject owner, string rocket, float x, float y, bool boss)
		{
			GameObject go = Point(prefab, owner, "RocketLauncher", x, y);
			WeaponRocketLauncherScript launcher = go.AddComponent<WeaponRocketLauncherScript>();
			SceneBuilder.Set(launcher, "bulletPrefab", Template(rocket));
			SceneBuilder.Set(launcher, "minRazbros", boss ? -1f : -0.3f);
			SceneBuilder.Set(launcher, "maxRazbros", boss ? 1f : 0f);
			launcher.minRocketsInVolley = boss ? 2 : 3;
			launcher.maxRocketsInVolley = boss ? 4 : 3;
			launcher.minTimeBetweenRockets = 0.3f;
			launcher.maxTimeBetweenRockets = 0.6f;
			launcher.shootingRate = 0.1f;
			return launcher;
		}

		/// <summary>
		/// The gull's bomb: a green-circle enemy fired as a shot (tag "GreenCircleEnemy"); it drifts left at a
		/// height within its first lane and hurts the ship it meets, unless shot first.
		/// </summary>
		static GameObject Bomb()
		{
			SceneBuilder prefab = new SceneBuilder();
			GameObject go = prefab.Root("Bomb", false);
			go.tag = "GreenCircleEnemy";
			go.layer = EnemyLayer;
			go.AddComponent<SpriteRenderer>().size = new Vector2(0.5f, 0.5f);
			go.AddComponent<Animator>();
			Trigger(go, 0.45f, 0.45f);
			Kinematic(go);
			go.AddComponent<HealthScript>().hp = 5f;
			Mover(go, 1.5f);
			GreenCircleEnemyScript bomb = go.AddComponent<GreenCircleEnemyScript>();
			bomb.SpawnHeights = new[] { new Vector2(-0.5f, 2f) };
			bomb.ExposedWeaponType = 2002;
			Point(prefab, go, "Body", 0f, 0f).AddComponent<RocketTargerMarker>();
			prefab.Finish();
			Unjoin(bomb, "fallInWaterCollider");
			Unjoin(bomb, "ElectricDeathSpecialEffect");
			Unjoin(bomb, "MovementModifier");
			return go;
		}

		/// <summary>
		/// A movement modifier (its object's name groups the pattern's start arguments): the bob's height and
		/// speed, and how the start argument spreads over a pattern's enemies.
		/// </summary>
		static GameObject Modifier(string name, string script)
		{
			SceneBuilder prefab = new SceneBuilder();
			GameObject go = prefab.Root(name, false);
			BaseMovementModifier modifier = SceneBuilder.Add(go, script) as BaseMovementModifier;
			if (modifier is SinUpDownMoveModifier)
			{
				SceneBuilder.Set(modifier, "amplitudeY", 0.15f);
				SceneBuilder.Set(modifier, "speedY", 2f);
				modifier.MinArgument = 0f;
				modifier.MaxArgument = 2f * Mathf.PI;
				modifier.shouldIncreaseStartArgument = true;
				modifier.DoNotCountEnemies = 0;
			}
			else if (modifier is SimpleUpDownMoveModifier)
			{
				SceneBuilder.Set(modifier, "amplitudeY", 0.2f);
				SceneBuilder.Set(modifier, "speedY", 0.8f);
				modifier.MinArgument = 0f;
				modifier.MaxArgument = 1f;
				modifier.shouldOppositeStartArgument = true;
			}
			else if (modifier is RushMovementModifier)
			{
				// Once in view (after its delay) the enemy leaves its formation and rams the ship.
				SceneBuilder.Set(modifier, "rushDelay", 1.5f);
				SceneBuilder.Set(modifier, "rushSpeed", 2.5f);
			}
			prefab.Finish();
			return go;
		}

		// ---- bosses ----

		static void RegisterBosses()
		{
			ObjectsPool.Register("Boss", () => BossPrefab("Boss", "BossScript", "BossRocket", 2001));
			ObjectsPool.Register("Boss2", () => BossPrefab("Boss2", "BossScript", "Boss2Rocket", 2002));
			ObjectsPool.Register("FatBoss", () => BossPrefab("FatBoss", "FatBossScript", "BossRocket", 2001));
			ObjectsPool.Register("BossForCutScene", () => BossPrefab("BossForCutScene", "FatBossScript", "BossRocket", 2001));
		}

		/// <summary>
		/// A boss: a big box (tag "Enemy") the shots hit, its picture on a child (so the boss itself never takes
		/// the visible enemies' attack), its hit points (a boss's), a mover at rest, the body point, its weapons
		/// in turn (machine gun, cannon, barrels, torpedoes — each with its kind for the boss's animations), a
		/// rocket launcher, and the checker that starts the fight once it is in view.
		/// </summary>
		static GameObject BossPrefab(string name, string script, string rocket, short exposed)
		{
			SceneBuilder prefab = new SceneBuilder();
			GameObject go = prefab.Root(name, false);
			go.tag = "Enemy";
			go.layer = EnemyLayer;
			go.AddComponent<Animator>();
			Trigger(go, 3f, 2.2f, 0f, 0.3f);
			Kinematic(go);
			go.AddComponent<HealthScript>().isBoss = true;
			// The boss is put in view when its fight starts and stays where it is.
			Mover(go, 0f);
			BossScript boss = SceneBuilder.Add(go, script) as BossScript;
			boss.SpawnHeights = new[] { Lanes[1] };
			boss.ExposedWeaponType = exposed;
			boss.score = 10;
			Sprite(prefab, go, "Body", 0f, 0.3f, 3.2f, 2.4f);
			Point(prefab, go, "Target", -0.3f, 0.3f).AddComponent<RocketTargerMarker>();

			List<WeaponScript> weapons = new List<WeaponScript>();
			weapons.Add(MachineGun(prefab, go, "MachineGun", -1.5f, 0.2f));
			weapons.Add(BossGun(prefab, go, "Cannon", -1.4f, 0.6f, "EnemyCannonball", 0, 2.5f));
			if (name != "Boss2")
			{
				weapons.Add(BossGun(prefab, go, "Barrels", -1.2f, 1f, "BossBarrel", 8, 3f));
			}
			if (name == "FatBoss" || name == "BossForCutScene")
			{
				weapons.Add(BossGun(prefab, go, "TorpedoTube", -1.4f, -0.6f, "EnemyTorpedo", 6, 3.5f));
			}
			boss.weapons = weapons.ToArray();
			boss.weapon = weapons[0];
			RocketLauncher(prefab, go, rocket, 0.5f, 1.2f, true);

			GameObject checker = prefab.Child(go, "OnScreenChecker");
			checker.AddComponent<SpriteRenderer>().size = new Vector2(0.5f, 0.5f);
			checker.AddComponent<BossOnScreenChecker>();
			prefab.Finish();
			Unjoin(boss, "fallInWaterCollider");
			Unjoin(boss, "ElectricDeathSpecialEffect");
			Unjoin(boss, "MovementModifier");
			if (boss is FatBossScript)
			{
				// The aim markers then go on the boss's body point.
				Unjoin(boss, "containerToAimMarker");
			}
			return go;
		}

		/// <summary>A boss's weapon that fires its shot from the pool at a rate: cannonballs, barrels and torpedoes fly their arcs at the ship.</summary>
		static WeaponScript BossGun(SceneBuilder prefab, GameObject owner, string name, float x, float y, string shot, int weaponType, float rate)
		{
			GameObject go = Point(prefab, owner, name, x, y);
			go.transform.localEulerAngles = new Vector3(0f, 0f, 180f);
			WeaponScript gun = go.AddComponent<WeaponScript>();
			gun.shotPrefab = Template(shot);
			gun.shootingRate = rate;
			gun.WeaponType = weaponType;
			return gun;
		}

		/// <summary>
		/// Clears a reference the scene file leaves empty (the code checks it for null), which the join of
		/// SceneBuilder.Finish filled with a new child, and takes that child away.
		/// </summary>
		static void Unjoin(object component, string field)
		{
			object joined = SceneBuilder.Get(component, field);
			SceneBuilder.Set(component, field, null);
			GameObject go = joined is Component c ? c.gameObject : joined as GameObject;
			if (go != null)
			{
				Object.DestroyImmediate(go);
			}
		}
	}
}
