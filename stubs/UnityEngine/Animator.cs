// Stands in for UnityEngine.Animator: named states with lengths and timed events given by the scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		public float length { get; internal set; }
	}

	public class Animator : Behaviour
	{
		internal class AnimEvent { public string state; public float time; public Action action; }
		Dictionary<string, float> lengths = new Dictionary<string, float>();
		List<AnimEvent> events = new List<AnimEvent>();
		string current;
		float stateTime;
		bool fresh;

		public void AddState(string name, float length) { lengths[name] = length; if (current == null) Play(name); }
		public void AddEvent(string state, float time, Action action) { events.Add(new AnimEvent { state = state, time = time, action = action }); }
		public bool isInitialized { get { return isActiveAndEnabled; } }

		public void Play(string stateName) { current = stateName; stateTime = 0; fresh = true; }
		/// <summary>
		/// Unity sets a trigger parameter for transitions to read, but this stub jumps straight to
		/// the state with that name, if one exists; SetBool below does nothing.
		/// </summary>
		public void SetTrigger(string name) { if (lengths.ContainsKey(name)) Play(name); }
		public void SetBool(string name, bool value) { }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			float len = current != null && lengths.TryGetValue(current, out float l) ? l : 0;
			return new AnimatorStateInfo { length = len };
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
