/*
 * Shows one weapon or armor reaching a new maximum level on the result screen. SetUpData stores
 * the item kind, its ID and the new maximum; BringInForward shows the panel and calls Reset, which
 * loads the icons, name and levels from the settings and player data, displays the old maximum and
 * then writes the new one into the player data. LevelUpSequence switches the shown number to the
 * new maximum after half a second and, after another half second, lets ScreenPressed close the
 * panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResultItemScript : GamePanelManagerBase
{
    public SimpleSprite ItemIcon;
    public SimpleSprite ItemIconAnimation;
    public SpriteText ItemMaxLevel;
    public SpriteText ItemName;
    public SpriteText ItemLevel;

    public UIPanel IconPanel;
    public UIPanel IconAnimationPanel;
    public UIPanel LightAnimationPanel;

    private bool AnimationFinished;

    private bool IsWeapon;
    private uint ItemID;
    private uint NewMaxLevel;
    

	void Start() 
    {
        
	}
	
	void Update() 
    {
	
	}

    public override void BringInForward()
    {
        myPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        Reset();
    }

    /// <summary>
    /// Relies on SetUpData having been called first, since IsWeapon, ItemID and NewMaxLevel select
    /// everything shown.
    /// </summary>
    public void Reset()
    {
        AnimationFinished = false;
        if (IsWeapon)
        {
            ChangeTextureCommon(ItemIcon.gameObject, "Textures/Item/Weapon/" + Global.g_SettingWeapon[Convert.ToInt32(ItemID)].TextureName);
            ChangeTextureCommon(ItemIconAnimation.gameObject, "Textures/Item/Weapon/" + Global.g_SettingWeapon[Convert.ToInt32(ItemID)].TextureName);

            ItemName.Text = Global.g_SettingWeapon[Convert.ToInt32(ItemID)].Name;
            ItemLevel.Text = ";" + Global.g_PlayerData.m_OwnedWeaponLevel[ItemID].ToString();
            // The old maximum is read for display before the next line overwrites it in the player
            // data.
            ItemMaxLevel.Text = Global.g_PlayerData.m_MaxWeaponLevel[ItemID].ToString();

            Global.g_PlayerData.m_MaxWeaponLevel[ItemID] = NewMaxLevel;
        }
        else
        {
            ChangeTextureCommon(ItemIcon.gameObject, "Textures/Item/Armor/" + Global.g_SettingArmor[Convert.ToInt32(ItemID)].TextureName);
            ChangeTextureCommon(ItemIconAnimation.gameObject, "Textures/Item/Armor/" + Global.g_SettingArmor[Convert.ToInt32(ItemID)].TextureName);

            ItemName.Text = Global.g_SettingArmor[Convert.ToInt32(ItemID)].Name;
            ItemLevel.Text = ";" + Global.g_PlayerData.m_OwnedArmorLevel[ItemID].ToString();
            ItemMaxLevel.Text = Global.g_PlayerData.m_MaxArmorLevel[ItemID].ToString();

            Global.g_PlayerData.m_MaxArmorLevel[ItemID] = NewMaxLevel;
        }

        StartCoroutine(LevelUpSequence());
    }

    IEnumerator LevelUpSequence()
    {
        IconPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        IconAnimationPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);

        
        yield return new WaitForSeconds(0.5f);

        LightAnimationPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        // Switches the shown maximum to the new value while the light animation plays.
        ItemMaxLevel.Text = NewMaxLevel.ToString();

        yield return new WaitForSeconds(0.5f);

        AnimationFinished = true;
    }

    public void SetUpData(bool isWeapon, uint itemID, uint newMaxLevel)
    {
        IsWeapon = isWeapon;
        ItemID = itemID;
        NewMaxLevel = newMaxLevel;
    }

    /// <summary>
    /// Same loading as in PlayerInfoPanelScript: the object is hidden if the texture loads as null,
    /// otherwise its sprite gets Setup again with its current values.
    /// </summary>
    private void ChangeTextureCommon(GameObject TargetObject, string TextureName)
    {
        TargetObject.active = true;

        TargetObject.renderer.materials[0].mainTexture = Global.LoadCommon(TextureName);

        if (TargetObject.renderer.materials[0].mainTexture == null)
        {
            TargetObject.active = false;
        }
        else
        {
            SimpleSprite TargetSprite = TargetObject.GetComponentInChildren<SimpleSprite>();

            if (TargetSprite != null)
            {
                TargetSprite.Setup(TargetSprite.width, TargetSprite.height, TargetSprite.lowerLeftPixel, TargetSprite.pixelDimensions);
            }
        }
    }

    public void ScreenPressed()
    {
        // Taps are ignored until LevelUpSequence finishes, about one second after Reset.
        if (AnimationFinished)
        {
            myPanel.gameObject.SetActiveRecursively(false);
        }
    }
}
