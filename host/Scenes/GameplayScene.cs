// The fight scene `Gameplay`, as the host builds it.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void BuildGameplay()
		{
			SceneBuilder scene = new SceneBuilder();
			MainCamera(scene);
			scene.Finish();
		}
	}
}
