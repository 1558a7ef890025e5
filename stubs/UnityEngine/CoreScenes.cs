// Stand-in for the Unity engine: scene loading, which runs the host's builder for the scene's name.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// Takes effect at the end of the current frame.
		public static void LoadScene(string sceneName)
		{
			EngineCore.RequestLoad(sceneName);
		}

		// Progress rises over a few frames to 0.9; the scene then loads at the end of a frame, unless
		// allowSceneActivation is false.
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return EngineCore.RequestLoadAsync(sceneName);
		}
	}
}
