// Stand-in for UnityEngine.YieldInstruction, WaitForSeconds and Coroutine (Unity 3).
// Engine resumes a coroutine next frame on null or any plain object, after the simulated time on
// WaitForSeconds, when a yielded Coroutine has ended, when a yielded WWW is done.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal bool m_Done;
		internal object m_Wait;
		internal int m_ResumeFrame;
		internal double m_ResumeTime;
	}
}
