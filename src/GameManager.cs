using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class GameManager
{
	public static void OnClickLoadScene(string scene, LoadSceneMode mode = LoadSceneMode.Single)
	{
		SceneManager.LoadScene(scene, mode);
	}

	/// <summary>
	/// Loads the scene over the open ones and waits until it is loaded.
	/// </summary>
	public static IEnumerator LoadSceneAdditive(string scene, GameObject obj)
	{
		yield return SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
	}
}
