/*
 * Drives the battle screen's visual feedback. When the panel is brought in, it resets the panels
 * and loads the skill, map and sky textures. Every frame it scrolls the sky and rotates the
 * special-pattern light, and on request from the battle logic it plays the pass, pattern, skill
 * and combo banners. Player-side banners use the BringInBack transition and enemy-side banners use
 * BringInForward. The pass button is gated by a flag that SetPassButtonState writes and
 * PlayerPassPressed reads, and the turn display alternates sides using a flag that each
 * ShowCurrentTurn call flips.
 */
using UnityEngine;

public class BattlePanelScript : GamePanelManagerBase
{
    // Action Result Animation Elements
    public GameObject ActionBg;
    public PackedSprite ActionText;
    public GameObject SkillBg;
    public GameObject SkillPlayer;
    public GameObject SkillEnemy;

    // Player Area Animation Elements
    public PackedSprite LineRed;
    public PackedSprite LineBlue;
    public GameObject TableLineRed;
    public GameObject TableLineBlue;
    public UIPanel LightRed;
    public UIPanel LightBlue;
    public GameObject TurnBG;
    public SpriteText TurnText;

    // Button
    public UIButton PlayerPassButton;
    public AudioSource SoundPass;
    private bool m_PlayerPassActive;

    // Battle Background
    public MeshRenderer[] BattleBG;

    // Combo
    public UIPanel ComboBg;
    public PackedSprite ComboNo;

    // Sky
    public SkinnedMeshRenderer SkyBg_M;


    // Use this for initialization
    void Awake()
    {
        // Every child button first gets the general click sound, and the pass button is overridden
        // afterwards; swapping these two steps would leave the pass button with the general sound.
        UIButton[] buttons = myPanel.gameObject.GetComponentsInChildren<UIButton>();
        foreach (UIButton button in buttons)
            button.soundOnClick = Global.g_SoundButtonGeneral;
        PlayerPassButton.GetComponent<UIButton>().soundOnClick = SoundPass;
    }

    void Start()
    {
    }

    // Update is called once per frame
    private bool m_PlayerTurn = true;
    /// <summary>
    /// The sky texture's horizontal offset advances 0.01 per second and wraps with % 1.0, so it
    /// stays between 0 and 1 and completes one full scroll every 100 seconds.
    /// </summary>
    void Update()
    {
        // Sky Texture Scrolling
        SkyBg_M.material.SetTextureOffset("_MainTex", new Vector2((SkyBg_M.material.GetTextureOffset("_MainTex").x + 0.01f * Time.deltaTime) % 1.0f, SkyBg_M.material.GetTextureOffset("_MainTex").y));

		// Special Pattern Light Effect
		int speed = 20; 
		var uvPivot = new Vector2(0.5f,0.5f);
		// The angle is Time.time times 20 degrees around the UV centre (0.5, 0.5), so the pattern
		// turns once every 18 seconds.
		Quaternion rotation = Quaternion.Euler(0, 0, Time.time * speed);
		Matrix4x4 rotateAtOrigin = Matrix4x4.TRS (Vector3.zero,rotation, new Vector3(1,1,1));
		Matrix4x4 toOrigin = Matrix4x4.TRS(-uvPivot, Quaternion.identity, new Vector3(1, 1, 1));
		Matrix4x4 fromOrigin = Matrix4x4.TRS(uvPivot, Quaternion.identity, new Vector3(1, 1, 1));
		// Matrices apply right to left, so toOrigin (move to origin) runs first and fromOrigin (move
		// back) runs last.
		SpecialPatternMaterial.material.SetMatrix("_Rotation", fromOrigin * rotateAtOrigin * toOrigin);
    }

    public override void BringInForward()
    {
        // Reset runs on each showing, so the panel always starts with banners hidden and textures
        // reloaded for the current characters and game setting.
        myPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        Reset();
    }

