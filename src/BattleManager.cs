using UnityEngine;
using System.Collections;

/// <summary>
/// This class manages all the logic and delegate of Sangoku Battle screen.
/// <para>
/// This class will be in charged of passing on events between the main game state
/// and the user interface panels. Whenever there are any state change, this class
/// should know about it and carry it on forward. This class should also be notified
/// for every events that happens in the panel before the main game state can be 
/// updated. 
/// </para>
/// 
/// <para>
/// This class should only in charged of database, data and main game states update.
/// Any actions that will check for game logic should be delegated to the game
/// logic manager. 
/// </para>
/// 
/// <para>
/// User Access: These functions are for pages derived from the SceneManager base class.
/// </para>
/// </summary>
public class BattleManager : SceneManager {
    /// <summary>
    /// All the panels that are available in this page.
    /// </summary>
    private GameObject[] m_PanelManagerObj;
    
    /// <summary>
    /// Timer for transition.
    /// </summary>
    private float m_Timer;
    
    /// <summary>
    /// Object of normal tutorial.
    /// </summary>
    private GameObject m_TutorialNormalObject;
    
    /// <summary>
    /// Manager of normal tutorial.
    /// </summary>
    private TutorialNormalPanel m_TutorialNormalManager;
    
    /// <summary>
    /// Object of other tutorial.
    /// </summary>
    private GameObject m_TutorialOtherObject;
    
    /// <summary>
    /// Manager of other tutorial.
    /// </summary>
    private TutorialOtherPanel m_TutorialOtherManager;

    /// <summary>
    /// Called before the initialization of object.
    /// </summary>
	void Awake () {
        // Perform all the necessary initialization.
        Init();

        // Block player's input to the game first
        Global.SetBlockInput(true);

        // Start the IEnumerator for initialization
        StartCoroutine(InitPanels());
	}
	
	// Use this for initialization
	void Start () 
    {
        
	}

    // Update is called once per frame
    void Update()
    {
        // Update does nothing until InitPanels has built, wired and initialized every panel.
        // Before that the panel arrays may still hold nulls.
        if ( m_PanelReady == true )
        {
            // States not listed here are driven by the panels through PanelTransit. Update only
            // handles the timed steps.
            switch ( Global.g_GameState )
            {
                case GameState.StartBattleAnimation:
                    // m_Timer is a deadline in Time.time seconds, set by PanelTransit. For
                    // example, SM_BattleAnimation sets it to now + 2.0, so BattleStart runs on the
                    // first frame more than two seconds later.
                    if(Time.time > m_Timer)
                    {
                        // BattleStart moves the state to BattleStart, which leaves this case. That
                        // makes this branch fire only once.
                        BattleStart();
                    }
                    break;

                case GameState.BattleStart:
                    if(Time.time > m_Timer)
                    {
                        // SM_DistributeCard sets the state to DistributeCard, which leaves this
                        // case. The cards are dealt once, half a second after SM_BattleStart.
                        PanelTransit(PanelTransitions.SM_DistributeCard);
                    }
                    break;

                case GameState.BackAnimation:
                    if(Time.time > m_Timer)
                    {
                        // The state is reset to StartUp before the scene is loaded, so the next
                        // scene starts from a known state. The loading panel survives the load
                        // because of DontDestroyOnLoad in PanelTransit.
                        Global.g_GameState = GameState.StartUp;
                        // Both return paths end with BackGameState.Other, even when
                        // PM_BackToMission set no back state itself.
                        Global.g_BackState = BackGameState.Other;
                        // Scene index 2 is the target for BackAnimation. BackMapAnimation loads
                        // index 1 instead.
                        Application.LoadLevel(2);
                    }
                    break;

                case GameState.BackMapAnimation:
                    if ( Time.time >m_Timer )
                    {
                        Global.g_GameState = GameState.StartUp;
                        Global.g_BackState = BackGameState.Other;
                        Application.LoadLevel(1);
                    }
                    break;
            }
        }

    }


