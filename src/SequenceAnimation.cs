using UnityEngine;

/// <summary>
/// A timed sequence (a fade, a title, a flag's effect): it plays for m_Length seconds of game time
/// after Play, and callers wait on IsPlaying.
/// </summary>
public class SequenceAnimation : MonoBehaviour
{
	public float m_Length = 1.0f;

	private bool m_Playing = false;
	private float m_StartTime = 0.0f;

	public void Play()
	{
		m_StartTime = Time.time;
		m_Playing = true;
	}

	public void Stop()
	{
		m_Playing = false;
	}

	public bool IsPlaying()
	{
		if (m_Playing && Time.time - m_StartTime >= m_Length)
		{
			m_Playing = false;
		}
		return m_Playing;
	}
}
