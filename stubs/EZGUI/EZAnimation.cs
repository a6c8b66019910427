// Stand-in for EZ GUI's animation classes (EZAnimation, AnimatePosition, FadeAudio) and the object
// that runs them: every running animation advances once a frame on the engine's simulated time
// (Time.deltaTime), through a hidden "EZAnimator" object made on first use.
using System.Collections.Generic;
using UnityEngine;

public abstract class EZAnimation
{
	public enum ANIM_MODE { To }
	public enum EASING_TYPE { Default, Linear }
	// Penner form: value at `time` of a change from `start` by `delta` over `duration`.
	public delegate float Interpolator(float time, float start, float delta, float duration);
	public delegate void CompletionDelegate(EZAnimation anim);

	public static float linear(float time, float start, float delta, float duration) { return delta * time / duration + start; }
	static float quadraticOut(float t, float b, float c, float d) { t /= d; return -c * t * (t - 2) + b; }

	public static Interpolator GetInterpolator(EASING_TYPE type)
	{
		return type == EASING_TYPE.Linear ? (Interpolator)linear : quadraticOut;
	}

	static readonly List<EZAnimation> s_Running = new List<EZAnimation>();
	static EZAnimator s_Driver;

	float m_Duration, m_Delay, m_Time;
	bool m_Begun;
	Interpolator m_Interp;
	CompletionDelegate m_StartDel, m_EndDel;

	public bool running { get; private set; }

	protected abstract bool SubjectGone { get; }
	protected abstract void Begin();
	protected abstract void Apply(float progress);

	// Starts the animation; one with no delay begins at once, and one with no duration ends at once.
	protected void Run(float duration, float delay, Interpolator interp, CompletionDelegate startDel, CompletionDelegate endDel)
	{
		if (s_Driver == null)
		{
			s_Running.Clear();
			GameObject driver = new GameObject("EZAnimator");
			Object.DontDestroyOnLoad(driver);
			s_Driver = driver.AddComponent<EZAnimator>();
		}
		m_Duration = duration; m_Delay = delay; m_Interp = interp ?? linear;
		m_StartDel = startDel; m_EndDel = endDel;
		if (SubjectGone) return;
		running = true;
		s_Running.Add(this);
		Step(0f);
	}

	public void Stop()
	{
		running = false;
		s_Running.Remove(this);
	}

	void Step(float dt)
	{
		m_Time += dt;
		if (m_Time < m_Delay) return;
		if (!m_Begun)
		{
			m_Begun = true;
			Begin();
			if (m_StartDel != null) m_StartDel(this);
		}
		float t = m_Time - m_Delay;
		if (t >= m_Duration)
		{
			Apply(1f);
			Stop();
			if (m_EndDel != null) m_EndDel(this);
			return;
		}
		Apply(m_Interp(t, 0f, 1f, m_Duration));
	}

	internal static void Tick(float dt)
	{
		foreach (EZAnimation anim in s_Running.ToArray())
		{
			if (!anim.running) continue;
			if (anim.SubjectGone) anim.Stop();
			else anim.Step(dt);
		}
	}

	protected static Vector3 Lerp(Vector3 a, Vector3 b, float p) { return a + (b - a) * p; }
}

// The hidden object whose Update advances every running EZAnimation.
public class EZAnimator : MonoBehaviour
{
	void Update() { EZAnimation.Tick(Time.deltaTime); }
}

// Moves an object's localPosition to a destination.
public class AnimatePosition : EZAnimation
{
	GameObject m_Subject;
	Vector3 m_From, m_To;

	protected override bool SubjectGone { get { return m_Subject == null; } }
	protected override void Begin() { m_From = m_Subject.transform.localPosition; }
	protected override void Apply(float p) { m_Subject.transform.localPosition = Lerp(m_From, m_To, p); }

	public static AnimatePosition Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		AnimatePosition anim = new AnimatePosition();
		anim.m_Subject = sub;
		anim.m_To = dest;
		anim.Run(dur, delay, interp, startDel, del);
		return anim;
	}
}

// Fades an AudioSource's volume to a destination.
public class FadeAudio : EZAnimation
{
	AudioSource m_Subject;
	float m_From, m_To;

	protected override bool SubjectGone { get { return m_Subject == null; } }
	protected override void Begin() { m_From = m_Subject.volume; }
	protected override void Apply(float p) { m_Subject.volume = m_From + (m_To - m_From) * p; }

	// The last three arguments may be left out (MissionPanel calls it with five).
	public static FadeAudio Do(AudioSource audio, ANIM_MODE mode, float dest, Interpolator interp, float dur, float delay = 0f, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		FadeAudio anim = new FadeAudio();
		anim.m_Subject = audio;
		anim.m_To = dest;
		anim.Run(dur, delay, interp, startDel, del);
		return anim;
	}
}
