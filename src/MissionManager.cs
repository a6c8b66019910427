/*
 * Runs the mission scene. On wake it blocks input, and a coroutine instantiates seven UI prefabs,
 * links each prefab's panel manager back to this scene manager, hides every prefab except the
 * mission map, and initializes the character info and mission panels before setting m_PanelReady.
 * Panels call back through PanelTransit and the public methods to open tutorial, setting, status
 * and coin panels, or to start leaving the scene. Leaving keeps a loading prefab alive across the
 * scene load, stores it in Global.g_LoadScene and sets m_LoadingState. Update then waits for that
 * fade-in to stop and loads scene 3 for battle or scene 1 for the map.
 */
using UnityEngine;
using System.Collections;

public class MissionManager : SceneManager {
	UIManager m_UIManager;
	GameObject[] m_PrefabList;
	
	public enum LoadingAnimationState {
		NoAnimation,
		BattleFadeInAnimation,
		MapFadeInAnimation
	}

	/// <summary>
	/// Defaults to NoAnimation, the first enum value, so Update does nothing until EnterBattle,
	/// BackToMap or MissionClear sets it.
	/// </summary>
	private LoadingAnimationState m_LoadingState;
	
	SequenceAnimation m_BattleFadeIn;

	GameObject m_TutorialNormalObject;
	TutorialNormalPanel m_TutorialNormalManager;
	GameObject m_TutorialOtherObject;
	TutorialOtherPanel m_TutorialOtherManager;

	void Awake() {
		m_UIManager = GameObject.Find("UIManager").GetComponent<UIManager>();		
		Init();

		Global.SetBlockInput(true);
		
		///////////////// Init Prefabs //////////////////
		StartCoroutine(InitPrefab());
		
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		switch (m_LoadingState) {
		case LoadingAnimationState.BattleFadeInAnimation:
			// This is polled every frame, and scene 3 is loaded on the first frame after the
			// cached battle fade-in stops playing.
			if(!m_BattleFadeIn.IsPlaying()) {
				Global.g_BackState = BackGameState.Other;
				Application.LoadLevel(3);
			}
			break ;
		case LoadingAnimationState.MapFadeInAnimation:
			// Scene 1 loads when no loading prefab is recorded, or when the FadeIn child of the
			// recorded prefab has stopped playing.
			if (Global.g_LoadScene == null || !Global.g_LoadScene.transform.FindChild("FadeIn").GetComponent<SequenceAnimation>().IsPlaying()) {
				Global.g_BackState = BackGameState.Other;
				Application.LoadLevel(1);
			}
			break ;
		}
	}

