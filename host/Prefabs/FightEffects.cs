// Pool prefabs of the fight's shots, effects, markers, labels and coins.
using PigeonCoopToolkit.Effects.Trails;
using QuickPool;
using UnityEngine;

namespace Host
{
	public static partial class Prefabs
	{
		/// <summary>The pool of the shot a weapon of that kind fires.</summary>
		internal static string PlayerShotName(string weaponKind)
		{
			switch (weaponKind)
			{
				case "RifleScript": return "SniperShot";
				case "TorpedoLauncherScript": return "TorpedoShot";
				case "HarpoonScript": return "HarpoonShot";
				default: return "CannonShot";
			}
		}

		static void RegisterShots()
		{
			// The player's shots: the weapons throw them as free bodies (gravity as the weapon's arc asks); the
			// weapon code is set by the weapon that fires them. The Tesla gun's bolts fly straight on unscaled time.
			ObjectsPool.Register("CannonShot", () => PlayerShot("CannonShot", 503, false, 0.3f));
			ObjectsPool.Register("SniperShot", () => PlayerShot("SniperShot", 502, false, 0.2f));
			ObjectsPool.Register("TorpedoShot", () => PlayerShot("TorpedoShot", 500, false, 0.3f));
			ObjectsPool.Register("HarpoonShot", () => PlayerShot("HarpoonShot", 501, false, 0.25f));
			ObjectsPool.Register("TeslaShot", () => PlayerShot("TeslaShot", 508, true, 0.3f));

			// The enemies' shots: the machine gun's bullets, the rockets (the bosses' stay off screen), the bosses' arcs.
			ObjectsPool.Register("EnemyBullet", () => EnemyShot("EnemyBullet", "MoveProjectileScript", 402, 5f, 0.2f));
			ObjectsPool.Register("EnemyRocket", () => Rocket("EnemyRocket", "MoveBossRocketScript", false));
			ObjectsPool.Register("BossRocket", () => Rocket("BossRocket", "MoveBossRocketScript", true));
			ObjectsPool.Register("Boss2Rocket", () => Rocket("Boss2Rocket", "MoveBoss2RocketScript", true));
			ObjectsPool.Register("EnemyCannonball", () => EnemyShot("EnemyCannonball", "MoveEnemyCannonballScript", 0, 0f, 0.3f));
			ObjectsPool.Register("BossBarrel", () => EnemyShot("BossBarrel", "MoveEnemyCannonballScript", 403, 0f, 0.45f));
			ObjectsPool.Register("EnemyTorpedo", () => EnemyShot("EnemyTorpedo", "MoveEnemyTorpedoScript", 0, 0f, 0.35f));
		}

		/// <summary>
		/// A shot of the player's weapons (layer "Bullet"): its picture, its box, a body (moved by its script
		/// until a weapon throws it), the straight mover PlayerShotScript stops on a hit, and PlayerShotScript.
		/// </summary>
		static GameObject PlayerShot(string name, short weapon, bool tesla, float size)
		{
			SceneBuilder prefab = new SceneBuilder();
			GameObject go = prefab.Root(name, false);
			go.layer = BulletLayer;
			go.AddComponent<SpriteRenderer>().size = new Vector2(size, size);
			Trigger(go, size, size);
			Kinematic(go);
			MoveProjectileScript move = go.AddComponent<MoveProjectileScript>();
			move.speed = Vector2.zero;
			move.direction = new Vector2(1f, 0f);
			SceneBuilder.Set(move, "isTorpedo", weapon == 500);
			SceneBuilder.Set(move, "isTesla", tesla);
			PlayerShotScript shot = go.AddComponent<PlayerShotScript>();
			shot.weapon = weapon;
			shot.lifeTime = 6f;
			shot.ElectricDamageLayers = 1 << EnemyLayer;
			shot.shotSprites = MapSceneBuilder.NoSprites(10);
			prefab.Finish();
			return go;
		}

		/// <summary>An enemy's shot (layer "EnemyBullet"): its picture (it hides on a hit), box, body, EnemyShotScript and its flight.</summary>
		static GameObject EnemyShot(string name, string mover, short modifier, float speed, float size)
		{
			SceneBuilder prefab = new SceneBuilder();
			GameObject go = prefab.Root(name, false);
			go.layer = EnemyBulletLayer;
			go.AddComponent<SpriteRenderer>().size = new Vector2(size, size * 0.6f);
			Trigger(go, size, size * 0.6f);
			Kinematic(go);
			MoveProjectileScript move = (MoveProjectileScript)SceneBuilder.Add(go, mover);
			move.speed = new Vector2(speed, speed);
			move.direction = new Vector2(1f, 0f);
			if (name == "BossBarrel")
			{
				SceneBuilder.Set(move, "isBossBarrel", true);
			}
			EnemyShotScript shot = go.AddComponent<EnemyShotScript>();
			shot.modifier = modifier;
			shot.lifeTime = 5f;
			prefab.Finish();
			if (move is MoveEnemyCannonballScript || move is MoveEnemyTorpedoScript)
			{
				Unjoin(move, "Target");
			}
			return go;
		}

