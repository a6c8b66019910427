/*
 * A clickable map marker for one mission that holds its mission ID plus references to the scene
 * manager and map panel. On press it asks the map panel whether the click is accepted, and only
 * then records the mission as current and starts the map's flag animation. The setters must run
 * before OnPressFlag, which uses both references.
 */
using UnityEngine;
public class MapFlag : MonoBehaviour
{
	public PackedSprite Flag;
	public PackedSprite FlagLight;
	public SequenceAnimation FinishAnimation;
	public SequenceAnimation NewAnimation;
	public GameObject FinishObject;
	public GameObject NewObject;
	private uint m_MissionID;
	private SceneManager m_SceneManager;
	private MapPanel m_MapPanel;
	public void Awake()
	{
		UIButton[] buttons = this.Flag.gameObject.GetComponentsInChildren<UIButton>();
		foreach (UIButton button in buttons)
		{
			button.soundOnClick = Global.g_SoundButtonGeneral;
		}
	}
	public void SetPosition(float x, float y)
	{
		// Moves the root of the whole hierarchy, not only this object, and fixes z at -50.
		base.gameObject.transform.root.position = new Vector3(x, y, -50f);
	}
	public uint GetMissionID()
	{
		return this.m_MissionID;
	}
	public void SetMissionID(uint MissionID)
	{
		this.m_MissionID = MissionID;
	}
	public void SetSceneManager(SceneManager Manager)
	{
		this.m_SceneManager = Manager;
	}
	public void SetMapPanel(MapPanel Panel)
	{
		this.m_MapPanel = Panel;
	}
	public void OnPressFlag()
	{
		// FlagClicked decides whether this press counts; if it returns false, g_MissionID stays
		// unchanged.
		if (this.m_MapPanel.FlagClicked(this.m_MissionID))
		{
			Global.g_MissionID = this.m_MissionID;
			(this.m_SceneManager as MapManager).FlagSelectedAnimation();
		}
	}
}