	IEnumerator InitPrefab() {
		// The slot indexes are fixed and used throughout: 0 mission map, 1 battle load, 2 setting,
		// 3 scene load, 4 character info, 5 mission clear, 6 buy coin. m_PanelManagers follows the
		// same indexes. Both arrays are newly allocated, so every null check below passes and all
		// seven prefabs are instantiated.
		m_PrefabList = new GameObject[7u];
		m_PanelManagers = new GamePanelManagerBase[7u];
		
		if (m_PrefabList[0] == null) {
			// Yielding a non-wait object makes Unity resume on the next frame, so the seven
			// instantiations are spread across frames.
			yield return m_PrefabList[0] = (GameObject) Instantiate(Global.LoadLanguage("Exports/BattleMap"));
		}
		
		if (m_PrefabList[1] == null) {
			yield return m_PrefabList[1] = (GameObject)Instantiate(Global.LoadLanguage("Exports/BattleLoad"));
		}
		
		if (m_PrefabList[2] == null) {
			yield return m_PrefabList[2] = (GameObject)Instantiate(Global.LoadLanguage("Prefabs/Setting"));
		}
		
		if (m_PrefabList[3] == null) {
			yield return m_PrefabList[3] = (GameObject) Instantiate(Global.LoadLanguage("Prefabs/SceneLoad"));
		}
		
		if (m_PrefabList[4] == null) {
			yield return m_PrefabList[4] = (GameObject) Instantiate(Global.LoadLanguage("Prefabs/CharacterInfo"));
		}
		if (m_PrefabList[5] == null) {
			yield return m_PrefabList[5] = (GameObject) Instantiate(Global.LoadLanguage("Prefabs/MissionClear"));
		}
		
		if (m_PrefabList[6] == null) {
			yield return m_PrefabList[6] = (GameObject) Instantiate(Global.LoadLanguage("Prefabs/BuyCoin"));
		}
			
		// If a prefab has no GamePanelManagerBase in its children, its slot stays null and it gets
		// no back-reference. The casts below still expect managers at slots 0, 2, 4 and 6.
		for (uint Index = 0; Index < 7u; Index++) {
			if (m_PanelManagers[Index] == null) {
				m_PanelManagers[Index] = m_PrefabList[Index].GetComponentInChildren<GamePanelManagerBase>();
			}
			
			if (m_PanelManagers[Index] != null) {
				m_PanelManagers[Index].mySceneManager = this;
			}
		}
		
		((SettingPanel)m_PanelManagers[2]).Type = SettingType.SettingMission;
		((CharacterInfoPanel)m_PanelManagers[4]).Type = SettingType.SettingMission;
		
		// Caches the BattleLoad prefab's fade-in so Update can poll it after EnterBattle.
		GameObject FadeInObject = m_PrefabList[1].transform.Find("FadeIn").gameObject;
		m_BattleFadeIn = FadeInObject.GetComponentInChildren<SequenceAnimation>();

	
		// Only the mission map (index 0) stays visible. The show methods reactivate the other
		// prefabs when they are needed.
		for (uint Index = 0; Index < 7u; Index++) {
			if (Index != 0) {
				m_PrefabList[Index].SetActiveRecursively(false);
			}
		}

		// Character info initializes before the mission panel. m_PanelReady becomes true only
		// after both coroutines have finished.
		yield return StartCoroutine(((CharacterInfoPanel)m_PanelManagers[4]).InitPanel());
		yield return StartCoroutine(((MissionPanel)m_PanelManagers[0]).InitPanel());
		m_PanelReady = true;
	}
	
	/// <summary>
	/// Each tutorial prefab is created once, on first use, and reused after that.
	/// Global.IsTutorialNormal(Global.g_TutorialID) decides which of the two kinds is shown or
	/// hidden.
	/// </summary>
	public override void PanelTransit(PanelTransitions TransitionDetail) {
		switch (TransitionDetail) {
		case PanelTransitions.PM_ShowTutorial:
		case PanelTransitions.PM_ShowTutorialBack:
			if (Global.IsTutorialNormal(Global.g_TutorialID)) {
				if (m_TutorialNormalObject == null) {
					m_TutorialNormalObject = (GameObject)Instantiate(Global.LoadLanguage("Prefabs/TutorialNormal"));
				}
				m_TutorialNormalObject.SetActiveRecursively(true);
				m_TutorialNormalManager = (TutorialNormalPanel)m_TutorialNormalObject.GetComponentInChildren<GamePanelManagerBase>();
				m_TutorialNormalManager.mySceneManager = this;
				
				if (TransitionDetail == PanelTransitions.PM_ShowTutorial) {
					m_TutorialNormalManager.BringInForward();
				}
				else {
					m_TutorialNormalManager.BringInBack();
				}
			}
			else {	
				if (m_TutorialOtherObject == null) {
					m_TutorialOtherObject = (GameObject)Instantiate(Global.LoadLanguage("Prefabs/TutorialOther"));
				}
				m_TutorialOtherObject.SetActiveRecursively(true);
				m_TutorialOtherManager = (TutorialOtherPanel)m_TutorialOtherObject.GetComponentInChildren<GamePanelManagerBase>();
				m_TutorialOtherManager.mySceneManager = this;
				
				if (TransitionDetail == PanelTransitions.PM_ShowTutorial) {
					m_TutorialOtherManager.BringInForward();
				}
				else {
					m_TutorialOtherManager.BringInBack();
				}
			}
			break ;
		// This needs an earlier show transition for the same tutorial kind, because the manager
		// fields are only assigned there.
		case PanelTransitions.PM_HideTutorialBack:
			if (Global.IsTutorialNormal(Global.g_TutorialID)) {
				m_TutorialNormalManager.DismissBack();
			}
			else {
				m_TutorialOtherManager.DismissBack();
			}
			
			break ;
		// Pushes the new money value to the three panels that display it.
		case PanelTransitions.PM_UpdateMoney:
			((MissionPanel)m_PanelManagers[0]).UpdateMoney();
			((CharacterInfoPanel)m_PanelManagers[4]).UpdateMoney();
			((BuyCoinPanel)m_PanelManagers[6]).UpdateMoney();
			break ;
		case PanelTransitions.PM_ShowCoin:
			m_PrefabList[6].SetActiveRecursively(true);
			m_PanelManagers[6].BringInForward();
			break ;
		}
	}

