// Stand-in for EZ GUI's controls and their input types: IUIObject, POINTER_INFO, EZInputDelegate,
// EZDragDropEvent/EZDragDropParams, AutoSpriteControlBase (the shared part: the script and method
// a prefab wires, whenToInvoke, soundOnClick, input delegates, drag-and-drop fields), UIButton,
// UIRadioBtn, UIPanelTab and UIStateToggleBtn. Input reaches them through UIManager's host calls
// (see UIManager.cs).
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public interface IUIObject
{
	GameObject gameObject { get; }
	Transform transform { get; }
	bool DropHandled { get; set; }
}

public struct POINTER_INFO
{
	public enum INPUT_EVENT { PRESS, RELEASE, TAP, DRAG }
	public INPUT_EVENT evt;
	public IUIObject targetObj;
	public Vector3 devicePos;   // screen pixels, y up
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public enum EZDragDropEvent { DROP_SUCCEEDED, DROP_FAILED }

// Sent as the "OnEZDragDrop" message: to the object dropped on (DROP_SUCCEEDED), and to the
// dragged object when no target handled it (DROP_FAILED).
public struct EZDragDropParams
{
	public EZDragDropEvent evt;
	public IUIObject dragObj;
	public GameObject dropTarget;
	public POINTER_INFO ptr;

	public EZDragDropParams(EZDragDropEvent evt, IUIObject dragObj, GameObject dropTarget, POINTER_INFO ptr)
	{
		this.evt = evt; this.dragObj = dragObj; this.dropTarget = dropTarget; this.ptr = ptr;
	}
}

public abstract class AutoSpriteControlBase : SpriteRoot, IUIObject
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public POINTER_INFO.INPUT_EVENT whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;
	public AudioSource soundOnClick;
	public bool controlIsEnabled = true;
	public int DropMask = -1;
	public EZAnimation.EASING_TYPE CancelDragEasing = EZAnimation.EASING_TYPE.Default;
	public float CancelDragDuration = 0.5f;

	List<EZInputDelegate> m_InputDelegates;

	// EZ GUI's own dragging: on release a draggable control sends OnEZDragDrop (see UIManager).
	public bool IsDraggable { get; set; }
	public bool DropHandled { get; set; }
	GameObject IUIObject.gameObject { get { return gameObject; } }
	Transform IUIObject.transform { get { return transform; } }

	// A copy made by Instantiate starts without the original's delegates.
	internal override void OnCloned() { base.OnCloned(); m_InputDelegates = null; }

	public void AddInputDelegate(EZInputDelegate del)
	{
		if (m_InputDelegates == null) m_InputDelegates = new List<EZInputDelegate>();
		m_InputDelegates.Add(del);
	}

	// One pointer event: the input delegates, then at whenToInvoke the control's own change
	// (radio, tab, toggle), its click sound and the wired method.
	internal void OnInput(ref POINTER_INFO ptr)
	{
		ptr.targetObj = this;
		if (m_InputDelegates != null)
			foreach (EZInputDelegate del in m_InputDelegates.ToArray()) del(ref ptr);
		if (ptr.evt != whenToInvoke) return;
		OnTapped();
		if (soundOnClick != null) soundOnClick.Play();
		if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
		{
			MethodInfo m = null;
			for (System.Type t = scriptWithMethodToInvoke.GetType(); m == null && t != null; t = t.BaseType)
				m = t.GetMethod(methodToInvoke, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
			if (m == null) Debug.LogError(name + ": no method " + methodToInvoke + " on " + scriptWithMethodToInvoke.GetType().Name);
			else Engine.Call(scriptWithMethodToInvoke, m, null);
		}
	}

	protected virtual void OnTapped() { }
}

public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE { NORMAL, ACTIVE, DISABLED }
	// ACTIVE while pressed, DISABLED while controlIsEnabled is false.
	public CONTROL_STATE controlState
	{
		get { return !controlIsEnabled ? CONTROL_STATE.DISABLED : m_Pressed ? CONTROL_STATE.ACTIVE : CONTROL_STATE.NORMAL; }
	}
	internal bool m_Pressed;
}

// Radio buttons with the same parent and radioGroup are one group: one of them holds Value true.
public class UIRadioBtn : AutoSpriteControlBase
{
	public int radioGroup;
	public bool defaultValue;
	public AudioSource soundToPlay;
	bool? m_Value;

	public bool Value
	{
		get { return m_Value ?? defaultValue; }
		set
		{
			m_Value = value;
			if (!value || transform.parent == null) return;
			foreach (UIRadioBtn other in transform.parent.GetComponentsInChildren<UIRadioBtn>(true))
				if (other != this && other.transform.parent == transform.parent && other.radioGroup == radioGroup) other.m_Value = false;
		}
	}

	protected override void OnTapped()
	{
		Value = true;
		if (soundToPlay != null) soundToPlay.Play();
	}
}

// A tab: selecting it brings in its panel and dismisses the panels of the other tabs of its group.
public class UIPanelTab : UIRadioBtn
{
	public UIPanel panel;

	protected override void OnTapped()
	{
		base.OnTapped();
		if (transform.parent != null)
			foreach (UIPanelTab other in transform.parent.GetComponentsInChildren<UIPanelTab>(true))
				if (other != this && !other.Value && other.panel != null && other.panel.gameObject.active)
					other.panel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
		if (panel != null) panel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
	}
}

// Each tap moves to the next of its named states.
public class UIStateToggleBtn : AutoSpriteControlBase
{
	public string[] states = { "On", "Off" };
	public int StateNum;

	public string StateName { get { return states.Length == 0 ? "" : states[StateNum % states.Length]; } }

	protected override void OnTapped() { if (states.Length > 0) StateNum = (StateNum + 1) % states.Length; }
}
