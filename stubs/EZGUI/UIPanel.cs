// Stand-in for EZ GUI's panels: UIPanelManager.SHOW_MODE, UIPanelBase/UIPanel and their transitions
// (EZTransition with animParams). A transition runs for its duration on simulated time
// (IsTransitioning meanwhile); bring-in and show modes activate the panel's object tree first,
// dismiss modes deactivate it at the end (unless deactivateAllOnDismiss is false).
// Prefab paths: transitions[i] in SHOW_MODE order (0 "Bring In Forward", 1 "Bring In Back",
// 2 "Dismiss Forward", 3 "Dismiss Back", 4-7 "Show On Left/Right/Top/Bottom", 8 "Instant Show"),
// e.g. `transitions[0].duration=0.5 transitions[0].animParams[1].type=TranslateFromTo`.
using UnityEngine;

public class UIPanelManager : MonoBehaviour
{
	public enum SHOW_MODE { BringInForward, BringInBack, DismissForward, DismissBack, ShowOnLeft, ShowOnRight, ShowOnTop, ShowOnBottom, INSTANT_SHOW }
}

// One animated element of a transition, applied to the panel's transform over the transition.
public class AnimParams
{
	public enum ANIM_TYPE { None, Translate, TranslateFromTo, RotateFromTo }
	public ANIM_TYPE type;   // Translate: localPosition to vec; TranslateFromTo: vec to vec2; RotateFromTo: euler vec to vec2
	public Vector3 vec;
	public Vector3 vec2;
}

public class EZTransition
{
	public string name = "";
	public float duration = 0.3f;
	public bool dismiss;
	// Two elements ready for a prefab to fill (the card transitions use [0] and [1]).
	public AnimParams[] animParams = { new AnimParams(), new AnimParams() };
}

public class UIPanelBase : MonoBehaviour
{
	public bool deactivateAllOnDismiss = true;
	public EZTransition[] transitions = {
		new EZTransition { name = "Bring In Forward" },
		new EZTransition { name = "Bring In Back" },
		new EZTransition { name = "Dismiss Forward", dismiss = true },
		new EZTransition { name = "Dismiss Back", dismiss = true },
		new EZTransition { name = "Show On Left" },
		new EZTransition { name = "Show On Right" },
		new EZTransition { name = "Show On Top" },
		new EZTransition { name = "Show On Bottom" },
		new EZTransition { name = "Instant Show", duration = 0f },
	};

	TransitionRun m_Running;

	internal override void OnCloned() { base.OnCloned(); m_Running = null; }

	public bool IsTransitioning { get { return m_Running != null && m_Running.running; } }

	public EZTransition GetTransition(string transName)
	{
		foreach (EZTransition t in transitions)
			if (t.name == transName) return t;
		return null;
	}

	public void StartTransition(UIPanelManager.SHOW_MODE mode)
	{
		StartTransition(transitions[(int)mode]);
	}

	public void StartTransition(string transName)
	{
		EZTransition t = GetTransition(transName);
		if (t != null) StartTransition(t);
	}

	void StartTransition(EZTransition t)
	{
		if (m_Running != null) m_Running.Stop();
		if (!t.dismiss && !gameObject.active) gameObject.SetActiveRecursively(true);
		m_Running = new TransitionRun(this, t);
		m_Running.Go(t.duration);
	}

	void TransitionEnded(EZAnimation anim)
	{
		if (anim != m_Running) return;
		m_Running = null;
		if (((TransitionRun)anim).Dismiss && deactivateAllOnDismiss) gameObject.SetActiveRecursively(false);
	}

	class TransitionRun : EZAnimation
	{
		readonly UIPanelBase m_Panel;
		readonly AnimParams.ANIM_TYPE[] m_Types;
		readonly Vector3[] m_From, m_To;
		public readonly bool Dismiss;

		public TransitionRun(UIPanelBase panel, EZTransition t)
		{
			m_Panel = panel;
			Dismiss = t.dismiss;
			// The element values are copied now, so a caller may change them for the next start.
			int n = t.animParams == null ? 0 : t.animParams.Length;
			m_Types = new AnimParams.ANIM_TYPE[n]; m_From = new Vector3[n]; m_To = new Vector3[n];
			for (int i = 0; i < n; i++)
			{
				m_Types[i] = t.animParams[i].type;
				m_From[i] = t.animParams[i].vec;
				m_To[i] = t.animParams[i].type == AnimParams.ANIM_TYPE.Translate ? t.animParams[i].vec : t.animParams[i].vec2;
			}
		}

		public void Go(float duration) { Run(duration, 0f, linear, null, m_Panel.TransitionEnded); }

		protected override bool SubjectGone { get { return m_Panel == null; } }

		protected override void Begin()
		{
			for (int i = 0; i < m_Types.Length; i++)
				if (m_Types[i] == AnimParams.ANIM_TYPE.Translate) m_From[i] = m_Panel.transform.localPosition;
		}

		protected override void Apply(float p)
		{
			Transform tr = m_Panel.transform;
			for (int i = 0; i < m_Types.Length; i++)
			{
				if (m_Types[i] == AnimParams.ANIM_TYPE.RotateFromTo) tr.localRotation = Quaternion.Euler(Lerp(m_From[i], m_To[i], p));
				else if (m_Types[i] != AnimParams.ANIM_TYPE.None) tr.localPosition = Lerp(m_From[i], m_To[i], p);
			}
		}
	}
}

public class UIPanel : UIPanelBase
{
}
