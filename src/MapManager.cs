/*
 * Runs the map scene. On Awake a coroutine instantiates seven panel prefabs, one frame apart, and
 * links each panel manager back to this manager; it then removes the splash screen and marks the
 * panels ready. PanelTransit and the public Show and Enter methods switch panels by fixed slot: 0
 * SelectRealm, 1 CharacterTalk, 2 WarStart, 3 Setting, 4 CharacterInfo, 5 Title, 6 BuyCoin.
 * Entering a mission gives the WarStart object to Global.g_LoadScene and keeps it across the scene
 * change. Going back to the title loads a SceneLoad prefab, and Update loads scene 1 once its
 * FadeIn animation stops.
 */
using System;
using System.Collections;
using UnityEngine;

public class MapManager : SceneManager
{
	private UIManager m_UIManager;
	private GameObject[] m_PrefabList;
	private GameObject m_TutorialNormalObject;
	private TutorialNormalPanel m_TutorialNormalManager;
	private GameObject m_TutorialOtherObject;
	private TutorialOtherPanel m_TutorialOtherManager;
	/// <summary>
	/// Set only by PlayBackToTitleAnimation and cleared by Update once the level load is requested.
	/// </summary>
	private bool m_LoadScene;
	private void Awake()
	{
		this.m_UIManager = GameObject.Find("UIManager").GetComponent<UIManager>();
		this.Init();
		base.StartCoroutine(this.InitPrefab());
	}
	private void Start()
	{
	}
	private void Update()
	{
		// With no shared load object the scene loads at once; otherwise the load waits until that
		// object's FadeIn child stops playing.
		if (this.m_LoadScene && (Global.g_LoadScene == null || !Global.g_LoadScene.transform.FindChild("FadeIn").GetComponent<SequenceAnimation>().IsPlaying()))
		{
			this.m_LoadScene = false;
			Global.g_BackState = BackGameState.Other;
			Application.LoadLevel(1);
		}
	}
	private IEnumerator InitPrefab()
	{
		Global.g_BackState = BackGameState.Title;
		// Both arrays are created fresh here, so each prefab below is instantiated.
		this.m_PrefabList = new GameObject[7u];
		this.m_PanelManagers = new GamePanelManagerBase[7u];
		if (this.m_PrefabList[0] == null)
		{
			// Yielding the new instance makes the coroutine wait one frame, so the seven
			// instantiations are spread over seven frames.
			yield return this.m_PrefabList[0] = (UnityEngine.Object.Instantiate(Global.LoadLanguage("Exports/SelectRealm")) as GameObject);
		}
		if (this.m_PrefabList[1] == null)
		{
			yield return this.m_PrefabList[1] = (UnityEngine.Object.Instantiate(Global.LoadLanguage("Exports/CharacterTalk")) as GameObject);
		}
		if (this.m_PrefabList[2] == null)
		{
			yield return this.m_PrefabList[2] = (UnityEngine.Object.Instantiate(Global.LoadLanguage("Exports/WarStart")) as GameObject);
		}
		if (this.m_PrefabList[3] == null)
		{
			yield return this.m_PrefabList[3] = (UnityEngine.Object.Instantiate(Global.LoadLanguage("Prefabs/Setting")) as GameObject);
		}
		if (this.m_PrefabList[4] == null)
		{
			yield return this.m_PrefabList[4] = (UnityEngine.Object.Instantiate(Global.LoadLanguage("Prefabs/CharacterInfo")) as GameObject);
		}
		if (this.m_PrefabList[5] == null)
		{
			yield return this.m_PrefabList[5] = (UnityEngine.Object.Instantiate(Global.LoadLanguage("Prefabs/Title")) as GameObject);
		}
		if (this.m_PrefabList[6] == null)
		{
			yield return this.m_PrefabList[6] = (UnityEngine.Object.Instantiate(Global.LoadLanguage("Prefabs/BuyCoin")) as GameObject);
		}
		uint Index = 0u;
		while (Index < 7u)
		{
			if (this.m_PanelManagers[Index] == null)
			{
				// Takes the first GamePanelManagerBase found in the prefab's hierarchy; if none is
				// found the slot stays null and gets no scene manager.
				this.m_PanelManagers[Index] = (this.m_PrefabList[Index].GetComponentInChildren(typeof(GamePanelManagerBase)) as GamePanelManagerBase);
			}
			if (this.m_PanelManagers[Index] != null)
			{
				this.m_PanelManagers[Index].mySceneManager = this;
			}
			// Slots 0 and 5 stay visible; the rest stay hidden until a Show method or transition
			// activates them.
			if (Index != 0u && Index != 5u)
			{
				this.m_PrefabList[Index].SetActiveRecursively(false);
			}
			Index += 1u;
		}
		(this.m_PanelManagers[3] as SettingPanel).Type = SettingType.SettingMap;
		(this.m_PanelManagers[4] as CharacterInfoPanel).Type = SettingType.SettingMap;
		this.m_PanelManagers[5].BringInForward();
		(this.m_PanelManagers[0] as MapPanel).InitPanel();
		// The splash screen is removed and m_PanelReady is set only after the character info
		// panel's InitPanel coroutine has finished.
		yield return base.StartCoroutine((this.m_PanelManagers[4] as CharacterInfoPanel).InitPanel());
		this.m_GameBase.RemoveSplashScreen();
		this.m_PanelReady = true;
		yield break;
	}
	public override void PanelTransit(PanelTransitions TransitionDetail)
	{
		switch (TransitionDetail)
		{
		case PanelTransitions.PM_HideTitle:
		{
			Global.g_BackState = BackGameState.Map;
			this.m_PrefabList[5].SetActiveRecursively(false);
			MapPanel mapPanel = this.m_PanelManagers[0] as MapPanel;
			mapPanel.StartMapBGM();
			return;
		}
		case PanelTransitions.PM_ShowTutorial:
		case PanelTransitions.PM_ShowTutorialBack:
			// Each tutorial prefab is instantiated once and reused; its manager is looked up again
			// and linked on every show.
			if (Global.IsTutorialNormal(Global.g_TutorialID))
			{
				if (this.m_TutorialNormalObject == null)
				{
					this.m_TutorialNormalObject = (UnityEngine.Object.Instantiate(Global.LoadLanguage("Prefabs/TutorialNormal")) as GameObject);
				}
				this.m_TutorialNormalObject.SetActiveRecursively(true);
				this.m_TutorialNormalManager = (this.m_TutorialNormalObject.GetComponentInChildren(typeof(GamePanelManagerBase)) as TutorialNormalPanel);
				this.m_TutorialNormalManager.mySceneManager = this;
				// PM_ShowTutorial brings the panel in forward, and PM_ShowTutorialBack brings it
				// in back.
				if (TransitionDetail == PanelTransitions.PM_ShowTutorial)
				{
					this.m_TutorialNormalManager.BringInForward();
				}
				else
				{
					this.m_TutorialNormalManager.BringInBack();
				}
			}
			else
			{
				if (this.m_TutorialOtherObject == null)
				{
					this.m_TutorialOtherObject = (UnityEngine.Object.Instantiate(Global.LoadLanguage("Prefabs/TutorialOther")) as GameObject);
				}
				this.m_TutorialOtherObject.SetActiveRecursively(true);
				this.m_TutorialOtherManager = (this.m_TutorialOtherObject.GetComponentInChildren(typeof(GamePanelManagerBase)) as TutorialOtherPanel);
				this.m_TutorialOtherManager.mySceneManager = this;
				if (TransitionDetail == PanelTransitions.PM_ShowTutorial)
				{
					this.m_TutorialOtherManager.BringInForward();
				}
				else
				{
					this.m_TutorialOtherManager.BringInBack();
				}
			}
			break;
		case PanelTransitions.PM_HideTutorialBack:
			// Checks the same tutorial type as the show branch, so the matching manager must
			// already have been set by an earlier show transition.
			if (Global.IsTutorialNormal(Global.g_TutorialID))
			{
				this.m_TutorialNormalManager.DismissBack();
			}
			else
			{
				this.m_TutorialOtherManager.DismissBack();
			}
			break;
		// A money change is pushed to the three panels that show money: slots 0, 4 and 6.
		case PanelTransitions.PM_UpdateMoney:
		{
			MapPanel mapPanel = this.m_PanelManagers[0] as MapPanel;
			mapPanel.UpdateMoney();
			CharacterInfoPanel characterInfoPanel = this.m_PanelManagers[4] as CharacterInfoPanel;
			characterInfoPanel.UpdateMoney();
			BuyCoinPanel buyCoinPanel = this.m_PanelManagers[6] as BuyCoinPanel;
			buyCoinPanel.UpdateMoney();
			return;
		}
		case PanelTransitions.PM_ShowCoin:
		{
			this.m_PrefabList[6].SetActiveRecursively(true);
			this.m_PanelManagers[6].BringInForward();
			return;
		}
		// Any other transition is ignored.
		default:
			return;
		}
	}
	public void FlagSelectedAnimation()
	{
		MapPanel mapPanel = this.m_PanelManagers[0] as MapPanel;
		mapPanel.StartMapAnimation();
	}
	public void EnterStory()
	{
		SpeechManager speechManager = this.m_PrefabList[1].GetComponent<SpeechManager>();
		// Plays the story script chosen by realm and mission ID; FinishSpeech then moves on to
		// EnterMission.
		speechManager.SpeechPlay(Global.g_SettingMission[Convert.ToInt32(Global.g_RealmType)][Global.g_MissionID].m_StoryScriptName);
	}
	public void ShowOption()
	{
		this.m_PrefabList[3].SetActiveRecursively(true);
		this.m_PanelManagers[3].BringInForward();
	}
	public void ShowStatus()
	{
		this.m_PrefabList[4].SetActiveRecursively(true);
		this.m_PanelManagers[4].BringInForward();
	}
	public override void FinishSpeech()
	{
		this.EnterMission();
	}
	public void EnterMission()
	{
		// Differs from ResumeMission only in the whole-game state it records, MapToMission here
		// against ResumeMission there.
		Global.g_BackState = BackGameState.Other;
		LoadMissionPanel loadMissionPanel = this.m_PrefabList[2].GetComponent<LoadMissionPanel>();
		loadMissionPanel.EnterMission();
		MobileBridge.ShowADBannerDown();
		Global.SetBlockInput(true);
		// Publishes the loading panel so Update and the next scene can check its fade-in.
		Global.g_LoadScene = this.m_PrefabList[2];
		Global.g_WholeGameState = Global.WholeGameState.MapToMission;
		// Keeps the loading panel alive through the level load it triggers itself.
		UnityEngine.Object.DontDestroyOnLoad(this.m_PrefabList[2]);
	}
	public void ResumeMission()
	{
		LoadMissionPanel loadMissionPanel = this.m_PrefabList[2].GetComponent<LoadMissionPanel>();
		loadMissionPanel.EnterMission();
		MobileBridge.ShowADBannerDown();
		Global.SetBlockInput(true);
		Global.g_BackState = BackGameState.Other;
		Global.g_LoadScene = this.m_PrefabList[2];
		Global.g_WholeGameState = Global.WholeGameState.ResumeMission;
		UnityEngine.Object.DontDestroyOnLoad(this.m_PrefabList[2]);
	}
	public void RemoveTitle()
	{
		TitlePanel titlePanel = this.m_PanelManagers[5] as TitlePanel;
		// Returns the camera before the title is hidden.
		titlePanel.ReturnCamera();
		this.m_PrefabList[5].SetActiveRecursively(false);
	}
	public void PlayBackToTitleAnimation()
	{
		Global.SetBlockInput(true);
		// A fresh SceneLoad object is created on each call and kept across the scene change.
		GameObject loadObject = UnityEngine.Object.Instantiate(Global.LoadLanguage("Prefabs/SceneLoad")) as GameObject;
		UnityEngine.Object.DontDestroyOnLoad(loadObject);
		Global.g_BackState = BackGameState.Other;
		Global.g_LoadScene = loadObject;
		SequenceAnimation fadeIn = loadObject.transform.FindChild("FadeIn").GetComponent<SequenceAnimation>();
		fadeIn.Play();
		// From now on Update loads scene 1 once this FadeIn stops.
		this.m_LoadScene = true;
	}
}
