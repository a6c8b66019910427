/*
 * Base component for scene controllers. Init finds the object named "GameManager", takes its
 * GameBase component and registers this manager with it. The virtual panel, transition, loading
 * and speech hooks are left empty for subclasses to override.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SceneManager : MonoBehaviour
{
    protected GameObject m_GameBaseObject;
    protected GameBase m_GameBase;
    protected GamePanelManagerBase[] m_PanelManagers;
    protected bool[] m_ActivePanelManagers;
	
	protected uint m_CurrentState = 0;
	public bool m_PanelReady = false;
	
	protected void Init()
	{
		m_GameBaseObject = GameObject.Find("GameManager");
		// If no "GameManager" object exists, m_GameBase stays null and nothing is registered.
		if ( m_GameBaseObject )
		{
			m_GameBase = m_GameBaseObject.GetComponent<GameBase>();
			m_GameBase.SetSceneManager(this);
		}
	}
	
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	void ProcessTransitions(PanelTransitions TransitionDetail)
	{
		
	}
	
	protected virtual IEnumerator InitPanels()
	{
		yield return 0;
	}
	
	public virtual void PanelTransit(PanelTransitions TransitionDetail)
	{
		
	}
	
	public virtual void GetPanelObject()
	{
	}
	
	public virtual void ShowSceneLoading()
	{
	}
	
	public virtual void FinishSpeech()
	{
		
	}
}
