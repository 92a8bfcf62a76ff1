using UnityEngine;

/************************************
 * Desc:	Loads the next level behind the intro with activation held until the intro has finished.
 ***********************************/
public class IntroManager : MonoBehaviour
{
	public static IntroManager Instance;

	// Null until LoadNextLevel; progress stops at 0.9 once loaded while activation is held.
	public AsyncOperation loadingOperation { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	public void LoadNextLevel()
	{
		loadingOperation = Application.LoadLevelAsync(Application.loadedLevel + 1);
		loadingOperation.allowSceneActivation = false;
	}

	public void FinishLoadingScene()
	{
		loadingOperation.allowSceneActivation = true;
	}
}
