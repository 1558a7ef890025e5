// The world of the `Gameplay` scene: the camera with its triggers, the sky, the scrolling layers and the generator of each zone.
using UnityEngine;

namespace Host
{
	internal sealed partial class GameplaySceneBuilder
	{
		/// <summary>The scrolling layers, in the order AdjustParallaxLayersScript names them, with their speeds (units a second, leftwards).</summary>
		static readonly string[] LayerNames = { "Shore", "Background", "Midground", "FrontWaves", "MidWaves", "BackWaves", "Ground", "Clouds" };
		static readonly float[] LayerSpeeds = { 0.35f, 0.15f, 0.5f, 1.2f, 0.9f, 0.6f, 1.2f, 0.25f };

		BaseMoveScript[] layers;
		Transform frontLayer;
		Transform mpOpponentContainer;
		BaseMoveScript mpOpponentMover;

		/// <summary>
		/// The main camera: CameraFollow (its start and Tesla sizes), the parallax switch, the shake; the trigger it
		/// carries along: enemies that slip past the ship die at the left edge; and an enemy that has come wholly
		/// into the view leaves the trigger beyond its right edge (a stopping pattern halts then).
		/// </summary>
		void BuildCamera()
		{
			cameraObject = Scenes.MainCamera(scene, CameraSize);
			cameraObject.transform.position = new Vector3(0f, 0f, -10f);
			cameraObject.AddComponent<AudioListener>();
			CameraFollow follow = cameraObject.AddComponent<CameraFollow>();
			follow.originalSize = CameraSize;
			follow.teslaSize = TeslaCameraSize;
			cameraObject.AddComponent<AdjustParallaxLayersScript>();
			cameraObject.AddComponent<CameraShake>();

			GameObject missed = scene.Child(cameraObject, "EnemyMissedCollider");
			missed.transform.localPosition = new Vector3(-HalfViewWidth - 1f, 0f, 10f);
			MapSceneBuilder.Box(missed, 1f, 12f).isTrigger = true;
			missed.AddComponent<EnemyMissedCollider>();

			// A narrow strip inside the right edge of the fight's view: a halting pattern stops once its last enemy
			// has passed it, 2.5 units in, so the rockets that enemy fires (their first leg goes up to 2 units
			// right) stay on screen. It stays there when the camera follows the sinking ship.
			GameObject stop = scene.Root("StopEnemyPatternCollider");
			stop.transform.position = new Vector3(HalfViewWidth - 1.1f, 0f, 0f);
			MapSceneBuilder.Box(stop, 1.8f, 12f).isTrigger = true;
			stop.AddComponent<StopEnemyPatternCollider>();
		}

