using System;
using System.IO;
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
			try { Directory.Delete(dataDir, true); } catch (IOException) { }
		}
	}
}
