// The host: registers the scenes and pool prefabs, runs the frame loop and carries out the typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
	public class GameHost
	{
		readonly TextWriter output;

		public GameHost(TextWriter output)
		{
			this.output = output;
		}

		/// <summary>Starts the game as the phone would: a fresh engine, then the first scene.</summary>
		public void Start(string firstScene = "InitScene")
		{
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			EngineHost.Reset();
			EngineHost.Log = line => output.WriteLine(line);
			Scenes.RegisterAll();
			EngineHost.LoadSceneNow(firstScene);
		}

		public void RunCommands(TextReader input)
		{
			string line;
			while ((line = input.ReadLine()) != null)
			{
				if (!Execute(line))
				{
					break;
				}
			}
		}

		/// <summary>Carries out one typed command; false when the player quits or the game has quit.</summary>
		public bool Execute(string line)
		{
			string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#"))
			{
				return true;
			}
			try
			{
				switch (words[0].ToLowerInvariant())
				{
					case "wait":
						EngineHost.Run(Number(words[1]));
						break;
					case "call":
						Call(words[1], words.Skip(2).ToArray());
						break;
					case "tap":
						Tap(Number(words[1]), Number(words[2]));
						break;
					case "drag":
						Drag(new Vector2(Number(words[1]), Number(words[2])), new Vector2(Number(words[3]), Number(words[4])), Number(words[5]), words.Length > 6 ? Number(words[6]) : 0f);
						break;
					case "pinch":
						Pinch(new Vector2(Number(words[1]), Number(words[2])), Number(words[3]), Number(words[4]), Number(words[5]));
						break;
					case "key":
						Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
						EngineHost.Step();
						break;
					case "show":
						output.Write(Show());
						break;
					case "app":
						// The phone sends the game to the background (pause) or brings it back (resume).
						EngineHost.SetApplicationPaused(words[1].ToLowerInvariant() == "pause");
						break;
					case "quit":
						return false;
					default:
						output.WriteLine("unknown command: " + words[0]);
						break;
				}
			}
			catch (Exception e)
			{
				if (e is TargetInvocationException && e.InnerException != null)
				{
					e = e.InnerException;
				}
				output.WriteLine("error: " + line.Trim() + ": " + e.GetType().Name + ": " + e.Message);
			}
			// The game asked to quit (Application.Quit): its run ends there, as on a phone.
			return !EngineHost.QuitRequested;
		}

		static float Number(string word)
		{
			return float.Parse(word, CultureInfo.InvariantCulture);
		}

		/// <summary>What a scene button does: the method on the active object of that type.</summary>
		public void Call(string target, string[] args)
		{
			int dot = target.LastIndexOf('.');
			Type type = FindGameType(target.Substring(0, dot));
			string methodName = target.Substring(dot + 1);
			// A scene button may target a menu that is still asleep (its Show wakes it): the active object first, else the scene's one.
			UnityEngine.Object instance = UnityEngine.Object.FindObjectOfType(type) ?? UnityEngine.Object.FindObjectOfType(type, true);
			MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
				.Where(m => m.Name == methodName && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length)
				.OrderBy(m => m.GetParameters().Length - args.Length)
				.FirstOrDefault();
			if (method == null)
			{
				throw new MissingMethodException(type.Name, methodName);
			}
			if (!method.IsStatic && instance == null)
			{
				throw new InvalidOperationException("no active " + type.Name);
			}
			ParameterInfo[] parameters = method.GetParameters();
			object[] values = new object[parameters.Length];
			for (int i = 0; i < parameters.Length; i++)
			{
				values[i] = i < args.Length ? Convert(args[i], parameters[i].ParameterType) : parameters[i].DefaultValue;
			}
			method.Invoke(method.IsStatic ? null : instance, values);
		}

		static object Convert(string word, Type type)
		{
			if (type == typeof(string))
			{
				return word;
			}
			if (type.IsEnum)
			{
				return Enum.Parse(type, word, true);
			}
			return System.Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
		}

		public static Type FindGameType(string name)
		{
			Type type = Assembly.Load("Game").GetType(name);
			if (type == null)
			{
				throw new TypeLoadException("no game type " + name);
			}
			return type;
		}

		public void Tap(float x, float y)
		{
			Vector2 at = new Vector2(x, y);
			Touch(at, Vector2.zero, TouchPhase.Began);
			Touch(at, Vector2.zero, TouchPhase.Ended);
		}

		/// <summary>A touch that rests where it begins for the hold, then moves to the end over the time.</summary>
		public void Drag(Vector2 from, Vector2 to, float seconds, float hold = 0f)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / EngineHost.FrameTime));
			Vector2 last = from;
			Touch(from, Vector2.zero, TouchPhase.Began);
			for (int i = (int)Math.Round(hold / EngineHost.FrameTime); i > 0; i--)
			{
				Touch(from, Vector2.zero, TouchPhase.Stationary);
			}
			for (int i = 1; i <= frames; i++)
			{
				Vector2 at = Vector2.Lerp(from, to, i / (float)frames);
				Touch(at, at - last, TouchPhase.Moved);
				last = at;
			}
			Touch(to, Vector2.zero, TouchPhase.Ended);
		}

		/// <summary>Two fingers on a level line about a point, moving from one distance apart to another.</summary>
		public void Pinch(Vector2 at, float from, float to, float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / EngineHost.FrameTime));
			Vector2 half = new Vector2(from * 0.5f, 0f);
			Touches(at, half, Vector2.zero, TouchPhase.Began);
			for (int i = 1; i <= frames; i++)
			{
				Vector2 next = new Vector2(Mathf.Lerp(from, to, i / (float)frames) * 0.5f, 0f);
				Touches(at, next, next - half, TouchPhase.Moved);
				half = next;
			}
			Touches(at, half, Vector2.zero, TouchPhase.Ended);
		}

		static void Touches(Vector2 at, Vector2 half, Vector2 spread, TouchPhase phase)
		{
			Touch[] touches = new Touch[2];
			for (int i = 0; i < 2; i++)
			{
				float side = i == 0 ? -1f : 1f;
				touches[i].fingerId = i;
				touches[i].position = at + half * side;
				touches[i].deltaPosition = spread * side;
				touches[i].deltaTime = EngineHost.FrameTime;
				touches[i].phase = phase;
				touches[i].tapCount = 1;
			}
			Input.SetTouches(touches);
			EngineHost.Step();
		}

		static void Touch(Vector2 at, Vector2 delta, TouchPhase phase)
		{
			Touch touch = new Touch();
			touch.fingerId = 0;
			touch.position = at;
			touch.deltaPosition = delta;
			touch.deltaTime = EngineHost.FrameTime;
			touch.phase = phase;
			touch.tapCount = 1;
			Input.SetTouches(touch);
			EngineHost.Step();
		}

		/// <summary>The scene, the active menus, the texts on screen, what a finger can take and where, the currencies and lives.</summary>
		public string Show()
		{
			StringBuilder text = new StringBuilder();
			text.AppendLine("scene: " + EngineHost.ActiveScene);
			List<GameObject> objects = EngineHost.AllObjects().Where(o => o.activeInHierarchy).ToList();
			Type menuType = Assembly.Load("Game").GetType("BaseUIMenu");
			IEnumerable<string> menus = menuType == null ? Enumerable.Empty<string>() : objects.SelectMany(o => o.GetComponents(menuType)).Select(m => m.GetType().Name + MenuId(m));
			text.AppendLine("menus: " + string.Join(", ", menus));
			foreach (GameObject o in objects)
			{
				foreach (string shown in Texts(o))
				{
					if (!string.IsNullOrEmpty(shown))
					{
						text.AppendLine("text " + o.name + ": " + shown.Replace("\n", " "));
					}
				}
			}
			Targets(text, objects);
			text.AppendLine(string.Format(CultureInfo.InvariantCulture, "piastres: {0}  rubies: {1}  lives: {2}  level: {3}  stars: {4}",
				Pref("money"), Pref("ruby"), Pref("life_count"), Pref("current_avatar_lvl"), Pref("current_stars_count")));
			foreach (var notification in Assets.SimpleAndroidNotifications.NotificationManager.ScheduledNotifications)
			{
				text.AppendLine("notification in " + notification.Delay.ToString(@"d\.hh\:mm", CultureInfo.InvariantCulture) + ": " + notification.Message);
			}
			return text.ToString();
		}

		/// <summary>
		/// What a finger can take on screen, each at its screen point as `tap` takes it: the screen's buttons and cards,
		/// the world's buttons and ship slots, the map's circles; in a fight the player's weapons, the enemies and a
		/// versus opponent with their hit points, enemy rockets and coins. "(off)" marks what takes no tap now,
		/// "(covered)" what lies under something else that takes it, "(reloading)" a weapon that takes no drag yet.
		/// </summary>
		static void Targets(StringBuilder text, List<GameObject> objects)
		{
			Camera camera = Camera.main;
			string[] kinds = { "buttons", "world", "map circles", "weapons", "enemies", "rockets", "coins" };
			Dictionary<string, List<string>> found = kinds.ToDictionary(k => k, k => new List<string>());
			// A button whose name others share (a pack's Buy) is named with its parent's name.
			HashSet<string> shared = new HashSet<string>(objects.Where(o => o.GetComponent<UnityEngine.UI.Button>() != null).GroupBy(o => o.name).Where(g => g.Count() > 1).Select(g => g.Key));
			foreach (GameObject o in objects)
			{
				UnityEngine.UI.Button button = o.GetComponent<UnityEngine.UI.Button>();
				Rect rect = EventSystem.ScreenRect(o.transform as RectTransform);
				Vector2 at = new Vector2(rect.x + rect.width * 0.5f, rect.y + rect.height * 0.5f);
				if ((button != null || o.GetComponent<IPointerDownHandler>() != null) && OnScreen(at) && EventSystem.Unmasked(o, at))
				{
					found["buttons"].Add((shared.Contains(o.name) && o.transform.parent != null ? o.transform.parent.name + "/" : "") + o.name + At(at) + (button != null && !button.IsInteractable() ? " (off)" : EventSystem.PressTarget(EventSystem.HitAt(at)) != o ? " (covered)" : ""));
				}
				Collider2D collider = o.GetComponent<Collider2D>();
				Vector3 world = o.transform.position + (Vector3)(collider != null ? collider.offset : Vector2.zero);
				if (camera == null || rect.width >= 0f)
				{
					continue;
				}
				at = camera.WorldToScreenPoint(world);
				// A thing at the edge, partly in view, is listed at the screen's nearest point that touches it.
				Vector2 edge = new Vector2(Mathf.Clamp(at.x, 0f, Screen.width - 1), Mathf.Clamp(at.y, 0f, Screen.height - 1));
				if (!OnScreen(at) && collider != null && collider.OverlapPoint(camera.ScreenToWorldPoint(edge)))
				{
					at = edge;
				}
				if (!OnScreen(at))
				{
					continue;
				}
				SpriteButton sprite = o.GetComponent<SpriteButton>();
				AngryWeapon weapon = o.GetComponent<AngryWeapon>();
				EnemyScript enemy = o.GetComponent<EnemyScript>();
				PlayerScript ship = o.GetComponent<PlayerScript>();
				if ((sprite != null || o.GetComponent<ShipWeaponClick>() != null))
				{
					bool on = sprite == null || (bool)SceneBuilder.Get(sprite, "objEnabled") && EscHandlerMainMenu.RequiredStuffShown;
					int mask = sprite != null ? (LayerMask)SceneBuilder.Get(sprite, "collidLayerMask") : Physics2D.DefaultRaycastLayers;
					bool top = Physics2D.OverlapPoint(world, mask) == collider && EventSystem.HitAt(at) == null;
					found["world"].Add((sprite != null ? o.transform.parent.name + "/" : "") + o.name + At(at) + (!on ? " (off)" : !top ? " (covered)" : ""));
				}
				else if (o.GetComponent<MapLvlCircle>() != null)
				{
					found["map circles"].Add(o.GetComponent<MapLvlCircle>().Level + At(at));
				}
				else if (weapon != null && weapon.sightLine != null && SceneBuilder.Get(weapon, "touchCollider") is Collider2D slot)
				{
					at = camera.WorldToScreenPoint(slot.transform.position + (Vector3)slot.offset);
					found["weapons"].Add(slot.name + " " + o.transform.parent.name + At(at) + ((bool)SceneBuilder.Get(weapon, "disabled") ? " (off)" : weapon.reloadingTimer > 0f || weapon.timerForNextShot > 0f ? " (reloading)" : ""));
				}
				else if (enemy != null && !enemy.Dead)
				{
					found["enemies"].Add((enemy is BossScript ? "boss " : "") + o.name + At(at) + " hp " + o.GetComponent<HealthScript>()?.hp.ToString("0.#", CultureInfo.InvariantCulture));
				}
				else if (ship != null && o.layer == LayerMask.NameToLayer("Enemy"))
				{
					found["enemies"].Add("opponent " + o.name + At(at) + " hp " + ((float)SceneBuilder.Get(ship, "currentHp")).ToString("0.#", CultureInfo.InvariantCulture));
				}
				else if (o.GetComponent<MoveRocketScript>() != null)
				{
					found["rockets"].Add(o.name + At(at));
				}
				else if (o.GetComponent<PiastreScript>() != null)
				{
					found["coins"].Add(At(at).Trim() + (o.GetComponentInChildren<Collider2D>().enabled ? "" : " (off)"));
				}
			}
			foreach (string kind in kinds.Where(k => found[k].Count > 0))
			{
				text.AppendLine(kind + ": " + string.Join(", ", found[kind]));
			}
		}

		static string At(Vector2 at)
		{
			return string.Format(CultureInfo.InvariantCulture, " {0:0} {1:0}", at.x, at.y);
		}

		static bool OnScreen(Vector2 at)
		{
			return at.x >= 0f && at.x <= Screen.width && at.y >= 0f && at.y <= Screen.height;
		}

		static string MenuId(Component menu)
		{
			string id = SceneBuilder.Get(menu, "menuId") as string;
			return string.IsNullOrEmpty(id) ? "" : "(" + id + ")";
		}

		static IEnumerable<string> Texts(GameObject o)
		{
			foreach (UnityEngine.UI.Text t in o.GetComponents<UnityEngine.UI.Text>())
				if (t.enabled) yield return t.text;
			foreach (TMPro.TMP_Text t in o.GetComponents<TMPro.TMP_Text>())
				if (t.enabled) yield return t.text;
			foreach (TextMesh t in o.GetComponents<TextMesh>())
				if (InView(t.transform.position)) yield return t.text;
		}

		/// <summary>A world text is on screen only inside the main camera's view.</summary>
		static bool InView(Vector3 position)
		{
			return Camera.main != null && OnScreen(Camera.main.WorldToScreenPoint(position));
		}

		/// <summary>A saved value as it is stored, whatever its type.</summary>
		static string Pref(string key)
		{
			if (!SecPlayerPrefs.SecurePlayerPrefs.HasKey(key))
			{
				return "-";
			}
			float f = SecPlayerPrefs.SecurePlayerPrefs.GetFloat(key);
			int i = SecPlayerPrefs.SecurePlayerPrefs.GetInt(key);
			return f != 0 ? f.ToString(CultureInfo.InvariantCulture) : i.ToString(CultureInfo.InvariantCulture);
		}
	}
}