    /// <summary>
    /// Instantiates, initializes and hides all the panels of this page, then
    /// starts the battle animation.
    /// </summary>
    /// <returns>The panels.</returns>
    private IEnumerator InitPanels()
    {
        // Instatiate all the panels
        m_PanelManagerObj = new GameObject[(int) GamePanels.TotalPanels];
        // Both arrays are sized by GamePanels.TotalPanels. The loop below dereferences every slot
        // in m_PanelManagerObj, so every GamePanels value below TotalPanels needs a prefab
        // instantiated above. A slot left empty throws there.
        m_PanelManagers = new GamePanelManagerBase[(int) GamePanels.TotalPanels];

        // Battle Main
        if ( m_PanelManagerObj[(int) GamePanels.BattlePanel] == null ) 
        {
            // Yielding an object that is not a yield instruction makes the coroutine resume on the
            // next frame. This spreads the panel loading over one frame per panel.
            yield return m_PanelManagerObj[(int) GamePanels.BattlePanel] = 
                (GameObject) Instantiate(Global.LoadLanguage("Prefabs/BattleMain"));
        }

        // Battle Control
        if ( m_PanelManagerObj[(int) GamePanels.BattleControl] == null )
        {
            yield return m_PanelManagerObj[(int) GamePanels.BattleControl] = 
                (GameObject) Instantiate(Global.LoadLanguage("Prefabs/BattleControl"));
        }

        // Player Info
        if ( m_PanelManagerObj[(int) GamePanels.BattlePlayerInfo] == null )
        {
            yield return m_PanelManagerObj[(int) GamePanels.BattlePlayerInfo] = 
                (GameObject) Instantiate(Global.LoadLanguage("Prefabs/BattlePlayerInfo"));
        }

        // Enemy Info
        if ( m_PanelManagerObj[(int) GamePanels.BattleEnemyInfo] == null )
        {
            yield return m_PanelManagerObj[(int) GamePanels.BattleEnemyInfo] = 
                (GameObject) Instantiate(Global.LoadLanguage("Prefabs/BattleEnemyInfo"));
        }

        // Win Result
        if ( m_PanelManagerObj[(int) GamePanels.BattleResultWin] == null )
        {
            yield return m_PanelManagerObj[(int) GamePanels.BattleResultWin] = 
                (GameObject) Instantiate(Global.LoadLanguage("Prefabs/BattleResultWin"));
        }

        // Lose Result
        if ( m_PanelManagerObj[(int) GamePanels.BattleResultLose] == null )
        {
            yield return m_PanelManagerObj[(int) GamePanels.BattleResultLose] = 
                (GameObject) Instantiate(Global.LoadLanguage("Prefabs/BattleResultLose"));
        }

        // Loading Screen
        if ( m_PanelManagerObj[(int) GamePanels.BattleLoading] == null )
        {
            // Unlike the other panels, this one is loaded from Exports rather than Prefabs.
            yield return m_PanelManagerObj[(int) GamePanels.BattleLoading] = 
                (GameObject) Instantiate(Global.LoadLanguage("Exports/AfterBattleLoading"));
        }

        // Setting Screen
        if ( m_PanelManagerObj[(int) GamePanels.Setting] == null )
        {
            yield return m_PanelManagerObj[(int) GamePanels.Setting] = 
                (GameObject) Instantiate(Global.LoadLanguage("Prefabs/Setting"));
        }

        // Character Select screen
        if ( m_PanelManagerObj[(int) GamePanels.CharacterInfo] == null )
        {
            yield return m_PanelManagerObj[(int) GamePanels.CharacterInfo] =
                (GameObject) Instantiate(Global.LoadLanguage("Prefabs/CharacterInfo"));
        }

        // SceneLoadPanel
        if ( m_PanelManagerObj[(int) GamePanels.SceneLoad] == null )
        {
            yield return m_PanelManagerObj[(int) GamePanels.SceneLoad] = 
                (GameObject) Instantiate(Global.LoadLanguage("Prefabs/SceneLoad"));
        }

        // Buy Coin screen
        if ( m_PanelManagerObj[(int) GamePanels.BuyCoin] == null ) 
        {
            yield return m_PanelManagerObj[(int) GamePanels.BuyCoin] = 
                (GameObject)Instantiate(Global.LoadLanguage("Prefabs/BuyCoin"));
        }

        // Initialize and Hide all the panels
        for ( int counter = 0; counter < (int) GamePanels.TotalPanels; counter++ )
        {
            // Get the panel manager
            if ( m_PanelManagers[counter] == null )
            {
                // If a panel has no GamePanelManagerBase in its children, its slot stays null.
                // Every later cast or BringInForward on that slot would then throw.
                m_PanelManagers[counter] = m_PanelManagerObj[counter].GetComponentInChildren<GamePanelManagerBase>();
            }

            // Pass myself into the panel
            if ( m_PanelManagers[counter] != null )
            {
                // Panels use this back reference to call PanelTransit and the other forwarding
                // methods on this manager.
                m_PanelManagers[counter].mySceneManager = this;
            }

            // Hide the panel
            m_PanelManagerObj[counter].SetActiveRecursively(false);
        }

        // Pass the type of the character info panel
        CharacterInfoPanel InfoPanel = (CharacterInfoPanel) m_PanelManagers[(int) GamePanels.CharacterInfo];
        // The type must be set before InitPanel below runs, so the character info panel
        // initializes in battle mode.
        InfoPanel.Type = SettingType.SettingBattle;
        ((SettingPanel) m_PanelManagers[(int) GamePanels.Setting]).Type = SettingType.SettingBattle;
        
        // Call the init function of all the panel
        yield return StartCoroutine(((MainGameController) m_PanelManagers[(int) GamePanels.BattleControl]).InitPanel());
        // The two InitPanel coroutines run one after the other. Both must finish before
        // m_PanelReady is set and Update starts acting.
        yield return StartCoroutine(((CharacterInfoPanel)m_PanelManagers[(int)GamePanels.CharacterInfo]).InitPanel());

        // All the panels are ready
        m_PanelReady = true;

        // Start the transition animation
        yield return new WaitForSeconds(1.0f);

        // This runs one second after the panels become ready. Update has nothing to do until then,
        // because the state has not yet been changed to a timed one.
        StartAnimation();
    }

