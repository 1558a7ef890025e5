using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>The game started from the host as on a phone with nothing saved; its saved state lives in a fresh folder.</summary>
	public sealed class TestGame : IDisposable
	{
		public readonly StringWriter Output = new StringWriter();
		public readonly GameHost Host;
		readonly string dataDir;

		public TestGame(string firstScene = "InitScene")
		{
			dataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dataDir);
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
			UnityEngine.Random.InitState(1);
			Host = new GameHost(Output);
			Host.Start(firstScene);
		}

		/// <summary>Saves a player who has entered a name and read the first story, with the tutorials done.</summary>
		public static void SaveReturningPlayer(int level = 1, int stars = 0)
		{
			SecPlayerPrefs.SecurePlayerPrefs.SetString("nickname", "Captain");
			SecPlayerPrefs.SecurePlayerPrefs.SetInt("current_avatar_lvl", level);
			SecPlayerPrefs.SecurePlayerPrefs.SetInt("current_stars_count", stars);
			foreach (string done in new[] { "lvlup1_shown", "dialog_after_1_showed", "quickfight_tutr_complete", "open_box_tutor_complete", "start_lvl_tutorial_complete", "dont_remind_rate" })
			{
				SecPlayerPrefs.SecurePlayerPrefs.SetBool(done, true);
			}
		}

		public string Run(params string[] commands)
		{
			foreach (string command in commands)
			{
				Host.Execute(command);
			}
			return Output.ToString();
		}

		public void Dispose()
		{
			EngineHost.Reset();
			AppRestart.Restore();
			try { Directory.Delete(dataDir, true); } catch (IOException) { }
		}
	}

	/// <summary>
	/// The statics of the game and its plug-ins as a new process has them, so that the next test's game
	/// starts as the app does after a restart (the engine stand-in resets its own).
	/// </summary>
	static class AppRestart
	{
		static List<KeyValuePair<FieldInfo, object>> initial;

		[ModuleInitializer]
		internal static void Snapshot()
		{
			initial = Fields().Select(f => new KeyValuePair<FieldInfo, object>(f, Copy(f.GetValue(null)))).ToList();
		}

		public static void Restore()
		{
			foreach (KeyValuePair<FieldInfo, object> field in initial)
			{
				object current = field.Key.GetValue(null);
				if (!field.Key.IsInitOnly)
				{
					field.Key.SetValue(null, Copy(field.Value));
				}
				else if (current is IList list && !list.IsFixedSize)
				{
					list.Clear();
					foreach (object item in (IList)field.Value) list.Add(item);
				}
				else if (current is IDictionary dictionary && !dictionary.IsFixedSize)
				{
					dictionary.Clear();
					foreach (DictionaryEntry item in (IDictionary)field.Value) dictionary.Add(item.Key, item.Value);
				}
			}
		}

		static IEnumerable<FieldInfo> Fields()
		{
			Assembly game = typeof(LevelsLibrary).Assembly;
			Assembly stubs = typeof(SecPlayerPrefs.SecurePlayerPrefs).Assembly;
			return game.GetTypes().Concat(stubs.GetTypes().Where(t => !(t.Namespace ?? "").StartsWith("UnityEngine") && t.Namespace != "TMPro" && !(t.Namespace ?? "").StartsWith("DG.")))
				.Where(t => !t.ContainsGenericParameters)
				.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				.Where(f => !f.IsLiteral);
		}

		static object Copy(object value)
		{
			if (value is Array array)
			{
				return array.Clone();
			}
			if (value is ICollection && value.GetType().IsGenericType)
			{
				return Activator.CreateInstance(value.GetType(), value);
			}
			return value;
		}
	}
}
