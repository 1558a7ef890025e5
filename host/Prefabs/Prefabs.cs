// The prefabs of the QuickPool pools that the scripts spawn by name.
using QuickPool;
using UnityEngine;

namespace Host
{
	public static partial class Prefabs
	{
		public static void RegisterAll()
		{
			ObjectsPool.Clear();
			RegisterHarbour();
			RegisterFight();
		}
	}
}
