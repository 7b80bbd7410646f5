using UnityEngine;

/// <summary>
/// The game's manager: made on first use and kept across levels. Holds the player's saved state and the
/// game data, and changes scenes.
/// </summary>
public class GameManager : MonoBehaviour
{
	private static GameManager s_Instance;

	public static GameManager instance
	{
		get
		{
			if(null == s_Instance)
			{
				s_Instance = FindObjectOfType(typeof(GameManager)) as GameManager;
			}
			if(null == s_Instance)
			{
				GameObject gameObject = new GameObject("GameManager");
				s_Instance = gameObject.AddComponent(typeof(GameManager)) as GameManager;
			}
			return s_Instance;
		}
	}

	void Awake()
	{
		DontDestroyOnLoad(this);
	}

	public void NextScene(string strScene)
	{
		Application.LoadLevel(strScene);
	}

	public void NextAsyncScene(string strScene)
	{
		Application.LoadLevelAsync(strScene);
	}
}
