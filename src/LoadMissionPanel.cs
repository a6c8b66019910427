/*
 * Shows the mission-loading panel with the chosen mission's title texture, plays its fade-in, then
 * switches to the scene at build index 2. EnterMission sets the texture, restarts the animation
 * and arms m_LoadMission; Update checks that flag every frame and loads only once the fade-in has
 * stopped, so no load happens until EnterMission is called.
 */
using System;
using UnityEngine;

public class LoadMissionPanel : GamePanelManagerBase
{
	public GameObject m_ObjRoot;
	public GameObject m_ObjMissionTitle;
	public GameObject m_ObjMissionTitle2;
	public SequenceAnimation m_ObjAniFadeIn;
	private Texture m_TextureMissionName;
	private bool m_LoadMission;
    // Use this for initialization
	void Start ()
	{
		this.m_TextureMissionName = null;
		this.m_LoadMission = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// A missing fade-in animation counts as finished, so the load then happens on the next
		// frame.
		if (this.m_LoadMission && (this.m_ObjAniFadeIn == null || !this.m_ObjAniFadeIn.IsPlaying()))
		{
			// Cleared first so the level load is requested only once, even though MapManager keeps
			// this object alive across the load.
			this.m_LoadMission = false;
			Global.g_BackState = BackGameState.Other;
			Application.LoadLevel(2);
		}
	}
	
	public void EnterMission()
	{
		// The title texture is looked up by realm, then by mission ID; if the load returns null,
		// the title objects below keep their old textures.
		this.m_TextureMissionName = (Texture2D)Global.LoadLanguage("Textures/MissionTitle/" + Global.g_SettingMission[Convert.ToUInt32(Global.g_RealmType)][Global.g_MissionID].m_MissionNameTexture);
		if (this.m_ObjRoot)
		{
			this.m_ObjRoot.SetActiveRecursively(true);
		}
		if (this.m_ObjMissionTitle != null && this.m_ObjMissionTitle2 != null && this.m_TextureMissionName != null)
		{
			this.m_ObjMissionTitle.renderer.materials[0].mainTexture = this.m_TextureMissionName;
			this.m_ObjMissionTitle2.renderer.materials[0].mainTexture = this.m_TextureMissionName;
			SimpleSprite simpleSprite = this.m_ObjMissionTitle.GetComponent<SimpleSprite>();
			if (simpleSprite != null)
			{
				// Setup is called with the sprite's own current values so it is rebuilt against
				// the new texture.
				simpleSprite.Setup(simpleSprite.width, simpleSprite.height, simpleSprite.lowerLeftPixel, simpleSprite.pixelDimensions);
			}
		}
		if (this.m_ObjAniFadeIn != null)
		{
			// Stop before Play makes the fade-in restart from its start if it was already running.
			this.m_ObjAniFadeIn.Stop();
			this.m_ObjAniFadeIn.Play();
		}
		this.m_LoadMission = true;
	}
}