	/// <summary>
	/// Keeps the BattleLoad prefab across the scene load, publishes it as g_LoadScene and starts
	/// its enter animation. The state change then lets Update load scene 3.
	/// </summary>
	public void EnterBattle() {
		Global.SetBlockInput(true);
		DontDestroyOnLoad(m_PrefabList[1]);
		Global.g_BackState = BackGameState.Other;
		Global.g_LoadScene = m_PrefabList[1];
		Global.g_WholeGameState = Global.WholeGameState.MissionToBattle;
		
		m_PrefabList[1].SetActiveRecursively(true);
		
		m_PrefabList[1].GetComponentInChildren<LoadBattlePanel>().StartEnterGameAnimation();
		
		MobileBridge.ShowADBannerDown();
		
		m_LoadingState = LoadingAnimationState.BattleFadeInAnimation;
		
	}
	
	public void ShowOption() {
		m_PrefabList[2].SetActiveRecursively(true);
		m_PanelManagers[2].BringInForward();
	}
	
	public void ShowStatus() {
		m_PrefabList[4].SetActiveRecursively(true);
		m_PanelManagers[4].BringInForward();
	}
	
	/// <summary>
	/// Prepares the SceneLoad prefab and starts the mission panel's exit animation. m_LoadingState
	/// is left unchanged, so no scene load happens until BackToMap runs.
	/// </summary>
	public void PlayBackToMapAnimation() {
		Global.SetBlockInput(true);
		
		DontDestroyOnLoad(m_PrefabList[3]);
		Global.g_BackState = BackGameState.Other;
		Global.g_LoadScene = m_PrefabList[3];
		
		m_PrefabList[3].SetActiveRecursively(true);
		
		m_PrefabList[0].GetComponentInChildren<MissionPanel>().StartMissionToMapAnimation();
	}
	
	/// <summary>
	/// Update will now wait on the FadeIn of g_LoadScene, which is normally the SceneLoad prefab
	/// set by PlayBackToMapAnimation.
	/// </summary>
	public void BackToMap() {
		Global.g_WholeGameState = Global.WholeGameState.MissionToMap;
		m_LoadingState = LoadingAnimationState.MapFadeInAnimation;
	}

#region Tutorial

	/// <summary>
	/// When the tutorial speech ends, the mission is completed.
	/// </summary>
	public override void FinishSpeech() {
		MissionClear();
	}
	
	/// <summary>
	/// Uses the MissionClear prefab as the surviving load scene, flags the mission complete and
	/// plays its FadeIn directly. The MapFadeInAnimation state then loads scene 1 once that
	/// animation stops.
	/// </summary>
	public void MissionClear() {
		Global.SetBlockInput(true);
		DontDestroyOnLoad(m_PrefabList[5]);
		Global.g_BackState = BackGameState.Other;
		Global.g_LoadScene = m_PrefabList[5];
		Global.g_WholeGameState = Global.WholeGameState.MissionToMap;
		Global.g_MissionComplete = true;
		m_PrefabList[5].SetActiveRecursively(true);
		
		Global.g_LoadScene.transform.FindChild("FadeIn").GetComponent<SequenceAnimation>().Play();
		
		m_LoadingState = LoadingAnimationState.MapFadeInAnimation;
	}
	
	
#endregion
}