    /// <summary>
    /// This function implement the logic for transition. It will move the program from one
    /// game state to another.
    /// <para>
    /// User Access: This function is called by sub panel's and this manager class.
    /// </para>
    /// </summary>
    /// <param name="TransitionDetail">The transition detail.</param>
    public override void PanelTransit(PanelTransitions TransitionDetail)
    {
        // Transitions with no case here are ignored without error.
        switch (TransitionDetail)
        {
            //-----------------------------------------------------------
            // Scene Manager Transitions
            //-----------------------------------------------------------
            case PanelTransitions.SM_BattleAnimation:

                // Fade out the old loading screen
                if ( Global.g_LoadScene )
                {
                    // Play the fade out animation
                   Global.g_LoadScene.transform.FindChild("FadeOut").GetComponent<SequenceAnimation>().Play();

                    // Fade out the background music
                   AudioSource[] BGMs = Global.g_LoadScene.GetComponentsInChildren<AudioSource>();
                   // Each background music source is faded linearly to volume zero over one
                   // second, with no delay.
                   foreach ( AudioSource bgm in BGMs ) 
                   {
                       FadeAudio.Do(bgm, EZAnimation.ANIM_MODE.To, 0.0f, EZAnimation.linear, 1.0f, 0.0f, null, null);
                   } 

                   // The ad banner is hidden only when a loading screen from the previous scene
                   // exists.
                   MobileBridge.HideADBanner();
                }

                // Show new scene
                m_PanelManagerObj[(int) GamePanels.BattlePanel].SetActiveRecursively(true);
                // BringInForward is called after activation, because the panel's objects must be
                // active before they are shown.
                m_PanelManagers[(int) GamePanels.BattlePanel].BringInForward();

                m_PanelManagerObj[(int) GamePanels.BattlePlayerInfo].SetActiveRecursively(true);
                m_PanelManagers[(int) GamePanels.BattlePlayerInfo].BringInForward();

                m_PanelManagerObj[(int) GamePanels.BattleEnemyInfo].SetActiveRecursively(true);
                m_PanelManagers[(int) GamePanels.BattleEnemyInfo].BringInForward();

                m_PanelManagerObj[(int) GamePanels.BattleControl].SetActiveRecursively(true);
                m_PanelManagers[(int) GamePanels.BattleControl].BringInForward();

                // Set the game state
                Global.g_GameState = GameState.StartBattleAnimation;
                // The battle intro gets two seconds before Update calls BattleStart.
                m_Timer = Time.time + 2.0f;
                break;

            // Since all battle is generated and done, so its able to start
            // battle
            case PanelTransitions.SM_BattleStart:

                // Destroy the old loading screen
                if ( Global.g_LoadScene )
                {
                    // This loading screen was kept alive across the scene load. It is destroyed
                    // here, after the fade out started in SM_BattleAnimation has had two seconds
                    // to run.
                    Destroy(Global.g_LoadScene);
                }

                // Set the ID for back use
                Global.g_BackState = BackGameState.Battle;

                Global.g_GameState = GameState.BattleStart;
                // After half a second, Update deals the cards.
                m_Timer = Time.time + 0.5f;
                break;

            case PanelTransitions.SM_DistributeCard:

                ((MainGameController)m_PanelManagers[(int)GamePanels.BattleControl]).DistributeCard();

                // The state is set after DistributeCard returns. Code inside DistributeCard still
                // sees the previous state: BattleStart, or the retry state.
                Global.g_GameState = GameState.DistributeCard;
                break;

            //-----------------------------------------------------------
            // Battle Panel Transitions
            //-----------------------------------------------------------

            case PanelTransitions.PM_PlayerDrawCard:

                // Get the Main Game Controller Script
                ((MainGameController)m_PanelManagers[(int)GamePanels.BattleControl]).PlayerDrawPhase();
                // The controller's draw phase runs before the global state changes to
                // PlayerDrawPhase.
                Global.g_GameState = GameState.PlayerDrawPhase;
                break;

            case PanelTransitions.PM_PlayerPlayCard:
                // Only the state changes here. No panel is notified.
                Global.g_GameState = GameState.PlayerActionPhase;
                break;

            case PanelTransitions.PM_EnemyDrawCard:
                // Get the Main Game Controller Script
                ((MainGameController)m_PanelManagers[(int)GamePanels.BattleControl]).EnemyDrawPhase();
                // The same order as the player draw: the controller runs first, then the state is
                // set.
                Global.g_GameState = GameState.EnemyDrawPhase;
                break;

            case PanelTransitions.PM_EnemyPlayCard:
                Global.g_GameState = GameState.EnemyActionPhase;
                break;

            case PanelTransitions.PM_ShowWinResult:

                // Show the panel
                m_PanelManagerObj[(int)GamePanels.BattleResultWin].SetActiveRecursively(true);
                // The win panel is only shown here. The battle state is left as it was.
                m_PanelManagers[(int)GamePanels.BattleResultWin].BringInForward();
                break;

            case PanelTransitions.PM_ShowLoseResult:

                // Show the panel
                m_PanelManagerObj[(int)GamePanels.BattleResultLose].SetActiveRecursively(true);
                m_PanelManagers[(int)GamePanels.BattleResultLose].BringInForward();
                break;

            // A retry reuses this scene. It skips the battle intro and the start delay, and
            // g_BackState keeps its value.
            case PanelTransitions.PM_LoseRetry:

                // Since battle is up again then hide the battle result panel only
                m_PanelManagerObj[(int)GamePanels.BattleResultLose].SetActiveRecursively(false);

                // Reset the battle
                ((MainGameController)m_PanelManagers[(int)GamePanels.BattleControl]).Reset(true);

                // Retry battle
                PanelTransit(PanelTransitions.SM_DistributeCard);
                // This recursive call deals the cards straight away, so Reset(true) must have
                // finished first.
                break;

            case PanelTransitions.PM_ShowSetting:

                // Show the panel
                m_PanelManagerObj[(int)GamePanels.Setting].SetActiveRecursively(true);
                m_PanelManagers[(int)GamePanels.Setting].BringInForward();
                break;

            case PanelTransitions.PM_BackToMission:

                // Make sure that there is loading screen
                Global.g_LoadScene = m_PanelManagerObj[(int)GamePanels.BattleLoading];
                // The panel is activated and marked DontDestroyOnLoad so it outlives
                // Application.LoadLevel. In the next scene it stays reachable as
                // Global.g_LoadScene.
                Global.g_LoadScene.SetActiveRecursively(true);
                DontDestroyOnLoad(Global.g_LoadScene);

                // The fade in needs the two seconds on m_Timer to play before Update loads the
                // scene.
                Global.g_LoadScene.transform.FindChild("FadeIn").GetComponent<SequenceAnimation>().Play();

                // No back state is set in this case. Update sets BackGameState.Other when the
                // timer expires.
                Global.g_GameState = GameState.BackAnimation;
                m_Timer = Time.time + 2.0f;
                break;

            case PanelTransitions.PM_BackToMap:
                Global.g_BackState = BackGameState.Other;

                // Make sure that there is loading screen
                Global.g_LoadScene = m_PanelManagerObj[(int)GamePanels.BattleLoading];
                Global.g_LoadScene.SetActiveRecursively(true);
                DontDestroyOnLoad(Global.g_LoadScene);

                Global.g_LoadScene.transform.FindChild("FadeIn").GetComponent<SequenceAnimation>().Play();

                Global.g_GameState = GameState.BackMapAnimation;
                m_Timer = Time.time + 2.0f;
                break;

            //-----------------------------------------------------------
            // Normal Panel Transitions
            //-----------------------------------------------------------
            case PanelTransitions.PM_NormalToMission:
                Global.g_BackState = BackGameState.Other;

                // Show loading screen
                Global.g_LoadScene = m_PanelManagerObj[(int)GamePanels.SceneLoad];
                Global.g_LoadScene.SetActiveRecursively(true);
                DontDestroyOnLoad(Global.g_LoadScene);

                Global.g_LoadScene.transform.FindChild("FadeIn").GetComponent<SequenceAnimation>().Play();
                Global.g_GameState = GameState.BackAnimation;
                m_Timer = Time.time + 2.0f;
                break;

            case PanelTransitions.PM_NormalToMap:
                Global.g_BackState = BackGameState.Other;

                // Show loading screen
                Global.g_LoadScene = m_PanelManagerObj[(int)GamePanels.SceneLoad];
                Global.g_LoadScene.SetActiveRecursively(true);
                DontDestroyOnLoad(Global.g_LoadScene);

                Global.g_LoadScene.transform.FindChild("FadeIn").GetComponent<SequenceAnimation>().Play();
                // This shares its timing and Update path with PM_BackToMap, so it loads scene 1.
                Global.g_GameState = GameState.BackMapAnimation;
                m_Timer = Time.time + 2.0f;
                break;

            //-----------------------------------------------------------
            // Character Info Panel Transitions
            //-----------------------------------------------------------
            case PanelTransitions.PM_ShowInfo:

                // Show the panel
                m_PanelManagerObj[(int)GamePanels.CharacterInfo].SetActiveRecursively(true);
                m_PanelManagers[(int)GamePanels.CharacterInfo].BringInForward();
                break;

            //-----------------------------------------------------------
            // Out-Game Tutorial Transitions
            //-----------------------------------------------------------
            case PanelTransitions.PM_ShowTutorial:
            // Both cases share this code. The only difference is BringInForward for
            // PM_ShowTutorial and BringInBack for PM_ShowTutorialBack.
            case PanelTransitions.PM_ShowTutorialBack:

                // The panel is chosen from g_TutorialID. PM_HideTutorialBack makes the same check,
                // so the ID must not change between show and hide, or the other manager is used
                // and it may be null.
                if ( Global.IsTutorialNormal(Global.g_TutorialID) )
                {
                    // Instantiate object of normal tutorial
                    if ( m_TutorialNormalObject == null )
                    {
                        // The tutorial object is created once and reused on every later show.
                        m_TutorialNormalObject = (GameObject) Instantiate(Global.LoadLanguage("Prefabs/TutorialNormal"));
                    }

                    // Enable it
                    m_TutorialNormalObject.SetActiveRecursively(true);
                    // The manager is fetched again on every show, and its scene manager is
                    // reassigned.
                    m_TutorialNormalManager = (TutorialNormalPanel) m_TutorialNormalObject.GetComponentInChildren<GamePanelManagerBase>();

                    // Pass myself into the panel
                    m_TutorialNormalManager.mySceneManager = this;

                    if ( TransitionDetail == PanelTransitions.PM_ShowTutorial )
                    {
                        m_TutorialNormalManager.BringInForward();
                    }
                    else
                    {
                        m_TutorialNormalManager.BringInBack();
                    }
                }
                else
                {
                    // Instantiate object of other tutorial
                    if ( m_TutorialOtherObject == null )
                    {
                        // Like the normal tutorial, this object is created once and reused.
                        m_TutorialOtherObject = (GameObject) Instantiate(Global.LoadLanguage("Prefabs/TutorialOther"));
                    }

                    // Enable it
                    m_TutorialOtherObject.SetActiveRecursively(true);
                    m_TutorialOtherManager = (TutorialOtherPanel) m_TutorialOtherObject.GetComponentInChildren<GamePanelManagerBase>();

                    // Pass myself into the panel
                    m_TutorialOtherManager.mySceneManager = this;

                    if ( TransitionDetail == PanelTransitions.PM_ShowTutorial )
                    {
                        m_TutorialOtherManager.BringInForward();
                    }
                    else
                    {
                        m_TutorialOtherManager.BringInBack();
                    }
                }

                break;

            case PanelTransitions.PM_HideTutorialBack:

                // This assumes a matching show already ran. Otherwise the chosen manager field is
                // still null.
                if ( Global.IsTutorialNormal(Global.g_TutorialID) )
                {
                    m_TutorialNormalManager.DismissBack();
                }
                else
                {
                    m_TutorialOtherManager.DismissBack();
                }

                break;

            //-----------------------------------------------------------
            // Buy Coin Panel Transitions
            //-----------------------------------------------------------
            case PanelTransitions.PM_UpdateMoney:

                    // Update the money both in Character Info and Buy Coin Panel, this one
                    // need to be done to avoid drastic updates from other menu
                    ((CharacterInfoPanel) m_PanelManagers[(int) GamePanels.CharacterInfo]).UpdateMoney();
                    ((BuyCoinPanel) m_PanelManagers[(int) GamePanels.BuyCoin]).UpdateMoney();
                    

                break;

            case PanelTransitions.PM_ShowCoin:
                // Show the panel
                m_PanelManagerObj[(int)GamePanels.BuyCoin].SetActiveRecursively(true);
                m_PanelManagers[(int)GamePanels.BuyCoin].BringInForward();
                break;
        }
    }




