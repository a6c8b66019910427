using UnityEngine;

/// <summary>
/// The title over the map level (Prefabs/Title). While it shows, the camera looks at CameraDummy;
/// the start press puts the camera back and hides the title, or resumes the mission the save
/// holds.
/// </summary>
public class TitlePanel : GamePanelManagerBase
{
	public Transform CameraDummy;
	private Vector3 CameraOriginalPos;
	private bool m_CameraMoved = false;

	public override void BringInForward()
	{
		// The camera position is saved before the move so ReturnCamera can put it back.
		if (!m_CameraMoved)
		{
			CameraOriginalPos = Camera.mainCamera.transform.position;
			Camera.mainCamera.transform.position = CameraDummy.position;
			m_CameraMoved = true;
		}
		myPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
	}

	public void ReturnCamera()
	{
		if (m_CameraMoved)
		{
			Camera.mainCamera.transform.position = CameraOriginalPos;
			m_CameraMoved = false;
		}
	}

	public void OnPressStart()
	{
		// The map's panels must be built before the title can give way to them.
		if (!mySceneManager.m_PanelReady)
			return;
		ReturnCamera();
		if (Global.g_PlayerData.IsMissionInProgress())
		{
			(mySceneManager as MapManager).ResumeMission();
		}
		else
		{
			SendPanelTransit(PanelTransitions.PM_HideTitle);
			// Money and HP on the map are refreshed from the loaded save.
			SendPanelTransit(PanelTransitions.PM_UpdateMoney);
		}
	}
}
