// Stand-in for the Unity engine's Animator: states, triggers, events and behaviours run from controller data, no skinning.
using System.Collections.Generic;

namespace UnityEngine {

public class RuntimeAnimatorController : Object {
	public List<AnimatorStateData> states = new List<AnimatorStateData>();   // first = default state
	public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
}

public class AnimatorStateData { public string name; public float length; public bool loop; public string exitState;
	public List<AnimationEvent> events = new List<AnimationEvent>(); }

public class AnimationEvent { public float time; public string functionName; }

public class Avatar : Object {}

public class StateMachineBehaviour : ScriptableObject {
	public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) {}
}

public struct AnimatorStateInfo {
	internal string name;
	public bool IsName(string name) { return this.name == name; }
}

public class Animator : Behaviour {
	public Avatar avatar;
	public RuntimeAnimatorController runtimeAnimatorController;

	// Play state of this animator; a copy made by Instantiate (other owner) starts afresh.
	class Run {
		public Animator owner; public AnimatorStateData state; public float time;
		public HashSet<string> triggers = new HashSet<string>();
		public Dictionary<string, object> parameters = new Dictionary<string, object>();
	}
	Run run;
	Run R { get { if (run == null || run.owner != this) run = new Run { owner = this }; return run; } }

	/// <summary>
	/// A trigger that names a state switches straight to that state in this stub; in Unity a
	/// trigger is a parameter that only transitions act on.
	/// </summary>
	public void SetTrigger(string name) { if (!Go(name)) R.triggers.Add(name); }
	public void ResetTrigger(string name) { R.triggers.Remove(name); }
	/// <summary>
	/// Integer and bool parameters are stored but never read in this stub, unlike Unity, where
	/// transition conditions use them.
	/// </summary>
	public void SetInteger(string name, int value) { R.parameters[name] = value; }
	public void SetBool(string name, bool value) { R.parameters[name] = value; }
	/// <summary>
	/// The layer argument is ignored here.
	/// </summary>
	public void Play(string stateName, int layer) { Go(stateName); }
	public void Rebind() { R.state = null; }
	public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) {
		return new AnimatorStateInfo { name = R.state == null ? null : R.state.name };
	}

	bool Go(string name) {
		AnimatorStateData s = Find(name);
		if (s == null) return false;
		R.triggers.Remove(name);
		if (R.state != s) Enter(s);
		return true;
	}

	AnimatorStateData Find(string name) {
		if (runtimeAnimatorController == null) return null;
		return runtimeAnimatorController.states.Find(s => s.name == name);
	}

	// The default state is the entry of the state machine: entering it runs the behaviours.
	void Enter(AnimatorStateData s) {
		R.state = s; R.time = 0f;
		if (s == runtimeAnimatorController.states[0])
			foreach (StateMachineBehaviour b in runtimeAnimatorController.behaviours) b.OnStateMachineEnter(this, 0);
	}

	void Step(float dt) {
		if (R.state == null) {
			if (runtimeAnimatorController == null || runtimeAnimatorController.states.Count == 0) return;
			Enter(runtimeAnimatorController.states[0]);
		}
		AnimatorStateData s = R.state;
		float t0 = R.time, t1 = t0 + dt;
		R.time = t1;
		if (s.loop && s.length > 0) { t0 %= s.length; t1 %= s.length; }
		foreach (AnimationEvent e in s.events)
			if (t1 >= t0 ? e.time >= t0 && e.time < t1 : e.time >= t0 || e.time < t1) gameObject.SendMessage(e.functionName);
		if (R.state == s && !s.loop && R.time >= s.length && s.exitState != null) {
			AnimatorStateData x = Find(s.exitState);
			if (x != null) Enter(x);
		}
	}

	internal static void StepAll(float dt) {
		foreach (GameObject go in Engine.AllObjects())
			if (go.activeInHierarchy)
				foreach (Animator a in go.GetComponents<Animator>())
					if (a.enabled) a.Step(dt);
	}
}
}