    #region Public Functions
    /// <summary>
    /// Starts the animation.
    /// </summary>
    private void StartAnimation()
    {
        // This is the only step that starts the battle intro. It runs from InitPanels after the
        // one-second wait.
        PanelTransit(PanelTransitions.SM_BattleAnimation);
    }

    /// <summary>
    /// Starts the battle.
    /// </summary>
    private void BattleStart()
    {
        // Show that battle is starting 
        PanelTransit(PanelTransitions.SM_BattleStart);
    }

    /// <summary>
    /// Sets up player and enemy infomation.
    /// </summary>
    /// <param name="Player">Player.</param>
    /// <param name="Enemy">Enemy.</param>
    public void SetUpPlayerData(SangokuCharacter Player, SangokuCharacter Enemy)
    {
        ((PlayerInfoPanelScript)m_PanelManagers[(int) GamePanels.BattlePlayerInfo]).
            SetUpData(Player.MaxHp, Player.Hp, Player.StartEx, Player.Skill1);
        ((PlayerInfoPanelScript)m_PanelManagers[(int) GamePanels.BattleEnemyInfo]).
            SetUpData(Enemy.MaxHp, Enemy.Hp, Enemy.StartEx, Enemy.Skill1);
    }

    /// <summary>
    /// Sets up the index to both info panels.
    /// </summary>
    /// <param name="PlayerIndex">Player index.</param>
    /// <param name="EnemyIndex">Enemy index.</param>
    public void SetUpCharacter(int PlayerIndex, int EnemyIndex)
    {
        ((PlayerInfoPanelScript)m_PanelManagers[(int) GamePanels.BattlePlayerInfo]).SetUpCharacter(PlayerIndex);
        ((PlayerInfoPanelScript)m_PanelManagers[(int) GamePanels.BattleEnemyInfo]).SetUpCharacter(EnemyIndex);
    }

