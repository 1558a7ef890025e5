// The start: plays the engine's part for the game's scripts and reads the player's typed commands.
using System;
using System.IO;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			GameHost game = new GameHost(Console.Out);
			game.Start();
			TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
			game.RunCommands(input);
			return 0;
		}
	}
}
