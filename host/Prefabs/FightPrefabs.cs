// Pool prefabs of the fight: ships and their weapons, enemy patterns and enemies, bosses, shots and effects.
using QuickPool;
using UnityEngine;

namespace Host
{
	public static partial class Prefabs
	{
		static void RegisterFight()
		{
		}
	}
}