    public override void Reset()
    {
        // Load Player Skill Icon And Enemy Skill Icon
        if (Global.g_MainGameController.m_PlayerCharacter.Skill1 > 0)
            SkillPlayer.renderer.material.mainTexture = (Texture2D)Global.LoadLanguage("Textures/SkillIcon/skill_name" + Global.g_MainGameController.m_PlayerCharacter.Skill1.ToString());
        // An icon is replaced only when the skill id is above zero; with zero the renderer keeps
        // its previous texture. The path appends the id, so id 3 gives skill_name3.
        if (Global.g_MainGameController.m_EnemyCharacter.Skill1 > 0)
            SkillEnemy.renderer.material.mainTexture = (Texture2D)Global.LoadLanguage("Textures/SkillIcon/skill_name" + Global.g_MainGameController.m_EnemyCharacter.Skill1.ToString());

        ActionBg.SetActiveRecursively(false);
        SkillBg.SetActiveRecursively(false);
        ComboBg.gameObject.SetActiveRecursively(false);

        TurnBG.active = false;
        TurnText.gameObject.active = false;

        LineBlue.PlayAnim(0);
        LineRed.PlayAnim(0);
        TableLineRed.active = false;
        TableLineBlue.active = false;

        // This re-enables the pass logic without changing the tint; only SetPassButtonState greys
        // the button.
        m_PlayerPassActive = true;
        PassButtonLight.gameObject.SetActiveRecursively(false);
        SpecialPatternLight.gameObject.SetActiveRecursively(false);

        // Load Battle Background Texture
        BattleBG[0].material.mainTexture = (Texture2D)Global.LoadCommon("Textures/BattleMapBg/" + Global.g_SettingGame[Global.g_GameID].m_BackgroundTexture + "_L");
        // The map is split over two renderers, which take the setting's background name plus _L
        // and plus _R, picked by Global.g_GameID.
        BattleBG[1].material.mainTexture = (Texture2D)Global.LoadCommon("Textures/BattleMapBg/" + Global.g_SettingGame[Global.g_GameID].m_BackgroundTexture + "_R");

        // Load Background Sky Texture
        Object skyTexture = Global.LoadCommon("Textures/BattleMapBg/" + Global.g_SettingGame[Global.g_GameID].m_SkyTexture);
        // The sky object is shown only when its texture loads; a failed load hides it.
        if (skyTexture != null)
        {
            SkyBg_M.gameObject.SetActiveRecursively(true);
            SkyBg_M.material.mainTexture = (Texture2D)skyTexture;
        }
        else
        {
            SkyBg_M.gameObject.SetActiveRecursively(false);
        }
    }

    public void SetPlayerTurn(bool PlayerTurn)
    {
        // Passing true makes the next ShowCurrentTurn take the enemy branch, because that method
        // reads the flag before flipping it.
        m_PlayerTurn = PlayerTurn;
    }

    public void ResetPlayArea()
    {
        LineBlue.PlayAnim(0);
        LineRed.PlayAnim(0);
        TableLineRed.active = false;
        TableLineBlue.active = false;
    }

    public void ShowCurrentTurn(uint Turn)
    {
        TurnBG.active = true;
        TurnText.gameObject.active = true;
        // The counter is shown over a fixed 10, so Turn 3 reads 3/10.
        TurnText.Text = Turn.ToString() + "/10";

        // The flag records who had the previous turn. True shows the enemy turn with the blue line
        // and table highlighted, false shows the player turn in red, and every call flips the
        // flag.
        if (m_PlayerTurn)
        {
            m_PlayerTurn = false;

            // Enemy Turn.
            LineBlue.PlayAnim(1);
            LineRed.PlayAnim(0);

            TableLineRed.active = false;
            TableLineBlue.active = true;

            LightBlue.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        }
        else
        {
            m_PlayerTurn = true;

            // Player Turn.
            LineBlue.PlayAnim(0);
            LineRed.PlayAnim(1);

            TableLineRed.active = true;
            TableLineBlue.active = false;

            LightRed.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        }
    }