		/// <summary>
		/// The level: ParallaxScroll on the root wakes the zone's sky, decoration and generator; the layer
		/// containers scroll (held still until the fight starts); the ship sails in this root.
		/// </summary>
		void BuildLevel()
		{
			levelRoot = scene.Root("Level");
			parallax = levelRoot.AddComponent<ParallaxScroll>();

			GameObject night = scene.Child(levelRoot, "ThunderStrikeBackground");
			night.transform.localPosition = new Vector3(0f, 1f, 5f);
			SpriteRenderer nightSky = night.AddComponent<SpriteRenderer>();
			nightSky.size = new Vector2(40f, 10f);
			nightSky.color = new Color(0.1f, 0.1f, 0.25f, 0f);
			nightSky.enabled = false;
			SceneBuilder.Set(parallax, "thunderStrikeBackground", nightSky);

			GameObject[] skies = new GameObject[Zones];
			GameObject[] decorations = new GameObject[Zones];
			GameObject[] generators = new GameObject[Zones];
			layers = new BaseMoveScript[LayerNames.Length];
			for (int i = 0; i < LayerNames.Length; i++)
			{
				GameObject layer = scene.Child(levelRoot, LayerNames[i]);
				layers[i] = Mover(layer, LayerSpeeds[i]);
			}
			frontLayer = scene.Child(levelRoot, "FrontLayer").transform;
			// The sea floor, solid under the whole view (its top at y -2.95): the coins dropped into the ground
			// layer fall onto it and lie there as that layer carries them along.
			GameObject floor = scene.Child(levelRoot, "SeaFloor");
			floor.transform.localPosition = new Vector3(0f, -3.45f, 0f);
			MapSceneBuilder.Box(floor, 40f, 1f);
			GameObject opponent = scene.Child(levelRoot, "MpOpponent");
			mpOpponentContainer = opponent.transform;
			mpOpponentMover = Mover(opponent, 1.5f);

			for (int z = 0; z < Zones; z++)
			{
				skies[z] = scene.Child(levelRoot, "Sky_Zone" + (z + 1), false);
				skies[z].transform.localPosition = new Vector3(0f, 1.5f, 10f);
				skies[z].AddComponent<SpriteRenderer>().size = new Vector2(40f, 8f);
				decorations[z] = scene.Child(levelRoot, "SkyDecoration_Zone" + (z + 1), false);
				decorations[z].transform.localPosition = new Vector3(0f, 2.5f, 9f);
				decorations[z].AddComponent<SpriteRenderer>().size = new Vector2(6f, 2f);
				generators[z] = Generator(z);
			}
			SceneBuilder.Set(parallax, "skies", skies);
			SceneBuilder.Set(parallax, "skiDecorations", decorations);
			SceneBuilder.Set(parallax, "generators", generators);

			AdjustParallaxLayersScript adjust = cameraObject.GetComponent<AdjustParallaxLayersScript>();
			adjust.ShoreMoveScript = layers[0];
			adjust.BackgroundMoveScript = layers[1];
			adjust.MidgroundMoveScript = layers[2];
			adjust.FrontWatherLayerMoveScript = layers[3];
			adjust.MidWaterLayerMoveScript = layers[4];
			adjust.BackWatherLayerMoveScript = layers[5];
			adjust.GroundMoveScript = layers[6];
			adjust.CloudsMoveScript = layers[7];
			adjust.MPOpponentMoveScript = mpOpponentMover;

			// The aim line the player's weapons draw while a drag is stretched.
			GameObject sight = scene.Child(levelRoot, "SightLine");
			sight.AddComponent<LineRenderer>().enabled = false;

			// The lightning of the thunderstrike, moved to each strike in turn.
			GameObject[] thunder = new GameObject[4];
			for (int i = 0; i < thunder.Length; i++)
			{
				thunder[i] = scene.Child(levelRoot, "ThunderStrike" + i, false);
				thunder[i].AddComponent<ParticleSystem>();
			}
			specialEffects.ThunderStrikeParticles = thunder;
		}

		/// <summary>A layer that moves its content left at a speed while the fight runs.</summary>
		static BaseMoveScript Mover(GameObject layer, float speed)
		{
			BaseMoveScript mover = layer.AddComponent<BaseMoveScript>();
			mover.speed = new Vector2(speed, speed);
			mover.direction = new Vector2(-1f, 0f);
			return mover;
		}

