// Stand-in for the Unity engine (UnityEngine.SceneManagement): working replacement, headless; loads the scenes that the start program or a test registered with Engine.RegisterScene.
namespace UnityEngine.SceneManagement
{
	public class SceneManager
	{
		// Switches at the end of a frame once allowSceneActivation is true (progress waits at 0.9 until then).
		public static AsyncOperation LoadSceneAsync(string _sceneName)
		{
			AsyncOperation op = new AsyncOperation();
			if (!Engine.HasScene(_sceneName)) Debug.LogError("Scene '" + _sceneName + "' couldn't be loaded because it has not been registered.");
			else Engine.liLoads.Add(new System.Collections.Generic.KeyValuePair<string, AsyncOperation>(_sceneName, op));
			// For an unknown scene Unity returns null; this stub still returns the operation.
			return op;
		}
	}
}
