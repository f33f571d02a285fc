// Stand-in for the Unity engine's events (UnityEngine.Events): listener lists, persistent ones with their call state.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events {

public delegate void UnityAction();
public delegate void UnityAction<T0>(T0 arg0);

public enum UnityEventCallState { Off, RuntimeOnly }

public abstract class UnityEventBase {
	// Persistent listeners are the ones a scene wires (AddPersistentListener, the editor's job in Unity):
	// Instantiate copies them aimed at the copy's objects. Listeners added at run time are not copied.
	// A call may carry the one argument the scene gives it.
	[Serializable] class Call { public object target; public MethodInfo method; public Type type; public UnityEventCallState state; public object[] arguments; }
	List<Call> persistent = new List<Call>();
	static ConditionalWeakTable<UnityEventBase, List<Delegate>> runtime = new ConditionalWeakTable<UnityEventBase, List<Delegate>>();

	public void SetPersistentListenerState(int index, UnityEventCallState state) { persistent[index].state = state; }
	protected void Add(Delegate d) { runtime.GetOrCreateValue(this).Add(d); }
	protected void AddPersistent(Delegate d, params object[] arguments) { persistent.Add(new Call { target = d.Target, method = d.Method, type = d.GetType(), state = UnityEventCallState.RuntimeOnly, arguments = arguments }); }
	protected List<Delegate> Targets() {
		List<Delegate> l = new List<Delegate>();
		foreach (Call c in persistent)
			if (c.state != UnityEventCallState.Off) {
				Delegate d = Delegate.CreateDelegate(c.type, c.target, c.method);
				l.Add(c.arguments.Length == 0 ? d : (UnityAction)(() => d.DynamicInvoke(c.arguments)));
			}
		l.AddRange(runtime.GetOrCreateValue(this));
		return l;
	}
}

[Serializable] public class UnityEvent : UnityEventBase {
	public void AddListener(UnityAction call) { Add(call); }
	public void AddPersistentListener(UnityAction call) { AddPersistent(call); }
	public void AddPersistentListener<T>(UnityAction<T> call, T argument) { AddPersistent(call, argument); }
	public void Invoke() { foreach (UnityAction a in Targets()) a(); }
}

[Serializable] public class UnityEvent<T0> : UnityEventBase {
	public void AddPersistentListener(UnityAction<T0> call) { AddPersistent(call); }
	public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Targets()) a(arg0); }
}
}