		/// <summary>
		/// A rocket fired at the ship: steered by forces through its waypoints (a body the physics moves, with
		/// no gravity), a tap on it (layer "EnemyBullet") blows it up; a boss's rocket also lives off screen
		/// and does not break on the ship.
		/// </summary>
		static GameObject Rocket(string name, string mover, bool boss)
		{
			SceneBuilder prefab = new SceneBuilder();
			GameObject go = prefab.Root(name, false);
			go.layer = EnemyBulletLayer;
			go.AddComponent<SpriteRenderer>().size = new Vector2(0.5f, 0.2f);
			Trigger(go, 0.6f, 0.4f);
			Rigidbody2D body = go.AddComponent<Rigidbody2D>();
			body.gravityScale = 0f;
			MoveRocketScript move = (MoveRocketScript)SceneBuilder.Add(go, mover);
			move.MaxSpeed = boss ? 5f : 4f;
			((MoveBossRocketScript)move).TouchLayerMask = 1 << EnemyBulletLayer;
			EnemyShotScript shot = go.AddComponent<EnemyShotScript>();
			shot.IsBossRocket = boss;
			shot.modifier = (short)(boss ? 401 : 0);
			shot.lifeTime = 8f;
			prefab.Finish();
			Unjoin(move, "Target");
			return go;
		}

		static void RegisterEffects()
		{
			// Explosions, flashes and splashes that go back to their pool after their time.
			string[] effects =
			{
				"RocketGroundHitEffect", "CannonShotEffect", "TorpedoExposion", "CannonHit", "SniperHit", "HarpoonHit",
				"HitEffect", "RocketHitEffect", "BulletHitEffect", "BarrelBoom", "EnemyShotEffect", "BarellExplosion",
				"SniperShotEffect", "CrashEffect", "TouchCircle", "WaterSplash",
			};
			foreach (string effect in effects)
			{
				string name = effect;
				ObjectsPool.Register(name, () => FightEffect(name, 1f));
			}
			ObjectsPool.Register("GroundBubbles", () => FightEffect("GroundBubbles", 3f));
			ObjectsPool.Register("RocketSmokeTrail", SmokeTrail);
			ObjectsPool.Register("BreakThroughTrail", BreakThroughTrail);
			ObjectsPool.Register("EnemyMachineShot", () => Flash("EnemyMachineShot"));

			ObjectsPool.Register("AimTriangle", () => AimMarker("AimTriangle", true));
			ObjectsPool.Register("WrongTriangle", () => AimMarker("WrongTriangle", false));
			ObjectsPool.Register("StunStars", StunStars);
			ObjectsPool.Register("ElectricChain", ElectricChain);
			ObjectsPool.Register("OnScreenChecker", OnScreenChecker);
			ObjectsPool.Register("PiastreCoin", PiastreCoin);
			ObjectsPool.Register("HitDmgCanvas", () => Label("HitDmgCanvas", "DmgLabelGameWorld"));
			ObjectsPool.Register("ComboCanvas", () => Label("ComboCanvas", "ComboLableGameWorld"));
			ObjectsPool.Register("TeslaTutorialHand", TeslaTutorialHand);
			ObjectsPool.Register("BossRocketTapHandTutorial", BossRocketTapHand);
		}

		/// <summary>Particles that go back to their pool their time after InitEffect.</summary>
		static GameObject FightEffect(string name, float time)
		{
			SceneBuilder prefab = new SceneBuilder();
			GameObject go = prefab.Root(name, false);
			go.AddComponent<ParticleSystem>();
			go.AddComponent<ReturnParticleSysToPool>().time = time;
			prefab.Finish();
			return go;
		}

		/// <summary>A rocket's smoke: the rocket carries the particles' parent (this root) until it blows up, then the smoke fades on its own.</summary>
		static GameObject SmokeTrail()
		{
			SceneBuilder prefab = new SceneBuilder();
			GameObject go = prefab.Root("RocketSmokeTrail", false);
			prefab.Child(go, "Smoke").AddComponent<ParticleSystem>();
			go.AddComponent<ReturnParticleSysToPool>().time = 1f;
			prefab.Finish();
			return go;
		}

		/// <summary>The trail of a piercing shot.</summary>
		static GameObject BreakThroughTrail()
		{
			SceneBuilder prefab = new SceneBuilder();
			GameObject go = prefab.Root("BreakThroughTrail", false);
			go.AddComponent<SmoothTrail>();
			go.AddComponent<ReturnParticleSysToPool>().time = 0.5f;
			prefab.Finish();
			return go;
		}

