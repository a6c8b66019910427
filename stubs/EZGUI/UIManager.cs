// Stand-in for EZ GUI's UIManager (the scene's "UIManager" object), which delivers pointer input
// to the controls. UIManager.instance is the live one; `blockInput` = true refuses taps and new
// presses (Global.SetBlockInput drives it).
//
// Host "finger" (static calls; positions in screen pixels, y up, as Input.mousePosition):
//   UIManager.CanTap(control)  the control's object and all its parents are active, it is enabled
//                              (controlIsEnabled), not hidden (Hide(true)), and input is not blocked
//   UIManager.Tap(control)     if CanTap: PRESS, RELEASE and TAP through the control: its input
//                              delegates get each event; at whenToInvoke (TAP by default) a radio
//                              button/tab takes Value true (a tab brings its panel in), a toggle
//                              moves to its next state, soundOnClick plays and methodToInvoke is
//                              called on scriptWithMethodToInvoke. Returns false if refused.
//   UIManager.Drag(button, from, to)  press at `from`, one frame, drag to `to`, one frame, release
//                              at `to`, one frame (three Engine.Step calls). Returns false if the
//                              press was refused.
//   The steps of a drag, for finer control (run Engine.Step between them):
//   UIManager.Press(control, pos)  if CanTap: Input.mousePosition = pos, PRESS to the delegates
//                              (UIButton.controlState ACTIVE until the release), and a queued
//                              Engine.MouseDown(pos)
//   UIManager.DragTo(pos)      Input.mousePosition = pos, DRAG to the pressed control's delegates,
//                              and a queued Engine.MouseMove(pos) (a MouseDrag in OnGUI)
//   UIManager.Release(pos)     RELEASE to the pressed control's delegates (then TAP if there was
//                              no DragTo since the press) and a queued Engine.MouseUp(pos), which
//                              a script's OnGUI sees as Event.current MouseUp in the frame that
//                              applies it. A control with IsDraggable also does EZ GUI's drop:
//                              a ray from its position along +z (DropMask layers) sends
//                              "OnEZDragDrop" (DROP_SUCCEEDED) to the object hit; if DropHandled
//                              is still false it sends DROP_FAILED to the control's own object and
//                              eases it back to where it was pressed (CancelDragEasing/Duration).
using UnityEngine;

public class UIManager : MonoBehaviour
{
	public bool blockInput;

	static UIManager s_Instance;
	static AutoSpriteControlBase s_Pressed;
	static Vector3 s_PressPosition;
	static bool s_Dragged;

	public static UIManager instance
	{
		get
		{
			if (s_Instance == null) s_Instance = (UIManager)Object.FindObjectOfType(typeof(UIManager));
			return s_Instance;
		}
	}

	void Awake() { s_Instance = this; }

	public static bool CanTap(AutoSpriteControlBase control)
	{
		if (control == null || !control.controlIsEnabled || control.IsHidden()) return false;
		for (Transform t = control.transform; t != null; t = t.parent)
			if (!t.gameObject.active) return false;
		return instance == null || !instance.blockInput;
	}

	public static bool Tap(AutoSpriteControlBase control)
	{
		if (!CanTap(control)) return false;
		Send(control, POINTER_INFO.INPUT_EVENT.PRESS, Input.mousePosition);
		Send(control, POINTER_INFO.INPUT_EVENT.RELEASE, Input.mousePosition);
		Send(control, POINTER_INFO.INPUT_EVENT.TAP, Input.mousePosition);
		return true;
	}

	public static bool Drag(UIButton button, Vector3 from, Vector3 to)
	{
		if (!Press(button, from)) return false;
		Engine.Step();
		DragTo(to);
		Engine.Step();
		Release(to);
		Engine.Step();
		return true;
	}

	public static bool Press(AutoSpriteControlBase control, Vector3 pos)
	{
		if (!CanTap(control)) return false;
		s_Pressed = control;
		s_PressPosition = control.transform.localPosition;
		s_Dragged = false;
		Input.mousePosition = pos;
		Engine.MouseDown(pos);
		UIButton button = control as UIButton;
		if (button != null) button.m_Pressed = true;
		Send(control, POINTER_INFO.INPUT_EVENT.PRESS, pos);
		return true;
	}

	public static void DragTo(Vector3 pos)
	{
		Input.mousePosition = pos;
		Engine.MouseMove(pos);
		if (s_Pressed == null) return;
		s_Dragged = true;
		Send(s_Pressed, POINTER_INFO.INPUT_EVENT.DRAG, pos);
	}

	public static void Release(Vector3 pos)
	{
		Input.mousePosition = pos;
		Engine.MouseUp(pos);
		AutoSpriteControlBase control = s_Pressed;
		s_Pressed = null;
		if (control == null) return;
		UIButton button = control as UIButton;
		if (button != null) button.m_Pressed = false;
		POINTER_INFO ptr = Send(control, POINTER_INFO.INPUT_EVENT.RELEASE, pos);
		if (!s_Dragged) Send(control, POINTER_INFO.INPUT_EVENT.TAP, pos);
		if (control.IsDraggable) Drop(control, ptr);
	}

	static POINTER_INFO Send(AutoSpriteControlBase control, POINTER_INFO.INPUT_EVENT evt, Vector3 pos)
	{
		POINTER_INFO ptr = new POINTER_INFO { evt = evt, targetObj = control, devicePos = pos };
		control.OnInput(ref ptr);
		return ptr;
	}

	static void Drop(AutoSpriteControlBase control, POINTER_INFO ptr)
	{
		control.DropHandled = false;
		RaycastHit hit;
		GameObject target = null;
		if (Physics.Raycast(control.transform.position, Vector3.forward, out hit, 2000f, control.DropMask))
		{
			target = hit.collider.gameObject;
			target.SendMessage("OnEZDragDrop", new EZDragDropParams(EZDragDropEvent.DROP_SUCCEEDED, control, target, ptr));
		}
		if (control.DropHandled || control == null) return;
		control.gameObject.SendMessage("OnEZDragDrop", new EZDragDropParams(EZDragDropEvent.DROP_FAILED, control, target, ptr));
		AnimatePosition.Do(control.gameObject, EZAnimation.ANIM_MODE.To, s_PressPosition,
			EZAnimation.GetInterpolator(control.CancelDragEasing), control.CancelDragDuration, 0f, null, null);
	}
}