    /// <summary>
    /// Move from player passing to enemy, and vice versa
    /// </summary>
    /// <param name="IsPlayer">Check whether player is passing.</param>
    public void PassAction(bool IsPlayer)
    {
        // Notify main controller only
        ((MainGameController)m_PanelManagers[(int) GamePanels.BattleControl]).PassAction(IsPlayer);

        // Update enemy pass
        if ( IsPlayer == false )
        {
            ((BattlePanelScript)m_PanelManagers[(int) GamePanels.BattlePanel]).EnemyPass();
        }
        
    }

    /// <summary>
    /// when player is attacking
    /// </summary>
    /// <param name="NewHp">New Hp</param>
    /// <param name="Damage">Damage that player takes</param>
    public void PlayerAttack(uint NewHp, uint Damage)
    {
        // Plain attacks are forwarded with IsHeal set to false.
        PlayerAttack(NewHp, Damage, false);
    }

    /// <summary>
    /// when player is attacking or healing
    /// </summary>
    /// <param name="NewHp">New Hp</param>
    /// <param name="Damage">Damage that player takes</param>
    /// <param name="IsHeal">Is this attack actually heal</param>
    public void PlayerAttack(uint NewHp, uint Damage, bool IsHeal)
    {
        ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattleEnemyInfo]).
            UpdateHp(NewHp, Damage, IsHeal);
    }
    /// <summary>
    /// When player adding ex
    /// </summary>
    /// <param name="NewEx">Currrent Ex</param>
    public void PlayerAddEx(uint NewEx)
    {
        ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattlePlayerInfo]).UpdateEx(NewEx);
    }

    /// <summary>
    /// When using skill or ex, ex needs to decrease
    /// </summary>
    /// <param name="IsPlayer">is Player using works</param>
    /// <param name="NewEx">Current Ex</param>
    public void DecreaseEx(bool IsPlayer, uint NewEx)
    {
        // Ex is routed by IsPlayer to that side's own info panel.
        if (IsPlayer)
        {
            ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattlePlayerInfo]).DecreaseEx(NewEx);
        }
        else
        {
            ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattleEnemyInfo]).DecreaseEx(NewEx);
        }
    }

    /// <summary>
    /// when enemy is attacking
    /// </summary>
    /// <param name="NewHp">New Hp</param>
    /// <param name="Damage">Damage Player take</param>
    public void EnemyAttack(uint NewHp, uint Damage)
    {
        // Plain enemy attacks are forwarded with IsHeal set to false.
        EnemyAttack(NewHp, Damage, false);
    }

    /// <summary>
    /// when enemy is attacking or healing
    /// </summary>
    /// <param name="NewHp">New Hp</param>
    /// <param name="Damage">Damage Player take</param>
    /// <param name="IsHeal">Is this attack actually heal</param>
    public void EnemyAttack(uint NewHp, uint Damage, bool IsHeal)
    {
        ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattlePlayerInfo]).
            UpdateHp(NewHp, Damage, IsHeal);
    }

    /// <summary>
    /// When enemy adding ex
    /// </summary>
    /// <param name="NewEx">Currrent Ex</param>
    public void EnemyAddEx(uint NewEx)
    {
        ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattleEnemyInfo]).UpdateEx(NewEx);
    }

    /// <summary>
    /// Since main controller know the damage, he should let the info panel to diaplay damage
    /// </summary>
    /// <param name="IsPlayer">Is Player taking damage</param>
    public void DisplayDamage(bool IsPlayer)
    {
        // IsPlayer selects the side that takes the damage, not the side that attacks.
        if (IsPlayer)
        {
            ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattlePlayerInfo]).DisplayDamage();
        }
        else
        {
            ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattleEnemyInfo]).DisplayDamage();
        }
    }

    /// <summary>
    /// Display hp update in sequential update
    /// </summary>
    /// <param name="IsPlayer">Is Player Healing</param>
    public void DisplayHpUpdate(bool IsPlayer)
    {
        // This is routed the same way as DisplayDamage: IsPlayer selects the player's own panel.
        if (IsPlayer)
        {
            ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattlePlayerInfo]).DisplayHpUpdate();
        }
        else
        {
            ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattleEnemyInfo]).DisplayHpUpdate();
        }
    }

    /// <summary>
    /// When play card finish, reset play area;
    /// </summary>
    public void ResetPlayArea()
    {
        ((BattlePanelScript)m_PanelManagers[(int)GamePanels.BattlePanel]).ResetPlayArea();
    }

    /// <summary>
    /// Update Turn UI
    /// </summary>
    /// <param name="Turn">new Turn</param>
    public void SetTurnText(uint Turn)
    {
        ((BattlePanelScript)m_PanelManagers[(int)GamePanels.BattlePanel]).ShowCurrentTurn(Turn);
    }

    /// <summary>
    /// set pass button state
    /// </summary>
    /// <param name="Active">Pass able or not</param>
    public void SetPassButtonState(bool Active)
    {
        ((BattlePanelScript)m_PanelManagers[(int)GamePanels.BattlePanel]).SetPassButtonState(Active);
    }

    /// <summary>
    /// Add effect
    /// </summary>
    /// <param name="IsPlayer">Is Player effected</param>
    /// <param name="NewEffect">what effect is it</param>
    public void AddEffectIcon(bool IsPlayer, PlayerStatus NewEffect)
    {
        if (IsPlayer)
        {
            ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattlePlayerInfo]).AddEffectIcon(NewEffect);
        }
        else
        {
            ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattleEnemyInfo]).AddEffectIcon(NewEffect);
        }
    }

    /// <summary>
    /// Remove effect
    /// </summary>
    /// <param name="IsPlayer">Is Player effected</param>
    /// <param name="ExpireEffect">what effect expired</param>
    public void RemoveEffectIcon(bool IsPlayer, PlayerStatus ExpireEffect)
    {
        if (IsPlayer)
        {
            ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattlePlayerInfo]).RemoveEffectIcon(ExpireEffect);
        }
        else
        {
            ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattleEnemyInfo]).RemoveEffectIcon(ExpireEffect);
        }
    }

    /// <summary>
    /// display status icon update
    /// </summary>
    /// <param name="IsPlayer">Is Player effected</param>
    public void ShowEffectUpdate(bool IsPlayer)
    {
        if (IsPlayer)
        {
            ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattlePlayerInfo]).ShowEffectUpdate();
        }
        else
        {
            ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattleEnemyInfo]).ShowEffectUpdate();
        }
    }

    /// <summary>
    /// Get the manager of a panel
    /// </summary>
    /// <returns>The manager of the panel</returns>
    public GamePanelManagerBase GetPanelManager(GamePanels PanelID)
    {
        // There is no range check. PanelID must be below TotalPanels, and the result is null
        // before InitPanels has filled the array.
        return m_PanelManagers[(int) PanelID];
    }

    /// <summary>
    /// Ex button for enemy. Emunlate the enemy's play
    /// </summary>
    public void EnemyExButtonPress( ) 
    {
        ((PlayerInfoPanelScript)m_PanelManagers[(int) GamePanels.BattleEnemyInfo])
            .ExButtonPressed();
    }

    /// <summary>
    /// Skill button for enemy. Emunlate the enemy's play
    /// </summary>
    public void EnemySkillPress()
    {
        ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattleEnemyInfo])
            .SkillButtonPressed();
    }
    

    /// <summary>
    /// play character be hit animation
    /// </summary>
    /// <param name="IsPlayer">is player be hit</param>
    /// <param name="EffectType">effect type</param>
    /// <param name="Level">attck level</param>
    public void PlayBeHitAnimation(bool IsPlayer, HitEffect EffectType, int Level)
    {
        // The animation component belongs to the side that is hit. The player panel is used when
        // IsPlayer is true.
        Animation anim;
        if (IsPlayer)
        {
            anim = ((PlayerInfoPanelScript)m_PanelManagers[(int) GamePanels.BattlePlayerInfo]).BeHitAnimations;
        }
        else
        {
            anim = ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattleEnemyInfo]).BeHitAnimations;
        }

        // Level maps to one of three clips: 1 or less gives LV1 (this includes 0 and negative
        // levels), 2 gives LV2, and anything 3 or above gives LV3. For example, Level 5 plays the
        // LV3 clip.
        switch (EffectType)
        {
            case HitEffect.None:

                if (Level <= 1)
                {
                    anim.Play("OC_attack_LV1_dummy");
                }
                else if (Level == 2)
                {
                    anim.Play("OC_attack_LV2_dummy");
                }
                else
                {
                    anim.Play("OC_attack_LV3_dummy");
                }

                break;

            case HitEffect.Arrow:

                if (Level <= 1)
                {
                    anim.Play("OC_arrow_LV1_dummy");
                }
                else if (Level == 2)
                {
                    anim.Play("OC_arrow_LV2_dummy");
                }
                else
                {
                    anim.Play("OC_arrow_LV3_dummy");
                }

                break;

            case HitEffect.Chaos:

                // Chaos has a single held clip and ignores Level.
                anim.Play("OC_chaos_hold_dummy");

                break;

            case HitEffect.Fire:

                if (Level <= 1)
                {
                    anim.Play("OC_fire_LV1_dummy");
                }
                else if (Level == 2)
                {
                    anim.Play("OC_fire_LV2_dummy");
                }
                else
                {
                    anim.Play("OC_fire_LV3_dummy");
                }

                break;

            case HitEffect.Poison:

                // Poison always plays its LV1 clip, whatever the Level.
                anim.Play("OC_poison_LV1_dummy");
                break;

            case HitEffect.Stone:

                if (Level <= 1)
                {
                    anim.Play("OC_stone_LV1_dummy");
                }
                else if (Level == 2)
                {
                    anim.Play("OC_stone_LV2_dummy");
                }
                else
                {
                    anim.Play("OC_stone_LV3_dummy");
                }

                break;

            case HitEffect.Thunder:

                if (Level <= 1)
                {
                    anim.Play("OC_thunder_LV1_dummy");
                }
                else if (Level == 2)
                {
                    anim.Play("OC_thunder_LV2_dummy");
                }
                else
                {
                    anim.Play("OC_thunder_LV3_dummy");
                }
                break;

            case HitEffect.LifeSteal:

                if (Level <= 1)
                {
                    anim.Play("OC_money_LV1_dummy");
                }
                else if (Level == 2)
                {
                    anim.Play("OC_money_LV2_dummy");
                }
                else
                {
                    anim.Play("OC_money_LV3_dummy");
                }

                break;

            case HitEffect.Pierce:

                if (Level <= 1)
                {
                    anim.Play("OC_brokes_LV1_dummy");
                }
                else if (Level == 2)
                {
                    anim.Play("OC_brokes_LV2_dummy");
                }
                else
                {
                    anim.Play("OC_brokes_LV3_dummy");
                }

                break;

            default:

                // Any effect type not listed falls back to the plain level-1 attack clip.
                anim.Play("OC_attack_LV1_dummy");
                break;
        }
    }

    /// <summary>
    /// Play Tactic animation to show which tactic affected
    /// </summary>
    /// <param name="IsPlayer">Player Tactic or Enemy Tactic</param>
    /// <param name="Type">what tactic do the one used</param>
    public void PlayTacticAnimation(bool IsPlayer, SkillTactic Type)
    {
        Animation anim;

        // Opposite show
        if (!IsPlayer)
        {
            // The tactic is shown on the opponent's panel. A player tactic plays on the enemy
            // panel, and an enemy tactic plays on the player panel.
            anim = ((PlayerInfoPanelScript)m_PanelManagers[(int) GamePanels.BattlePlayerInfo])
                .BeHitAnimations;
        }
        else
        {
            anim = ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattleEnemyInfo])
                .BeHitAnimations;
        }

        switch (Type)
        {
            case SkillTactic.Shout:

                // The player's shout and the enemy's shout use different clips, one per side.
                if (IsPlayer)
                {
                    anim.Play("tacOC_shout_dummy");
                }
                else
                {
                    anim.Play("tacOC_shout_L_dummy");
                }
                break;

            // Other tactics play no animation.
            default:

                break;
        }
    }

    /// <summary>
    /// pattern's animation
    /// </summary>
    /// <param name="IsPlayer">is Player use</param>
    /// <param name="Pattern">what nuts are using</param>
    public void PatternAnimation(bool IsPlayer, SangokuNuts Pattern)
    {
        ((BattlePanelScript)m_PanelManagers[(int) GamePanels.BattlePanel])
            .PatternAnimation(IsPlayer,Pattern);
    }

    /// <summary>
    /// character using skill
    /// </summary>
    /// <param name="IsPlayer">Is Player using skill</param>
    public void SkillAnimation(bool IsPlayer)
    {
        ((BattlePanelScript)m_PanelManagers[(int)GamePanels.BattlePanel]).SkillAnimation(IsPlayer);
    }

    /// <summary>
    /// Show combo animation
    /// </summary>
    /// <param name="IsPlayer">Is Player use combo</param>
    /// <param name="ComboCount">Some of Combo Level</param>
    public void ComboAnimation(bool IsPlayer, int ComboCount)
    {
        ((BattlePanelScript)m_PanelManagers[(int)GamePanels.BattlePanel]).ComboAnimation(IsPlayer, ComboCount);
    }

    /// <summary>
    /// Set Skill Button state
    /// </summary>
    /// <param name="IsPlayer">Is Player Setting</param>
    /// <param name="Active">Is the skill button active</param>
    public void SetSkillButtonState(bool IsPlayer, bool Active)
    {
        // From here on, each IsPlayer method forwards to the player info panel when true and to
        // the enemy info panel when false.
        if (IsPlayer)
        {
            ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattlePlayerInfo]).SetSkillButtonState(Active);
        }
        else
        {
            ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattleEnemyInfo]).SetSkillButtonState(Active);
        }
    }

    /// <summary>
    /// Set Skill Button pressed
    /// </summary>
    /// <param name="IsPlayer">Is Player Setting</param>
    public void SetSkillButtonPressed(bool IsPlayer)
    {
        if (IsPlayer)
        {
            ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattlePlayerInfo]).SetSkillButtonPressed();
        }
        else
        {
            ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattleEnemyInfo]).SetSkillButtonPressed();
        }
    }

    /// <summary>
    /// Character Died
    /// </summary>
    /// <param name="IsPlayer">Is player die</param>
    public void CharacterDie(bool IsPlayer)
    {
        if (IsPlayer)
        {
            ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattlePlayerInfo]).CharacterDie();
        }
        else
        {
            ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattleEnemyInfo]).CharacterDie();
        }
    }

    /// <summary>
    /// Skill Button effect once
    /// </summary>
    /// <param name="IsPlayer">Is player Button</param>
    public void SkillButtonEffectOnce(bool IsPlayer)
    {
        if (IsPlayer)
        {
            ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattlePlayerInfo]).
                SkillButtonEffectOnce();
        }
        else
        {
            ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattleEnemyInfo]).
                SkillButtonEffectOnce();
        }
    }
    /// <summary>
    /// Skill Button effect loop
    /// </summary>
    /// <param name="IsPlayer">Is player show</param>
    public void SkillButtonEffectLoop(bool IsPlayer)
    {
        if (IsPlayer)
        {
            ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattlePlayerInfo]).
                SkillButtonEffectLoop();
        }
        else
        {
            ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattleEnemyInfo]).
                SkillButtonEffectLoop();
        }
    }

    /// <summary>
    /// Stop showing effect
    /// </summary>
    /// <param name="IsPlayer">is Player Stop</param>
    public void SkillButtonEffectStop(bool IsPlayer)
    {
        if (IsPlayer)
        {
            ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattlePlayerInfo]).
                SkillButtonEffectStop();
        }
        else
        {
            ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattleEnemyInfo]).
                SkillButtonEffectStop();
        }
    }

    /// <summary>
    /// Show pass light
    /// </summary>
    public void ShowPassLight()
    {
        ((BattlePanelScript)m_PanelManagers[(int)GamePanels.BattlePanel]).ShowPassLight();
    }

    /// <summary>
    /// hide pass light
    /// </summary>
    public void HidePassLight()
    {
        ((BattlePanelScript)m_PanelManagers[(int)GamePanels.BattlePanel]).HidePassLight();
    }

    /// <summary>
    /// Show Shell Hp Decrease
    /// </summary>
    /// <param name="IsPlayer">Is shield</param>
    /// <param name="StartPercentage">Start percentage of shield's HP</param>
    /// <param name="EndPercentage">End percentage of shield's HP</param>
    public void ShowShieldHp(bool IsPlayer, uint StartPercentage, uint EndPercentage)
    {
        // The percentages are passed through without change, so the info panel animates the shield
        // Hp from StartPercentage to EndPercentage.
        if (IsPlayer)
        {
            ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattlePlayerInfo]).
                ShowShieldHp(StartPercentage, EndPercentage);
        }
        else
        {
            ((PlayerInfoPanelScript)m_PanelManagers[(int)GamePanels.BattleEnemyInfo]).
                ShowShieldHp(StartPercentage, EndPercentage);
        }
    }
    #endregion
}