		/// <summary>A muzzle flash that its gun takes back when the burst ends.</summary>
		static GameObject Flash(string name)
		{
			SceneBuilder prefab = new SceneBuilder();
			GameObject go = prefab.Root(name, false);
			go.AddComponent<ParticleSystem>();
			prefab.Finish();
			return go;
		}

		/// <summary>An aim marker over an enemy's body, that fades out (the right one slower).</summary>
		static GameObject AimMarker(string name, bool right)
		{
			SceneBuilder prefab = new SceneBuilder();
			GameObject go = prefab.Root(name, false);
			go.AddComponent<SpriteRenderer>().size = new Vector2(0.3f, 0.3f);
			go.AddComponent<Animator>();
			SceneBuilder.Set(go.AddComponent<AimMarkerScript>(), "isRight", right);
			prefab.Finish();
			return go;
		}

		static GameObject StunStars()
		{
			SceneBuilder prefab = new SceneBuilder();
			GameObject go = prefab.Root("StunStars", false);
			go.AddComponent<SpriteRenderer>().size = new Vector2(0.5f, 0.2f);
			go.AddComponent<Animator>();
			go.AddComponent<StunStarsScript>();
			prefab.Finish();
			return go;
		}

		/// <summary>The lightning between a hit enemy and the next, stretched over the distance for its time.</summary>
		static GameObject ElectricChain()
		{
			SceneBuilder prefab = new SceneBuilder();
			GameObject go = prefab.Root("ElectricChain", false);
			go.AddComponent<SpriteRenderer>().size = new Vector2(1f, 0.2f);
			go.AddComponent<ElectricChainScript>().lifeTime = 0.4f;
			prefab.Finish();
			return go;
		}

		/// <summary>Put on the versus opponent: once it is in view the scenery stops (not a boss, so the HUD stays).</summary>
		static GameObject OnScreenChecker()
		{
			SceneBuilder prefab = new SceneBuilder();
			GameObject go = prefab.Root("OnScreenChecker", false);
			go.AddComponent<SpriteRenderer>().size = new Vector2(0.5f, 0.5f);
			go.AddComponent<BossOnScreenChecker>().isBoss = false;
			prefab.Finish();
			return go;
		}

		/// <summary>
		/// A piastre coin: thrown up by a light body that gravity brings down onto the sea floor, a solid box on
		/// the coins' layer that rests there and that a finger's tap finds (PiastreScript's touch mask), then it
		/// flies to the ship.
		/// </summary>
		static GameObject PiastreCoin()
		{
			SceneBuilder prefab = new SceneBuilder();
			GameObject go = prefab.Root("PiastreCoin", false);
			go.AddComponent<SpriteRenderer>().size = new Vector2(0.35f, 0.35f);
			go.AddComponent<Animator>();
			Rigidbody2D body = go.AddComponent<Rigidbody2D>();
			body.mass = 0.1f;
			body.gravityScale = 0.5f;
			body.drag = 1f;
			GameObject touch = prefab.Child(go, "Touch");
			touch.layer = CoinLayer;
			MapSceneBuilder.Box(touch, 0.6f, 0.6f);
			SceneBuilder.Set(go.AddComponent<PiastreScript>(), "touchMask", (LayerMask)(1 << CoinLayer));
			prefab.Finish();
			return go;
		}

		/// <summary>A number or a word that pops up over the fight (damage in versus, the combo).</summary>
		static GameObject Label(string name, string script)
		{
			SceneBuilder prefab = new SceneBuilder();
			GameObject go = prefab.Root(name, false);
			go.AddComponent<Animator>();
			SceneBuilder.Add(go, script);
			prefab.Finish();
			return go;
		}

		/// <summary>The hand that shows the Tesla gun's target.</summary>
		static GameObject TeslaTutorialHand()
		{
			SceneBuilder prefab = new SceneBuilder();
			GameObject go = prefab.Root("TeslaTutorialHand", false);
			Sprite(prefab, go, "Hand", 0f, 0f, 0.6f, 0.6f);
			go.AddComponent<TeslaTutorialHint>();
			prefab.Finish();
			return go;
		}

		/// <summary>The hand that shows a tap on a rocket, hidden by its animation when the rocket is tapped.</summary>
		static GameObject BossRocketTapHand()
		{
			SceneBuilder prefab = new SceneBuilder();
			GameObject go = prefab.Root("BossRocketTapHandTutorial", false);
			go.AddComponent<SpriteRenderer>().size = new Vector2(0.6f, 0.6f);
			go.AddComponent<Animator>();
			prefab.Finish();
			return go;
		}
	}
}
