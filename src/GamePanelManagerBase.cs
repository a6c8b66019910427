/*
 * Base MonoBehaviour for game panels. It holds one UIPanel and a SceneManager, plays the panel's
 * show and dismiss transitions through virtual methods that subclasses can override, and forwards
 * transition requests to the scene manager. It also dims or restores the text sprites under
 * buttons, tabs, radio buttons and toggle buttons. Both fields must be assigned before the
 * transition or transit methods run.
 */
using UnityEngine;

public class GamePanelManagerBase : MonoBehaviour 
{
	//////////////////////////////////////////////////////////////
	// Variable Section

	public UIPanel		myPanel;

	// the scene manager reference
	public SceneManager	mySceneManager;
	
	//////////////////////////////////////////////////////////////
	// Function Section
	
	// Use this for initialization
	void Awake () 
	{
	}
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	void OnGUI()
	{
	}
	

	// some basic panel action
	public virtual void	Init()
	{
	}
	
	public virtual void DismissBack()
	{
		// Each of the four transition methods only starts the matching SHOW_MODE on myPanel.
		myPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
	}
	
	public virtual void DismissForward()
	{
		myPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
	}
	
	public virtual void BringInForward()
	{
		myPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
	}
	
	public virtual void BringInBack()
	{
		myPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInBack);
	}
	
	public virtual void Reset()
	{
	}

	public virtual void DeleteAllPanel()
	{
		// Destroy on a component removes just the UIPanel component, so its game object stays in
		// the scene.
		Object.Destroy(myPanel);
	}
    //Function help message to the scene manager
    public void SendPanelTransit(PanelTransitions TransitionDetail)
	{
		// Passes the request on unchanged, so mySceneManager decides how the transition happens.
		mySceneManager.PanelTransit(TransitionDetail);
	}
	
	public void SetBtnTextColorToGray(UIButton BtnObj)
	{
		// Inactive buttons are skipped, so their sprites keep whatever color they last had.
		if(BtnObj.gameObject.active==true)
		{
			PackedSprite[] BtnFonts = BtnObj.GetComponentsInChildren<PackedSprite>();
			for(int i=0; i<BtnFonts.Length; i++)
			{
				if(BtnFonts[i] != null)
				{
					// Sprites turn half gray while the button is in the ACTIVE control state. Any
					// other state sets them back to white, and SetColor is skipped when a sprite
					// is already white.
					if(BtnObj.controlState == UIButton.CONTROL_STATE.ACTIVE)
					{
					    // the color for the sprite that should be dim.. sorry not always gray
						BtnFonts[i].SetColor(new Color(0.5f, 0.5f, 0.5f, 1.0f));
					}
					else if(BtnFonts[i].color != Color.white)
					{
					    BtnFonts[i].SetColor(Color.white);
					}
				}
			}	
		}
	}
	
	public void SetBtnTextColorToGray(UIPanelTab BtnObj, bool valueToGray)
	{
		if(BtnObj.gameObject.active==true)
		{
			PackedSprite[] BtnFonts = BtnObj.GetComponentsInChildren<PackedSprite>();
			for(int i=0; i<BtnFonts.Length; i++)
			{
				if(BtnFonts[i] != null)
				{
					// Example: with valueToGray true, a tab whose Value is true is dimmed and a
					// tab whose Value is false is whitened.
					if(BtnObj.Value == valueToGray)
					{
						BtnFonts[i].SetColor(new Color(0.5f, 0.5f, 0.5f, 1.0f));
					}
					else if(BtnFonts[i].color != Color.white)
					{
						 BtnFonts[i].SetColor(Color.white);
					}
				}
			}	
		}
	}
	
	public void SetBtnTextColorToGray(UIRadioBtn BtnObj, bool valueToGray)
	{
		if(BtnObj.gameObject.active==true)
		{
			PackedSprite[] BtnFonts = BtnObj.GetComponentsInChildren<PackedSprite>();
			for(int i=0; i<BtnFonts.Length; i++)
			{
				if(BtnFonts[i] != null)
				{
					// Same rule as the tab overload, applied to the radio button's Value.
					if(BtnObj.Value == valueToGray)
					{
						BtnFonts[i].SetColor(new Color(0.5f, 0.5f, 0.5f, 1.0f));
					}
					else if(BtnFonts[i].color != Color.white)
					{
						 BtnFonts[i].SetColor(Color.white);
					}
				}
			}	
		}
	}
	
	public void SetBtnTextColorToGray(UIStateToggleBtn BtnObj, string stateToGray)
	{
		if(BtnObj.gameObject.active==true)
		{
			PackedSprite[] BtnFonts = BtnObj.GetComponentsInChildren<PackedSprite>();
			for(int i=0; i<BtnFonts.Length; i++)
			{
				if(BtnFonts[i] != null)
				{
					// The state name must match stateToGray exactly, case included, to dim.
					if(BtnObj.StateName == stateToGray)
					{
						BtnFonts[i].SetColor(new Color(0.5f, 0.5f, 0.5f, 1.0f));
					}
					else if(BtnFonts[i].color != Color.white)
					{
						 BtnFonts[i].SetColor(Color.white);
					}
				}
			}	
		}
	}
	
	public void SetBtnTextHide(UIButton BtnObj, bool isHide)
	{
		// Only the first PackedSprite found under the control is hidden, then the control itself.
		if(BtnObj.GetComponentInChildren<PackedSprite>()!=null)
			BtnObj.GetComponentInChildren<PackedSprite>().Hide(isHide);
		BtnObj.Hide(isHide);
	}
	public void SetBtnTextHide(UIPanelTab BtnObj, bool isHide)
	{
		if(BtnObj.GetComponentInChildren<PackedSprite>()!=null)
			BtnObj.GetComponentInChildren<PackedSprite>().Hide(isHide);
		BtnObj.Hide(isHide);
	}
}
