using UnityEngine;

/// <summary>
/// The "GameManager" object of level 0, kept for the whole game: it boots the game (tables, the
/// saved or a new player, the plug-ins, the shared sounds), then opens the map, and knows the scene
/// manager of the scene now running.
/// </summary>
public class GameBase : MonoBehaviour
{
	public SceneManager m_CurrentSceneManager = null;
	// Shown until the first scene is ready (MapManager calls RemoveSplashScreen).
	public GameObject m_SplashScreen = null;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);

		Global.LoadSettings();
		Global.LoadPlayerData();
		MobileBridge.Init();
		// Tapjoy calls back the object named "TapJoyBase"; as a child it is kept like GameManager.
		new GameObject("TapJoyBase", typeof(TapJoyBase)).transform.parent = transform;

		Global.g_SoundButtonGeneral = gameObject.AddComponent<AudioSource>();
		Global.g_SoundClick1 = gameObject.AddComponent<AudioSource>();
		Global.g_SoundClick3 = gameObject.AddComponent<AudioSource>();
		Global.g_SoundClick4 = gameObject.AddComponent<AudioSource>();

		Global.g_WholeGameState = Global.WholeGameState.NewToMap;
		Global.g_GameState = GameState.StartUp;
		Global.g_TutorialID = TutorialIndex.Max;
		Global.g_PendingTutorial.Clear();
		Application.LoadLevel(1);
	}

	public void SetSceneManager(SceneManager Manager)
	{
		m_CurrentSceneManager = Manager;
	}

	public void RemoveSplashScreen()
	{
		if (m_SplashScreen != null)
		{
			Destroy(m_SplashScreen);
			m_SplashScreen = null;
		}
	}
}
