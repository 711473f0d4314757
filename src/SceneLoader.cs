/*
 * Keeps one persistent SceneLoader that later code reaches through Instance, and loads a list of
 * scenes asynchronously.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour {

	public static SceneLoader Instance;

	void Awake ()
	{
		if (Instance != null)
			Destroy (gameObject);
		else
		{
			Instance = this;
			// DontDestroyOnLoad on the component applies to its whole GameObject, so Instance
			// outlives scene changes.
			DontDestroyOnLoad (Instance);
		}
	}

	public void LoadScenes (string[] _scenes, bool _loadFirstSceneAdditive = false)
	{
		// An empty array throws IndexOutOfRangeException here. Every scene after the first is
		// loaded additively on top of it.
		SceneManager.LoadSceneAsync (_scenes [0], _loadFirstSceneAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
		for (int i = 1; i < _scenes.Length; i++)
			SceneManager.LoadSceneAsync (_scenes [i], LoadSceneMode.Additive);
	}

}
