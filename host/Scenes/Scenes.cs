// The scenes that the scripts load, as the host builds them.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		public static void RegisterAll()
		{
			EngineHost.RegisterScene("InitScene", BuildInitScene);
			EngineHost.RegisterScene("LoadingScene", BuildLoadingScene);
			EngineHost.RegisterScene("Map", BuildMap);
			EngineHost.RegisterScene("Gameplay", BuildGameplay);
			Prefabs.RegisterAll();
			// The project's layer collision matrix: a side's shots pass through its own ship. The player's
			// hull is on its own layer; a versus opponent's hull moves to "Enemy" and fires on "EnemyBullet". Coins
			// dropped together pass through one another.
			Physics2D.IgnoreLayerCollision(Prefabs.BulletLayer, Prefabs.PlayerLayer);
			Physics2D.IgnoreLayerCollision(Prefabs.EnemyBulletLayer, Prefabs.EnemyLayer);
			Physics2D.IgnoreLayerCollision(Prefabs.CoinLayer, Prefabs.CoinLayer);
		}

		internal static GameObject MainCamera(SceneBuilder scene, float size = 5f)
		{
			GameObject go = scene.Root("Main Camera");
			go.tag = "MainCamera";
			go.transform.position = new Vector3(0f, 0f, -10f);
			Camera camera = go.AddComponent<Camera>();
			camera.orthographic = true;
			camera.orthographicSize = size;
			return go;
		}

		/// <summary>The first scene: the SDKs start once and the splash fades, then the loading scene follows.</summary>
		static void BuildInitScene()
		{
			SceneBuilder scene = new SceneBuilder();
			MainCamera(scene);
			GameObject sdk = scene.Root("SDK");
			SceneBuilder.Add(sdk, "AppodealInitScript");
			SceneBuilder.Add(sdk, "AppsflyerSetup");
			SceneBuilder.Add(sdk, "BackendCommunicationHandler");
			GameObject canvas = scene.Root("Canvas");
			GameObject splash = scene.Child(canvas, "Splash");
			SceneBuilder.Add(splash, "SplashImage");
			canvas.AddComponent<InitSceneStarter>();
			scene.Finish();
		}

		/// <summary>Loads the scene that load_lvl names, with its progress.</summary>
		static void BuildLoadingScene()
		{
			SceneBuilder scene = new SceneBuilder();
			MainCamera(scene);
			GameObject canvas = scene.Root("Canvas");
			Component loading = SceneBuilder.Add(canvas, "LoadingScreen");
			SceneBuilder.Set(loading, "ZeroPercentY", -200f);
			SceneBuilder.Set(loading, "FullLoadingY", 100f);
			scene.Finish();
		}
	}

	/// <summary>
	/// The first scene's hand-over: once the splash has faded and switched itself off, the loading scene
	/// takes over, as the build's first scene does on a phone.
	/// </summary>
	public class InitSceneStarter : MonoBehaviour
	{
		void Update()
		{
			Transform splash = transform.Find("Splash/splashImage");
			if (splash == null || !splash.gameObject.activeSelf)
			{
				enabled = false;
				UnityEngine.SceneManagement.SceneManager.LoadScene("LoadingScene");
			}
		}
	}

	/// <summary>A part that an animator shows: on while the animator's bool is set (a loading error, a chest's panel).</summary>
	public class ShownWhileAnimatorBool : MonoBehaviour
	{
		public Animator animator;
		public string parameter;
		public GameObject shown;

		/// <summary>Shows the part while the animator's bool is set; the check runs on an object that stays on meanwhile.</summary>
		internal static void Add(GameObject on, Animator animator, string parameter, GameObject shown)
		{
			ShownWhileAnimatorBool shownWhile = on.AddComponent<ShownWhileAnimatorBool>();
			shownWhile.animator = animator;
			shownWhile.parameter = parameter;
			shownWhile.shown = shown;
		}

		void LateUpdate()
		{
			shown.SetActive(animator.GetBool(parameter));
		}
	}

	/// <summary>The scene's vertical layout group on a list's content: its active rows one under another from its top.</summary>
	public class VerticalLayout : MonoBehaviour
	{
		void LateUpdate()
		{
			RectTransform content = (RectTransform)transform;
			float top = content.sizeDelta.y * (1f - content.pivot.y);
			foreach (RectTransform row in transform)
			{
				if (row.gameObject.activeSelf)
				{
					row.anchoredPosition = new Vector2(0f, top - row.sizeDelta.y * (1f - row.pivot.y));
					top -= row.sizeDelta.y;
				}
			}
		}
	}
}
