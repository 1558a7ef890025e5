// The harbour scene `Map`, as the host builds it.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void BuildMap()
		{
			SceneBuilder scene = new SceneBuilder();
			MainCamera(scene);
			scene.Finish();
		}
	}
}
