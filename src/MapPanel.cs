/*
 * Runs the world-map screen: realm selection, the realm-to-map animations, the mission flags on
 * the map, and the return from a mission with its reward and tutorial checks. InitPanel must run
 * first. It builds a flag object for every mission of all three realms and picks a starting state
 * from Global.g_WholeGameState. Update then polls m_MapMenuState each frame and moves to the next
 * step once the current SequenceAnimation stops. ShowMap keeps the chosen realm's flags, destroys
 * the others, and may start the FinishMissionAnimation coroutine. FlagClicked and MissionPressed
 * share m_CurrentMissionID to pick the mission that is handed on to the MapManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapPanel : GamePanelManagerBase
{
    /// <summary>
    /// The two Waiting states are idle; Update only acts on the four animation states, and each
    /// leaves once its animation stops playing.
    /// </summary>
    public enum MapMenuState
    {
        RealmWaiting,
        RealmAnimation,
        MapWaiting,
        MapAnimation,
        BackAnimation,
        BackFadeAnimation
    }

    public GameObject m_LockShu;
    public GameObject m_LockNgai;
    public GameObject [] m_RealmNew;
    public UIButton m_ButtonNg;
    public UIButton m_ButtonShu;
    public UIButton m_ButtonNgai;
    public UIButton m_ButtonLockShu;
    public UIButton m_BUttonLockNgai;
    public SimpleSprite m_HPBar;
    public SpriteText m_HPText;
    public SpriteText m_MoneyText;
    public SequenceAnimation m_RealmAnimationNg;
    public SequenceAnimation m_RealmAnimationShu;
    public SequenceAnimation m_RealmAnimationNgai;
    public SequenceAnimation m_MapAnimation;
    public GameObject m_MissionPanel;
    public SimpleSprite m_MissionName;
    public GameObject m_MissionAllClear;
    public GameObject StageBG;
    public SpriteText StageNo;
    public GameObject StageEX;
    public GameObject CloudUp;
    public GameObject CloudDown;
    public GameObject Menu;
    public GameObject CloudFlow;
    public SequenceAnimation GetItemAnimation;
    public SpriteText GetItemText;
    public GameObject GetItemIcon;
    public GameObject[] GetItemTitle;
    public GameObject SerialPanel;
    public SpriteText SerialGift;
    public AudioSource SoundMap;
    
    
    /// <summary>
    /// One array of flag objects per realm, parallel to m_MapFlagList: index j of both refers to
    /// the same flag, and m_NumberOfFlag[i] holds each row's length.
    /// </summary>
    private GameObject[][] m_FlagList;
    private MapFlag[][] m_MapFlagList;
    private int[] m_NumberOfFlag;
    private MapMenuState m_MapMenuState;
    /// <summary>
    /// uint.MaxValue means no flag is selected yet, so the first FlagClicked call always takes the
    /// select branch.
    /// </summary>
    private uint m_CurrentMissionID;
    private GameObject m_UnlockShuPanel;
    private GameObject m_UnlockNgaiPanel;
    /// <summary>
    /// x holds the bar's full width and y its full pixel width, captured before any HP scaling is
    /// applied.
    /// </summary>
    private Vector2 m_HPBarFull;

	private void Awake()
	{
		// Every child button first gets the general sound; the assignments below then override the
		// five realm and lock buttons, so they must stay after this loop.
		UIButton[] buttons = gameObject.GetComponentsInChildren<UIButton>();
		foreach(UIButton button in buttons)
		{
			button.soundOnClick = Global.g_SoundButtonGeneral;
		}

		// Change SoundMap's ignoreListenerVolume to true
		SoundMap.ignoreListenerVolume = true;

		// Change m_ButtonLockShu's soundOnClick
		m_ButtonLockShu.soundOnClick = Global.g_SoundClick1;
		// The Ngai lock button gets the same click sound as the Shu lock button.
		m_BUttonLockNgai.soundOnClick = Global.g_SoundClick1;

		// Change m_ButtonNg's soundOnClick
		m_ButtonNg.soundOnClick = Global.g_SoundClick1;

		// Change m_ButtonShu's soundOnClick
		m_ButtonShu.soundOnClick = Global.g_SoundClick1;

		// Change m_ButtonNgai's soundOnClick
		m_ButtonNgai.soundOnClick = Global.g_SoundClick1;
	}

    private void Update()
    {
        // Each animation state is checked once per frame, and the state changes only after the
        // matching animation reports it has stopped.
        switch (m_MapMenuState)
        {
            case MapMenuState.RealmAnimation:
                {
                    if (IsRealmAnimationFinish())
                    {
                        m_MapMenuState = MapMenuState.MapWaiting;
                        ShowMap(false);
                    }
                }
                break;
            case MapMenuState.MapAnimation:
                {
                    if (IsMapAnimationFinish())
                    {
                        m_MapMenuState = MapMenuState.MapWaiting;
                        // Flags of other realms were destroyed in ShowMap; Unity's destroyed
                        // objects compare equal to null, so the null check skips them.
                        for (uint j = 0; j < 3; ++j)
                        {
                            foreach (GameObject FlagObject in m_FlagList[j])
                            {
                                if (FlagObject != null)
                                {
                                    FlagObject.SetActiveRecursively(false);
                                }
                            }
                        }

                        // Clouds are dismissed and the MapManager enters the story only after the
                        // map animation ends, so these steps follow the selected flag's animation.
                        CloudFlow.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
                       (mySceneManager as MapManager).EnterStory();
                    }
                }
                break;
            case MapMenuState.BackAnimation:
                {
                    if (IsRealmAnimationFinish())
                    {
                        // The fade is stopped and replayed so that it starts from its first frame
                        // even if it already played.
                        if (Global.g_LoadScene)
                        {
                            Global.g_LoadScene.transform.FindChild("FadeOut").GetComponent<SequenceAnimation>().Stop();
                            Global.g_LoadScene.transform.FindChild("FadeOut").GetComponent<SequenceAnimation>().Play();
                        }
                        m_MapMenuState = MapMenuState.BackFadeAnimation;
                    }
                }
                break;
            case MapMenuState.BackFadeAnimation:
                {
                    // Proceeds once there is no load scene or once its FadeOut animation has
                    // stopped, so input stays blocked until the fade is over.
                    if (Global.g_LoadScene == null || !Global.g_LoadScene.transform.FindChild("FadeOut").GetComponent<SequenceAnimation>().IsPlaying())
                    {
                        if (Global.g_LoadScene != null)
                        {
                            GameObject.Destroy(Global.g_LoadScene);
                        }

                        StartMapBGM();

                        // A first clear of a mission that is not the realm's last shows the map
                        // with the finish sequence. After a last mission the map is not shown, and
                        // g_MissionFirstComplete is cleared in both cases so the sequence runs
                        // once.
                        if (Global.g_MissionFirstComplete > 0)
                        {
                            if (Global.IsLastMission(Global.g_RealmType, Global.g_MissionID))
                            {
                                Global.g_MissionFirstComplete = 0;
                            }
                            else
                            {
                                ShowMap(true);
                                Global.g_MissionFirstComplete = 0;
                            }
                        }
                        else
                        {
                            ShowMap(false);
                        }
                        Global.g_BackState = BackGameState.Map;
                        Global.SetBlockInput(false);
                        m_MapMenuState = MapMenuState.MapWaiting;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Must run before Update reaches any state that reads the flag arrays, and before
    /// StartRealmAnimation, which scales the HP bar against m_HPBarFull.
    /// </summary>
    public void InitPanel()
    {
        m_FlagList = new GameObject[3][];
        m_NumberOfFlag = new int[3];
        m_MapFlagList = new MapFlag[3][];
        // Calling InitPanel again after the bar was scaled would capture the scaled width as full.
        m_HPBarFull = new Vector2(m_HPBar.width, m_HPBar.pixelDimensions.x);

        m_LockShu.SetActiveRecursively(!Global.g_PlayerData.m_UnlockedShu);
        m_LockNgai.SetActiveRecursively(!Global.g_PlayerData.m_UnlockedNgai);

        // The new marker for each realm is shown until Global reports that realm finished.
        m_RealmNew[0].SetActiveRecursively(!Global.IsRealmFinished(RealmType.Ng));
        m_RealmNew[1].SetActiveRecursively(!Global.IsRealmFinished(RealmType.Shu));
        m_RealmNew[2].SetActiveRecursively(!Global.IsRealmFinished(RealmType.Ngai));

        m_MissionPanel.SetActiveRecursively(false);

        StageBG.SetActiveRecursively(false);

        CloudFlow.SetActiveRecursively(false);
        m_CurrentMissionID = uint.MaxValue;
        GetItemAnimation.transform.parent.gameObject.SetActiveRecursively(false);

        SerialPanel.SetActiveRecursively(false);

        // Flags are created for all three realms here; ShowMap later keeps only the current
        // realm's. Index j follows the dictionary's value order, so a flag's index is not its
        // mission ID.
        for (uint i = 0; i < 3; ++i)
        {
            m_NumberOfFlag[i] = Global.g_SettingMission[i].Values.Count;
            uint j = 0;
            m_FlagList[i] = new GameObject[m_NumberOfFlag[i]];
            m_MapFlagList[i] = new MapFlag[m_NumberOfFlag[i]];
            foreach (SettingMission attr in Global.g_SettingMission[i].Values)
            {
                // Each flag is wired to this panel and the scene manager and given its mission ID
                // and map position, then hidden until ShowMap decides its visibility.
                m_FlagList[i][j] = (GameObject)(GameObject.Instantiate(Global.LoadLanguage("Prefabs/sm_flag")));
                m_MapFlagList[i][j] = m_FlagList[i][j].GetComponentInChildren<MapFlag>();
                m_MapFlagList[i][j].SetSceneManager(mySceneManager);
                m_MapFlagList[i][j].SetMissionID(attr.m_MissionID);
                m_MapFlagList[i][j].SetPosition(attr.m_FlagPosition.x, attr.m_FlagPosition.y);
                m_MapFlagList[i][j].SetMapPanel(this);
                m_FlagList[i][j].SetActiveRecursively(false);
                ++j;
            }
        }

        m_MoneyText.Text = Global.g_PlayerData.m_Money + "";

        // Coming from the title, the load scene fades out and is destroyed after 2 seconds. Coming
        // from a mission, either the fade runs at once (last mission cleared) or the realm
        // animation plays first through BackAnimation.
        switch (Global.g_WholeGameState)
        {
            case Global.WholeGameState.NewToMap:
                {
                    if (Global.g_LoadScene)
                    {
                        Global.g_LoadScene.transform.FindChild("FadeOut").GetComponent<SequenceAnimation>().Play();
                    }
                    GameObject.Destroy(Global.g_LoadScene, 2.0f);
                    Global.SetBlockInput(false);
                }
                break;
            case Global.WholeGameState.MissionToMap:
                {
                    // Both branches remove the title; only a completed last mission skips the
                    // realm animation and goes straight to the fade state.
                    if (Global.g_MissionComplete && Global.IsLastMission(Global.g_RealmType, Global.g_MissionID))
                    {
                        (mySceneManager as MapManager).RemoveTitle();
                        if (Global.g_LoadScene)
                        {
                            Global.g_LoadScene.transform.FindChild("FadeOut").GetComponent<SequenceAnimation>().Stop();
                            Global.g_LoadScene.transform.FindChild("FadeOut").GetComponent<SequenceAnimation>().Play();
                        }
                        m_MapMenuState = MapMenuState.BackFadeAnimation;
                    }
                    else
                    {
                        (mySceneManager as MapManager).RemoveTitle();
                        StartRealmAnimation();
                        m_MapMenuState = MapMenuState.BackAnimation;
                    }
                    Global.g_MissionComplete = false;
                }
            break;
        }
    }

    public void OnPressNg()
    {
        ChangeRealm(RealmType.Ng);
    }

    /// <summary>
    /// A locked realm opens its unlock panel instead of switching realm; the Ngai handler below
    /// does the same.
    /// </summary>
    public void OnPressShu()
    {
        if (Global.g_PlayerData.m_UnlockedShu)
            ChangeRealm(RealmType.Shu);
        else
            UnlockShu();
    }

    public void OnPressNgai()
    {
        if (Global.g_PlayerData.m_UnlockedNgai)
            ChangeRealm(RealmType.Ngai);
        else
            UnlockNgai();
    }

    public void OnPressOption()
    {
        (mySceneManager as MapManager).ShowOption();
    }

    public void OnPressStatus()
    {
        (mySceneManager as MapManager).ShowStatus();
    }

    /// <summary>
    /// The HP bar and text are refreshed even when g_RealmType matches no case. The state only
    /// becomes RealmAnimation when an animation was found and started.
    /// </summary>
    public void StartRealmAnimation()
    {
        SequenceAnimation RealmAnimation = null;
        switch (Global.g_RealmType)
        {
            case RealmType.Ng:
                RealmAnimation = m_RealmAnimationNg;
                break;
            case RealmType.Shu:
                RealmAnimation = m_RealmAnimationShu;
                break;
            case RealmType.Ngai:
                RealmAnimation = m_RealmAnimationNgai;
                break;
        }

        // Width and pixel width scale by HP / HPMax. For example, HP 30 of 120 gives 0.25, so a
        // full width of 200 becomes 50.
        float Ratio = (float)Global.g_PlayerData.m_HP / Global.g_PlayerData.m_HPMax;
        m_HPBar.Setup(m_HPBarFull.x * Ratio, m_HPBar.height, m_HPBar.lowerLeftPixel, new Vector2(m_HPBarFull.y * Ratio, m_HPBar.pixelDimensions.y));
        
        m_HPText.Text = Global.g_PlayerData.m_HP + "/" + Global.g_PlayerData.m_HPMax;

        if (RealmAnimation)
        {
            RealmAnimation.Play();
            m_MapMenuState = MapMenuState.RealmAnimation;
        }
    }

    /// <summary>
    /// Reports finished when g_RealmType matches none of the three cases, because Playing stays
    /// false.
    /// </summary>
    public bool IsRealmAnimationFinish()
    {
        bool Playing = false;
        switch (Global.g_RealmType)
        {
            case RealmType.Ng:
                Playing = m_RealmAnimationNg.IsPlaying();
                break;
            case RealmType.Shu:
                Playing = m_RealmAnimationShu.IsPlaying();
                break;
            case RealmType.Ngai:
                Playing = m_RealmAnimationNgai.IsPlaying();
                break;
        }
        
        return !Playing;
    }

    public void StartMapAnimation()
    {
        // The map music fades linearly to zero over 2 seconds while the map animation plays.
        FadeAudio.Do(SoundMap, EZAnimation.ANIM_MODE.To, 0, EZAnimation.linear, 2.0f, 0, null, null);
        
        m_MapAnimation.Play();
        m_MapMenuState = MapMenuState.MapAnimation;
    }

    public bool IsMapAnimationFinish()
    {
        return !m_MapAnimation.IsPlaying();
    }

    /// <summary>
    /// Switching realm always resets the mission to 1 before the animation starts.
    /// </summary>
    private void ChangeRealm(RealmType Type)
    {
        Global.g_RealmType = Type;
        Global.g_MissionID = 1;
        StartRealmAnimation();
    }

    /// <summary>
    /// FinishMission is true only on the return from a first clear. It hides newly opened flags and
    /// records the just-finished flag so FinishMissionAnimation can reveal them in order.
    /// </summary>
    private void ShowMap(bool FinishMission)
    {
        CloudUp.SetActiveRecursively(false);
        CloudDown.SetActiveRecursively(false);
        Menu.SetActiveRecursively(false);
        CloudFlow.SetActiveRecursively(true);

        Animation[] Clouds = CloudFlow.GetComponentsInChildren<Animation>();
        CloudFlow.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        foreach (Animation c in Clouds)
        {
            c.Play();
        }
        
        MapFlag OldFlag = null;
        int OldFlagStyle = 0;
        List<MapFlag> NewFlags = new List<MapFlag>();
        List<int> NewFlagStyles = new List<int>();

        // The bit for the mission just first-cleared. For example, g_MissionFirstComplete = 3
        // gives 1 << 3 = 8, which is tested against each flag's m_PreMissionScore mask.
        uint LastMissionBit = (uint)(1 << (int)Global.g_MissionFirstComplete);

        for (uint i = 0; i < 3; ++i)
        {
            // Only the current realm's flags are configured; the other realms' flag objects are
            // destroyed in the else branch.
            if (i == (uint)Global.g_RealmType)
            {
                for (int j = 0; j < m_NumberOfFlag[i]; ++j)
                {
                    SettingMission attr;
                    // The flag's mission ID is looked up again in the current realm's settings to
                    // get its prerequisite mask, style and ID.
                    Global.g_SettingMission[(uint)Global.g_RealmType].TryGetValue(m_MapFlagList[i][j].GetMissionID(), out attr);
                    // A flag becomes visible when IsMissionFinished accepts its prerequisite mask
                    // m_PreMissionScore.
                    m_FlagList[i][j].SetActiveRecursively(i == (uint)Global.g_RealmType &&
                            Global.g_PlayerData.IsMissionFinished(i, attr.m_PreMissionScore));

                    m_MapFlagList[i][j].NewObject.SetActiveRecursively(false);
                    m_MapFlagList[i][j].FinishObject.SetActiveRecursively(false);

                    // The mission's own bit is 1 << missionID, so mission 5 tests bit 32. An unset
                    // bit takes the open-flag branch with light animation 0.
                    if (!Global.g_PlayerData.IsMissionFinished(i, (uint)(1 << System.Convert.ToInt32(attr.m_MissionID))))
                    {
                        m_MapFlagList[i][j].Flag.PlayAnim(System.Convert.ToInt32(attr.m_FlagStyle));
                        m_MapFlagList[i][j].FlagLight.PlayAnim(0);
                        // A visible open flag whose prerequisites include the just-cleared mission
                        // is hidden and queued, so FinishMissionAnimation can reveal it as new.
                        if (FinishMission && m_MapFlagList[i][j].Flag.gameObject.active && ((attr.m_PreMissionScore & LastMissionBit) == LastMissionBit))
                        {
		                    m_MapFlagList[i][j].Flag.gameObject.active = false;
                            NewFlags.Add(m_MapFlagList[i][j]);
                            NewFlagStyles.Add(System.Convert.ToInt32(attr.m_FlagStyle));
                        }
                    }
                    else
                    {
                        // The mission just cleared first keeps its plain style here, so the
                        // coroutine can switch it to the finished style on screen.
                        if (FinishMission && Global.g_MissionID == attr.m_MissionID)
                        {
                            m_MapFlagList[i][j].Flag.PlayAnim(System.Convert.ToInt32(attr.m_FlagStyle));
                            m_MapFlagList[i][j].FlagLight.PlayAnim(1);
                            OldFlag = m_MapFlagList[i][j];
                            OldFlagStyle = System.Convert.ToInt32(attr.m_FlagStyle);
                        }
                        else
                        {
                            // Finished flags use frame 14 + style, the same offset
                            // FinishMissionAnimation applies to the just-cleared flag.
                            m_MapFlagList[i][j].Flag.PlayAnim(14 + System.Convert.ToInt32(attr.m_FlagStyle));
                            m_MapFlagList[i][j].FlagLight.PlayAnim(1);
                        }
                    }
					// All highlights start off; FlagClicked or FinishMissionAnimation turns on the
					// selected flag's light.
					m_MapFlagList[i][j].FlagLight.gameObject.active = false;
                }
            }
            else
            {
                for (int j = 0; j < m_NumberOfFlag[i]; ++j)
                {
                    GameObject.Destroy(m_FlagList[i][j]);
                }
            }
        }

        if (FinishMission)
        {
            StartCoroutine(FinishMissionAnimation(OldFlag ,OldFlagStyle , NewFlags , NewFlagStyles));
        }
        else
        {
            // The shop tutorial is marked passed before the transition, so it fires once. The
            // money tutorial is queued to follow it.
            if (Global.g_PlayerData.m_Money >= 300 && !Global.g_PlayerData.IsTutorialPassed(TutorialIndex.Shop))
            {
                Global.g_PlayerData.TutorialPassed(TutorialIndex.Shop);
                Global.g_TutorialID = TutorialIndex.Shop;
                Global.g_PendingTutorial.Add(TutorialIndex.Money);
                mySceneManager.PanelTransit(PanelTransitions.PM_ShowTutorial);
            }
        }
    }

    /// <summary>
    /// The timed reveal after a first clear: about 2 s wait, finish marker, style change 0.33 s
    /// later, new markers 1 s later, new flags 0.1 s after that, then selection of the first new
    /// flag after 0.9 s.
    /// </summary>
    IEnumerator FinishMissionAnimation(MapFlag OldFlag, int OldFlagStyle, List<MapFlag> NewFlags, List<int> NewFlagStyles)
    {
        yield return new WaitForSeconds(2.0f);

        OldFlag.FinishObject.SetActiveRecursively(true);
        OldFlag.FinishAnimation.Play();

        yield return new WaitForSeconds(0.3333f);
        OldFlag.Flag.PlayAnim(14 + OldFlagStyle);

        yield return new WaitForSeconds(1.0f);

        for (int i = 0; i < NewFlags.Count; ++i)
        {
            NewFlags[i].NewObject.SetActiveRecursively(true);
            NewFlags[i].NewAnimation.Play();
        }

        yield return new WaitForSeconds(0.1f);

        for (int i = 0; i < NewFlags.Count; ++i)
        {
            NewFlags[i].Flag.gameObject.active = true;
        }

        yield return new WaitForSeconds(0.9f);

        // When any flag opened, the first one is selected the same way FlagClicked selects a flag,
        // with panel, title texture, highlight and stage number.
        if (NewFlags.Count > 0)
        {
            m_CurrentMissionID = NewFlags[0].GetMissionID();
            m_MissionPanel.SetActiveRecursively(true);

            if (!Global.g_PlayerData.IsMissionAllClear(System.Convert.ToUInt32(Global.g_RealmType), m_CurrentMissionID))
            {
                m_MissionAllClear.SetActiveRecursively(false);
            }

            ChangeTextureLanguage(
                m_MissionName.gameObject,
                "Textures/MissionTitle/" + Global.g_SettingMission[System.Convert.ToUInt32(Global.g_RealmType)][m_CurrentMissionID].m_MissionNameTexture);

            int FlagIndex = 0;
           
            while (FlagIndex < m_NumberOfFlag[System.Convert.ToInt32(Global.g_RealmType)])
            {
                if (m_MapFlagList[System.Convert.ToInt32(Global.g_RealmType)][FlagIndex].GetMissionID() == m_CurrentMissionID)
                    m_MapFlagList[System.Convert.ToInt32(Global.g_RealmType)][FlagIndex].FlagLight.gameObject.active = true;
                else
                    m_MapFlagList[System.Convert.ToInt32(Global.g_RealmType)][FlagIndex].FlagLight.gameObject.active = false;

                FlagIndex++;
            }

            StageBG.SetActiveRecursively(true);

            // Stage number from mission ID. IDs 1–9 show the ID; 10 shows "0"; 11–16 show "0" plus
            // ID−10 (13 gives "03"). IDs 17–25 show ID−16 (20 gives "4"); 26 shows "0"; higher IDs
            // show "0" plus ID−26 (28 gives "02"). StageEX is hidden only for IDs up to 16.
            if (m_CurrentMissionID <= 16)
            {
                StageEX.SetActiveRecursively(false);
                if (m_CurrentMissionID < 10) StageNo.Text = m_CurrentMissionID.ToString();
                else if (m_CurrentMissionID == 10) StageNo.Text = "0";
                else StageNo.Text = "0" + (m_CurrentMissionID - 10).ToString();
            }
            else if (m_CurrentMissionID < 26)
            {
                StageNo.Text = (m_CurrentMissionID - 16).ToString();
            }
            else if (m_CurrentMissionID == 26)
            {
                StageNo.Text = "0";
            }
            else
            {
                StageNo.Text = "0" + (m_CurrentMissionID - 26).ToString();
            }
        }

        // The shop tutorial takes priority. Otherwise the realm counts as fully passed when its
        // mask equals 2^(count+1) − 1; with 10 missions that is 2047, bits 0 through 10 all set.
        if (Global.g_PlayerData.m_Money >= 300 && !Global.g_PlayerData.IsTutorialPassed(TutorialIndex.Shop))
        {
            Global.g_PlayerData.TutorialPassed(TutorialIndex.Shop);
            Global.g_TutorialID = TutorialIndex.Shop;
            Global.g_PendingTutorial.Add(TutorialIndex.Money);

                mySceneManager.PanelTransit(PanelTransitions.PM_ShowTutorial);
        }
        else if (Global.g_PlayerData.m_MissionPassed[System.Convert.ToUInt32(Global.g_RealmType)] ==
                 System.Math.Pow(2, (Global.g_SettingMission[System.Convert.ToUInt32(Global.g_RealmType)].Count + 1)) - 1)
        {
            // The realm's weapon ID is realm value × 10 + 11, so value 1 gives 21 and bit 1 << 21.
            // It is granted, shown and saved only if that bit is not yet owned.
            uint WeaponID = System.Convert.ToUInt32((int)Global.g_RealmType * 10 + 11);
            uint Pattern = (uint)(1 << System.Convert.ToInt32(WeaponID));
            if ((Global.g_PlayerData.m_OwnedWeapon & Pattern) != Pattern)
            {
                ChangeTextureCommon(
                    GetItemIcon,
                    "Textures/Item/Weapon/" + Global.g_SettingWeapon[System.Convert.ToInt32(WeaponID)].TextureName);

                GetItemText.Text = Global.g_SettingWeapon[System.Convert.ToInt32(WeaponID)].Name;
                GetItemAnimation.transform.parent.gameObject.SetActiveRecursively(true);
                GetItemAnimation.Play();
                Global.g_PlayerData.m_OwnedWeapon |= Pattern;
                Global.SavePlayerData();
            }
        }
    }

    /// <summary>
    /// The unlock panel is instantiated once and then reused by reactivating it, with Reset called
    /// on every open; UnlockNgai follows the same pattern.
    /// </summary>
    private void UnlockShu()
    {
        if (m_UnlockShuPanel == null)
        {
            m_UnlockShuPanel = (GameObject)(GameObject.Instantiate(Global.LoadLanguage("Prefabs/UnlockShu")));
            UnlockRealmPanel realmPanel = m_UnlockShuPanel.GetComponentInChildren<UnlockRealmPanel>();
            realmPanel.MapPanel = this;
            realmPanel.mySceneManager = mySceneManager;
            realmPanel.Reset();
        }
        else
        {
            m_UnlockShuPanel.SetActiveRecursively(true);
            UnlockRealmPanel realmPanel = m_UnlockShuPanel.GetComponentInChildren<UnlockRealmPanel>();
            realmPanel.Reset();
        }
    }

    private void UnlockNgai()
    {
        if (m_UnlockNgaiPanel == null)
        {
            m_UnlockNgaiPanel = (GameObject)(GameObject.Instantiate(Global.LoadLanguage("Prefabs/UnlockNgai")));
            UnlockRealmPanel realmPanel = m_UnlockNgaiPanel.GetComponentInChildren<UnlockRealmPanel>();
            realmPanel.MapPanel = this;
            realmPanel.mySceneManager = mySceneManager;
            realmPanel.Reset();
        }
        else
        {
            m_UnlockNgaiPanel.SetActiveRecursively(true);
            UnlockRealmPanel realmPanel = m_UnlockNgaiPanel.GetComponentInChildren<UnlockRealmPanel>();
            realmPanel.Reset();
        }
    }

    /// <summary>
    /// Rereads the unlock flag from player data, so the lock cover hides only if the realm is now
    /// marked unlocked.
    /// </summary>
    public void ShuUnlocked()
    {
        m_LockShu.SetActiveRecursively(!Global.g_PlayerData.m_UnlockedShu);
    }

    public void NgaiUnlocked()
    {
        m_LockNgai.SetActiveRecursively(!Global.g_PlayerData.m_UnlockedNgai);
    }

    public void UpdateMoney()
    {
        m_MoneyText.Text = Global.g_PlayerData.m_Money + "";

        m_HPText.Text = Global.g_PlayerData.m_HP + "/" + Global.g_PlayerData.m_HPMax;
        
    }

    /// <summary>
    /// Volume is 0.7 times the global BGM volume; for example, 0.5 gives 0.35. The source is
    /// registered as the current BGM before playing.
    /// </summary>
    public void StartMapBGM()
    {
        SoundMap.volume = 0.7f * Global.g_BGMVolume;
        Global.g_CurrentBGM = SoundMap;
        SoundMap.Play();
    }

    /// <summary>
    /// Returns true when the already-selected flag is clicked again, which hides the mission panel.
    /// Any other flag becomes the selection and the method returns false.
    /// </summary>
    public bool FlagClicked(uint MissionID)
    {
        bool MissionBeSelected = false;

        if (m_CurrentMissionID == MissionID)
        {
            MissionBeSelected = true;
            m_MissionPanel.SetActiveRecursively(false);
        }
        else
        {
            m_CurrentMissionID = MissionID;
            m_MissionPanel.SetActiveRecursively(true);

            if (!Global.g_PlayerData.IsMissionAllClear(System.Convert.ToUInt32(Global.g_RealmType), m_CurrentMissionID))
            {
                m_MissionAllClear.SetActiveRecursively(false);
            }

            ChangeTextureLanguage(
                m_MissionName.gameObject,
                "Textures/MissionTitle/" + Global.g_SettingMission[System.Convert.ToUInt32(Global.g_RealmType)][MissionID].m_MissionNameTexture);

            for (int i = 0; i < m_NumberOfFlag[System.Convert.ToInt32(Global.g_RealmType)]; ++i)
            {
                if (m_MapFlagList[System.Convert.ToInt32(Global.g_RealmType)][i].GetMissionID() == m_CurrentMissionID)
				{
                    m_MapFlagList[System.Convert.ToInt32(Global.g_RealmType)][i].FlagLight.gameObject.active = true;
				}
                else
				{
                    m_MapFlagList[System.Convert.ToInt32(Global.g_RealmType)][i].FlagLight.gameObject.active = false;
				}
            }

            StageBG.SetActiveRecursively(true);

            if (m_CurrentMissionID <= 16)
            {
                StageEX.SetActiveRecursively(false);
                if (m_CurrentMissionID < 10) StageNo.Text = m_CurrentMissionID.ToString();
                else if (m_CurrentMissionID == 10) StageNo.Text = "0";
                else StageNo.Text = "0" + (m_CurrentMissionID - 10).ToString();
            }
            else if (m_CurrentMissionID < 26)
            {
                StageNo.Text = (m_CurrentMissionID - 16).ToString();
            }
            else if (m_CurrentMissionID == 26)
            {
                StageNo.Text = "0";
            }
            else
            {
                StageNo.Text = "0" + (m_CurrentMissionID - 26).ToString();
            }
        }
        return MissionBeSelected;
    }

    /// <summary>
    /// Swaps the first material's texture, loaded through LoadCommon, and reapplies the sprite's
    /// current size and pixel rectangle. ChangeTextureLanguage below does the same through
    /// LoadLanguage.
    /// </summary>
    private void ChangeTextureCommon(GameObject TargetObject, string TextureName)
    {
        TargetObject.renderer.materials[0].mainTexture = Global.LoadCommon(TextureName) as Texture;
        SimpleSprite Sprite = TargetObject.GetComponentInChildren<SimpleSprite>();
        if (Sprite != null)
            Sprite.Setup(Sprite.width, Sprite.height, Sprite.lowerLeftPixel, Sprite.pixelDimensions);
    }

    private void ChangeTextureLanguage(GameObject TargetObject, string TextureName)
    {
        TargetObject.renderer.materials[0].mainTexture = Global.LoadLanguage(TextureName) as Texture;
        SimpleSprite Sprite = TargetObject.GetComponentInChildren<SimpleSprite>();
        if (Sprite != null)
            Sprite.Setup(Sprite.width, Sprite.height, Sprite.lowerLeftPixel, Sprite.pixelDimensions);
    }

    /// <summary>
    /// The mission is committed to Global.g_MissionID only here, from the flag last selected by
    /// FlagClicked or the finish sequence.
    /// </summary>
    public void MissionPressed()
    {
        m_MissionPanel.SetActiveRecursively(false);
        Global.g_MissionID = m_CurrentMissionID;
        (mySceneManager as MapManager).FlagSelectedAnimation();
    }


    public void ItemButtonPressed()
    {
        GetItemAnimation.transform.parent.gameObject.SetActiveRecursively(false);
    }

    public void ShowCoin()
    {
        mySceneManager.PanelTransit(PanelTransitions.PM_ShowCoin);
    }

    public void SerialButtonPressed()
    {
        SerialPanel.SetActiveRecursively(false);
    }

    /// <summary>
    /// Posts the device IMEI, the type, and an MD5 hash of IMEI, type and key to an event server.
    /// If the JSON reply has errno "0000" and a code, the code is shown in the serial panel; a
    /// request error shows nothing.
    /// </summary>
    IEnumerator KiraCrossEvent(string Type)
    {
        string key = "EVENT_KEY_PLACEHOLDER";
        // The IMEI is lowercased both in the hashed string and in the form field, so the two
        // values match.
        string Hashed = Global.GetMD5Hash(string.Format("imei={0}&type={1}&key={2}", MobileBridge.GetIMEI().ToLower(), Type, key));

        WWWForm dataForm = new WWWForm();
        dataForm.AddField("imei", MobileBridge.GetIMEI().ToLower());
        dataForm.AddField("type", Type);
        dataForm.AddField("key", Hashed);

        WWW KiraSerial = new WWW("http://pokerevent.example/20121026/index.php", dataForm);
        yield return KiraSerial;

        if (KiraSerial.error != null)
        {
        }
        else
        {
            Hashtable result = (Hashtable)JSON.JsonDecode(KiraSerial.text);
            // Each key is checked before indexing, so a reply missing errno or code leaves the
            // panel hidden.
            if (result != null && result.ContainsKey("errno") && result.ContainsKey("code") && result["errno"].ToString().CompareTo("0000") == 0)
            {
                SerialPanel.SetActiveRecursively(true);
                SerialGift.Text = result["code"].ToString();
            }
        }
    }

    /// <summary>
    /// Opens the detail page in the system browser through Application.OpenURL.
    /// </summary>
    public void KiraDetailButtonPressed()
    {
        Application.OpenURL("http://kira.example");
    }
}
