using UnityEngine;

/// <summary>
/// Shows the tutorial table's page of Global.g_TutorialID: title, description, the buttons it
/// explains, its icon, skill and status pictures. Closing it shows the next of
/// Global.g_PendingTutorial, or hands the game back with g_TutorialID at Max.
/// </summary>
public class TutorialNormalPanel : GamePanelManagerBase
{
	public SpriteText	m_Title;
	public SpriteText	m_Description;
	// Frames over the one or two buttons the page explains, at Button1X/Y and Button2X/Y.
	public GameObject	m_Button1;
	public GameObject	m_Button2;
	public GameObject	m_Icon;
	public GameObject	m_SkillPicture;
	public GameObject	m_StatusPicture;
	
	public override void BringInForward()
	{
		ShowTutorial();
		base.BringInForward();
	}
	
	public override void BringInBack()
	{
		ShowTutorial();
		base.BringInBack();
	}
	
	// A page may open while the level holds input blocked; its close button must take the tap, and
	// the steps that wait for the page block input again after it.
	void ShowTutorial()
	{
		Global.SetBlockInput(false);
		SettingTutorial Page = Global.g_SettingTutorial[(int)Global.g_TutorialID];
		m_Title.Text		= Page.Title;
		// The table keeps a page on one line; "\n" in a description breaks it.
		m_Description.Text	= Page.Description.Replace("\\n", "\n");
		
		bool HasButton = (Page.ButtonTexture != string.Empty);
		ShowPicture(m_Button1, HasButton, "Textures/Tutorial/" + Page.ButtonTexture, Page.Button1X, Page.Button1Y);
		ShowPicture(m_Button2, HasButton && (Page.Button2X != 0 || Page.Button2Y != 0), "Textures/Tutorial/" + Page.ButtonTexture, Page.Button2X, Page.Button2Y);
		ShowPicture(m_Icon, Page.IconIndex != 0, "Textures/Tutorial/icon" + Page.IconIndex, Page.IconX, Page.IconY);
		// Skill and status pictures keep their place in the panel; 0 means the page has none.
		ShowPicture(m_SkillPicture, Page.SkillIndex != 0, "Textures/SkillIcon/skill_icon" + Page.SkillIndex, 0, 0);
		ShowPicture(m_StatusPicture, Page.StatusIndex != 0, "Textures/Tutorial/status" + Page.StatusIndex, 0, 0);
	}
	
	void ShowPicture(GameObject Picture, bool Shown, string TextureName, uint X, uint Y)
	{
		if (Picture == null)
			return;
		Picture.active = Shown;
		if (!Shown)
			return;
		Picture.renderer.material.mainTexture = Global.LoadCommon(TextureName);
		if (X != 0 || Y != 0)
			Picture.transform.localPosition = new Vector3(X, -(float)Y, Picture.transform.localPosition.z);
	}
	
	// The close button. The hide is sent while g_TutorialID still names the page shown, since the
	// scene manager picks the panel to dismiss from it. A queued page is passed once it shows, as the
	// callers that show a page directly mark it.
	void OnPressClose()
	{
		SendPanelTransit(PanelTransitions.PM_HideTutorialBack);
		if (Global.g_PendingTutorial.Count > 0)
		{
			Global.g_TutorialID = Global.g_PendingTutorial[0];
			Global.g_PendingTutorial.RemoveAt(0);
			Global.g_PlayerData.TutorialPassed(Global.g_TutorialID);
			SendPanelTransit(PanelTransitions.PM_ShowTutorialBack);
		}
		else
		{
			Global.g_TutorialID = TutorialIndex.Max;
		}
	}
}