		/// <summary>
		/// A zone's generator, asleep until its zone is fought: its scenery tiles (pool templates named by
		/// layer and zone), their heights and widths, the three wave layers, the weather, and the shared layer
		/// containers they are tiled into.
		/// </summary>
		GameObject Generator(int zone)
		{
			GameObject go = scene.Child(levelRoot, "Generator_Zone" + (zone + 1), false);
			GeneratorScript generator = go.AddComponent<GeneratorScript>();
			int n = zone + 1;
			SceneBuilder.Set(generator, "Shore", Prefabs.Template(Prefabs.SceneryName("Shore", n)));
			SceneBuilder.Set(generator, "shoreYPos", Prefabs.ShoreY);
			SceneBuilder.Set(generator, "shoreWidth", Prefabs.ShoreWidth);
			SceneBuilder.Set(generator, "Background", Prefabs.Template(Prefabs.SceneryName("Background", n)));
			SceneBuilder.Set(generator, "backgroundYPos", Prefabs.BackgroundY);
			SceneBuilder.Set(generator, "backgroundWidth", Prefabs.BackgroundWidth);
			SceneBuilder.Set(generator, "Midground", Prefabs.Template(Prefabs.SceneryName("Midground", n)));
			SceneBuilder.Set(generator, "midgroundYPos", Prefabs.MidgroundY);
			SceneBuilder.Set(generator, "midgroundWidth", Prefabs.MidgroundWidth);
			SceneBuilder.Set(generator, "availableWavesForZone", new GameObject[]
			{
				Prefabs.Template(Prefabs.SceneryName("FrontWave", n)),
				Prefabs.Template(Prefabs.SceneryName("MidWave", n)),
				Prefabs.Template(Prefabs.SceneryName("BackWave", n)),
			});
			SceneBuilder.Set(generator, "waveWidths", new float[] { Prefabs.WaveWidth, Prefabs.WaveWidth, Prefabs.WaveWidth });
			SceneBuilder.Set(generator, "Clouds", Prefabs.Template(Prefabs.SceneryName("Clouds", n)));
			SceneBuilder.Set(generator, "cloudYPos", Prefabs.CloudsY);
			SceneBuilder.Set(generator, "cloudWidth", Prefabs.CloudsWidth);
			SceneBuilder.Set(generator, "cloudHight", Prefabs.CloudsY);
			SceneBuilder.Set(generator, "groundWidth", Prefabs.GroundWidth);
			SceneBuilder.Set(generator, "Ground", Prefabs.Template(Prefabs.SceneryName("Ground", n)));

			SceneBuilder.Set(generator, "shoreConteiner", layers[0].transform);
			SceneBuilder.Set(generator, "backgroundConteiner", layers[1].transform);
			SceneBuilder.Set(generator, "midgroundConteiner", layers[2].transform);
			SceneBuilder.Set(generator, "frontWaves", layers[3].transform);
			SceneBuilder.Set(generator, "midWaves", layers[4].transform);
			SceneBuilder.Set(generator, "backWaves", layers[5].transform);
			SceneBuilder.Set(generator, "groundConteiner", layers[6].transform);
			SceneBuilder.Set(generator, "cloudsConteiner", layers[7].transform);
			SceneBuilder.Set(generator, "frontLayerConteiner", frontLayer);
			SceneBuilder.Set(generator, "mpOpponentContainer", mpOpponentContainer);

			// Weather: rain, bubbles over the whole sea floor, snow (weather 1..3); rising bubbles (4) are pooled.
			SceneBuilder.Set(generator, "RainEffect", Weather(go, "Rain"));
			SceneBuilder.Set(generator, "FullGroundBubbles", Weather(go, "GroundBubblesAll"));
			SceneBuilder.Set(generator, "SnowEffect", Weather(go, "Snow"));
			SceneBuilder.Set(generator, "bubblesSpawnTimeMin", 0.4f);
			SceneBuilder.Set(generator, "bubblesSpawnTimeMax", 1.2f);
			SceneBuilder.Set(generator, "maxBubblesCount", 6f);
			return go;
		}

		ParticleSystem Weather(GameObject generator, string name)
		{
			GameObject go = scene.Child(generator, name);
			go.transform.localPosition = new Vector3(0f, 0f, -1f);
			return go.AddComponent<ParticleSystem>();
		}

		/// <summary>
		/// SpecialEffectsHelper's scene references: the parallax, the screen's handler and HUD, the rage bar, the
		/// aim line, the ground layer where dropped coins lie.
		/// </summary>
		void BuildSpecialEffects()
		{
			SceneBuilder.Set(specialEffects, "parallaxScroll", parallax);
			SceneBuilder.Set(specialEffects, "escHandler", escHandler);
			SceneBuilder.Set(specialEffects, "gameHud", gameHud);
			SceneBuilder.Set(specialEffects, "rageProgress", rageProgress);
			SceneBuilder.Set(specialEffects, "sightLine", levelRoot.transform.Find("SightLine").GetComponent<LineRenderer>());
			SceneBuilder.Set(specialEffects, "Ground", layers[6].transform);
		}
	}
}
