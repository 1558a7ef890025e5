// The fight scene `Gameplay`, as the host builds it: the camera, the level's scenery and generators, the managers and the battle screen.
using System.Reflection;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void BuildGameplay()
		{
			SceneBuilder scene = new SceneBuilder();
			new GameplaySceneBuilder(scene).Build();
			scene.Finish();
		}
	}

	/// <summary>
	/// What the `Gameplay` scene file holds. The camera (orthographic, 3.2 high each way) looks at the sea:
	/// the water line at y 0, the sea floor at y -2.95, the sky above. The level's generator for the zone
	/// (one of three, asleep until ParallaxScroll wakes it) tiles the scenery into shared layer containers
	/// that scroll left; enemies come in from the right; the ship sails at the left. The screen is a
	/// 1920x1080 canvas: the game screen with the battle HUD, the top panel, and the fight's menus.
	/// </summary>
	internal sealed partial class GameplaySceneBuilder
	{
		/// <summary>Half the height the camera sees at the start of a fight.</summary>
		internal const float CameraSize = 3.2f;

		/// <summary>Half the height the camera sees when it zooms out (Tesla gun, versus fight).</summary>
		internal const float TeslaCameraSize = 4.5f;

		/// <summary>The screen's width over its height.</summary>
		internal const float Aspect = 1920f / 1080f;

		/// <summary>Half the width of the view at the start size: 3.2 * 16/9 ≈ 5.69.</summary>
		internal static float HalfViewWidth { get { return CameraSize * Aspect; } }

		internal const float ScreenWidth = 1920f;
		internal const float ScreenHeight = 1080f;

		/// <summary>The zones of the level data (zone_idx 0..2): each has its own sky, scenery and generator.</summary>
		internal const int Zones = 3;

		readonly SceneBuilder scene;

		// The objects the parts of the scene refer to one another by.
		GameObject cameraObject;
		GameObject managers;
		GameObject levelRoot;
		GameObject canvas;
		EscHandler escHandler;
		SpecialEffectsHelper specialEffects;
		GameHUDScript gameHud;
		GameplayScreenMenu gameScreen;
		UiTopPanel topPanel;
		ParallaxScroll parallax;

		public GameplaySceneBuilder(SceneBuilder scene)
		{
			this.scene = scene;
		}

		/// <summary>
		/// The roots in the order they wake: the camera first (the scripts below reach it through
		/// Camera.main), sound, the managers (SpecialEffectsHelper reads the ship set-ups before the HUD
		/// prices its boosters), the level (ParallaxScroll loads the level data and wakes the generator),
		/// then the screen.
		/// </summary>
		public void Build()
		{
			BuildCamera();
			BuildSound();
			scene.Root("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
			managers = scene.Root("Managers");
			specialEffects = managers.AddComponent<SpecialEffectsHelper>();
			escHandler = scene.Child(managers, "EscHandler").AddComponent<EscHandler>();
			BuildLevel();
			BuildCanvas();
			BuildManagers();
			BuildSpecialEffects();
		}

		/// <summary>Music (one instance lives on across scenes; this copy stands in when the fight is started on its own) and the fight's sounds.</summary>
		void BuildSound()
		{
			scene.Root("Music").AddComponent<MusicControllerScript>();
			GameObject sfx = scene.Root("Sfx");
			SfxManager sfxManager = sfx.AddComponent<SfxManager>();
			FillSoundVariants(sfx, sfxManager, 4);
		}

		/// <summary>
		/// Every list of sound variants (shot sounds by weapon, thunder by strike, boss roars, shouts, splashes…)
		/// gets that many sources: the fight picks among them by index.
		/// </summary>
		internal static void FillSoundVariants(GameObject owner, MonoBehaviour sounds, int count)
		{
			for (System.Type type = sounds.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.FieldType != typeof(AudioSource[]))
					{
						continue;
					}
					AudioSource[] sources = new AudioSource[count];
					for (int i = 0; i < count; i++)
					{
						GameObject go = new GameObject(field.Name + i);
						go.transform.SetParent(owner.transform, false);
						sources[i] = go.AddComponent<AudioSource>();
					}
					field.SetValue(sounds, sources);
				}
			}
		}

		/// <summary>
		/// The fight's managers: the back-button stack, lives (leaving a fight costs one) and the missions, loaded
		/// again for the fight (also when the game starts again in a fight it was closed in).
		/// </summary>
		void BuildManagers()
		{
			escHandler.gameScreen = gameScreen;
			escHandler.topPanel = topPanel;

			LifeHandlerScript lives = scene.Child(managers, "Lives").AddComponent<LifeHandlerScript>();
			SceneBuilder.Set(lives, "escHandler", escHandler);
			SceneBuilder.Set(lives, "isGameplay", true);
			scene.Child(managers, "Missions").AddComponent<MissionsControllerScript>();
		}
	}
}
