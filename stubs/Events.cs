// Stand-in for the Unity engine's events (UnityEngine.Events): listener lists, persistent ones with their call state.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events {

public delegate void UnityAction();
public delegate void UnityAction<T0>(T0 arg0);

public enum UnityEventCallState { Off, EditorAndRuntime, RuntimeOnly }

public abstract class UnityEventBase {
	// Persistent listeners are the ones a scene wires (AddPersistentListener, the editor's job in Unity) and
	// are copied with their object; listeners added at run time are not.
	static ConditionalWeakTable<UnityEventBase, List<Delegate>> runtime = new ConditionalWeakTable<UnityEventBase, List<Delegate>>();
	List<Delegate> calls { get { return runtime.GetOrCreateValue(this); } }
	List<Delegate> persistent = new List<Delegate>();
	List<UnityEventCallState> states = new List<UnityEventCallState>();

	public void SetPersistentListenerState(int index, UnityEventCallState state) { states[index] = state; }
	public void RemoveAllListeners() { calls.Clear(); }
	protected void Add(Delegate d) { calls.Add(d); }
	protected void Remove(Delegate d) { calls.Remove(d); }
	protected void AddPersistent(Delegate d) { persistent.Add(d); states.Add(UnityEventCallState.RuntimeOnly); }
	protected List<Delegate> Targets() {
		List<Delegate> l = new List<Delegate>();
		for (int i = 0; i < persistent.Count; i++) if (states[i] != UnityEventCallState.Off) l.Add(persistent[i]);
		l.AddRange(calls);
		return l;
	}
}

[Serializable] public class UnityEvent : UnityEventBase {
	public void AddListener(UnityAction call) { Add(call); }
	public void RemoveListener(UnityAction call) { Remove(call); }
	public void AddPersistentListener(UnityAction call) { AddPersistent(call); }
	public void Invoke() { foreach (UnityAction a in Targets()) a(); }
}

[Serializable] public class UnityEvent<T0> : UnityEventBase {
	public void AddListener(UnityAction<T0> call) { Add(call); }
	public void RemoveListener(UnityAction<T0> call) { Remove(call); }
	public void AddPersistentListener(UnityAction<T0> call) { AddPersistent(call); }
	public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Targets()) a(arg0); }
}
}