    // Button Event Func.
    public void PlayerPassPressed()
    {
        // A press counts only in the player action phase with the pass flag set. The banner uses
        // background animation 1 and text animation 0, while EnemyPass uses text animation 1.
        if (Global.g_GameState == GameState.PlayerActionPhase && m_PlayerPassActive)
        {
            ((BattleManager)mySceneManager).PassAction(true);
            ActionBg.SetActiveRecursively(true);
            ActionBg.GetComponent<PackedSprite>().PlayAnim(1);
            ActionText.PlayAnim(0);
            ActionBg.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.BringInBack);
        }
    }

    public void EnemyPassPressed()
    {
    }

    public void EnemyPass()
    {
        ActionBg.SetActiveRecursively(true);
        ActionBg.GetComponent<PackedSprite>().PlayAnim(1);
        ActionText.PlayAnim(1);
        ActionBg.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
    }

    public void SetPassButtonState(bool Active)
    {
        m_PlayerPassActive = Active;

        // Only the flag and the tint change here; an inactive button is half grey with full alpha,
        // and PlayerPassPressed does the gating.
        if (Active)
        {
            PlayerPassButton.SetColor(new Color(1, 1, 1, 1));
        }
        else
        {
            PlayerPassButton.SetColor(new Color(0.5f, 0.5f, 0.5f, 1));
        }
    }

    public void PatternAnimation(bool IsPlayer, SangokuNuts Pattern)
    {
        ActionBg.SetActiveRecursively(true);
        // Text animations 0 and 1 belong to the pass banners, so patterns start at index 2. A
        // pattern with enum value 1 plays animation 2, and value 4 plays animation 5.
        ActionText.PlayAnim((int)Pattern - 1 + 2);

        // Patterns at or above Straight get background animation 2 and the special-pattern light
        // that Update rotates; lower patterns get animation 0. Reset hides the light again.
        if ((int)Pattern >= (int)SangokuNuts.Straight)
        {
            ActionBg.GetComponent<PackedSprite>().PlayAnim(2);

            // Play Special Pattern Effect
            SpecialPatternLight.gameObject.SetActiveRecursively(true);
            SpecialPatternLight.Play();
        }
        else
        {
            ActionBg.GetComponent<PackedSprite>().PlayAnim(0);
        }

        if(IsPlayer)
        {
            ActionBg.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.BringInBack);
        }
        else
        {
            ActionBg.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        }
    }

    public void SkillAnimation(bool IsPlayer)
    {
        SkillBg.SetActiveRecursively(true);

        if (IsPlayer)
        {
            SkillEnemy.active = false;
            SkillBg.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.BringInBack);
        }
        else
        {
            SkillPlayer.active = false;
            SkillBg.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        }
    }

    public void ComboAnimation(bool IsPlayer, int ComboCount)
    {
        ComboBg.gameObject.SetActiveRecursively(true);
        // A combo count maps to animation index ComboCount - 1, so a 3-combo plays index 2 and the
        // count is expected to be at least 1.
        ComboNo.PlayAnim(ComboCount - 1);

        if (IsPlayer)
        {
            ComboBg.StartTransition(UIPanelManager.SHOW_MODE.BringInBack);
        }
        else
        {
            ComboBg.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        }
    }

    public void InfoBtnPressed()
    {
        mySceneManager.PanelTransit(PanelTransitions.PM_ShowInfo);
    }

    public void SettingBtnPressed()
    {
        mySceneManager.PanelTransit(PanelTransitions.PM_ShowSetting);
    }
	
	// Pass Button Sparkle
	public Animation PassButtonLight;

	public Animation SpecialPatternLight;
	public MeshRenderer SpecialPatternMaterial;

	/// <summary>
	/// The sparkle object is activated before Play; HidePassLight and Reset only deactivate it.
	/// </summary>
	public void ShowPassLight(){
		PassButtonLight.gameObject.SetActiveRecursively(true);
		PassButtonLight.Play();
	}

	public void HidePassLight(){
		PassButtonLight.gameObject.SetActiveRecursively(false);
	}
}
