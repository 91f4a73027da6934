// Stand-in for the Unity engine's game clock and coroutines: the host advances the clock, and each
// coroutine waiting on WaitForSeconds resumes when its time comes.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		private static readonly List<KeyValuePair<float, IEnumerator>> s_waiting = new List<KeyValuePair<float, IEnumerator>>();

		public static float time { get; private set; }

		/// <summary>
		/// Lets seconds of game time pass, resuming each coroutine whose wait ends on the way.
		/// </summary>
		public static void Advance(float seconds)
		{
			float end = time + seconds;
			while (s_waiting.Count > 0 && s_waiting.Min(x => x.Key) <= end)
			{
				KeyValuePair<float, IEnumerator> next = s_waiting.OrderBy(x => x.Key).First();
				s_waiting.Remove(next);
				time = next.Key;
				Step(next.Value);
			}
			time = end;
		}

		internal static void Step(IEnumerator routine)
		{
			if (routine.MoveNext())
			{
				WaitForSeconds wait = routine.Current as WaitForSeconds;
				s_waiting.Add(new KeyValuePair<float, IEnumerator>(time + (wait != null ? wait.m_seconds : 0f), routine));
			}
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float m_seconds;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}
	}
}
