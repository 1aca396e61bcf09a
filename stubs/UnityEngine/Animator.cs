// Stands in for UnityEngine.Animator: named states with lengths and timed events given by the scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		public float length { get; internal set; }
		public float normalizedTime { get; internal set; }
	}

	public class Animator : Behaviour
	{
		internal class AnimEvent { public string state; public float time; public Action action; }
		Dictionary<string, float> lengths = new Dictionary<string, float>();
		List<AnimEvent> events = new List<AnimEvent>();
		Dictionary<string, bool> bools = new Dictionary<string, bool>();
		HashSet<string> triggers = new HashSet<string>();
		string current;
		float stateTime;
		bool fresh;

		public void AddState(string name, float length) { lengths[name] = length; if (current == null) Play(name); }
		public void AddEvent(string state, float time, Action action) { events.Add(new AnimEvent { state = state, time = time, action = action }); }
		public string CurrentState { get { return current; } }
		public bool isInitialized { get { return isActiveAndEnabled; } }

		public void Play(string stateName) { current = stateName; stateTime = 0; fresh = true; }
		public void SetTrigger(string name) { if (lengths.ContainsKey(name)) Play(name); else triggers.Add(name); }
		public void ResetTrigger(string name) { triggers.Remove(name); }
		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			float len = current != null && lengths.TryGetValue(current, out float l) ? l : 0;
			return new AnimatorStateInfo { length = len, normalizedTime = len > 0 ? stateTime / len : 1 };
		}

		internal void Tick(float dt)
		{
			if (current == null || !isActiveAndEnabled) return;
			string st = current;
			float prev = fresh ? -1 : stateTime;
			if (!fresh) stateTime += dt;
			fresh = false;
			float now = stateTime;
			foreach (AnimEvent e in events.ToArray())
			{
				if (current != st || fresh) break;
				if (e.state == st && e.time > prev + 1e-5f && e.time <= now + 1e-5f)
					try { e.action(); } catch (Exception x) { ConsoleEngine.Report(x); }
			}
		}
	}
}
