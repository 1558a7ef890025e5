// Pool prefabs of the harbour: cards, entries, previews and effects.
using QuickPool;
using UnityEngine;

namespace Host
{
	public static partial class Prefabs
	{
		static void RegisterHarbour()
		{
		}
	}
}
