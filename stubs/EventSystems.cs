// Stand-in for the Unity engine's event system (UnityEngine.EventSystems): selection and handler calls, no raycasting.
namespace UnityEngine.EventSystems {

public interface IEventSystemHandler {}
public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
public interface IBeginDragHandler : IEventSystemHandler {}
public interface IDragHandler : IEventSystemHandler {}
public interface IEndDragHandler : IEventSystemHandler {}

public class BaseEventData {
	public BaseEventData(EventSystem eventSystem) {}
}

public class PointerEventData : BaseEventData {
	public Vector2 position;
	public PointerEventData(EventSystem eventSystem) : base(eventSystem) {}
}

public class EventSystem : MonoBehaviour {
	public static EventSystem current;
	public GameObject currentSelectedGameObject { get; private set; }

	/// <summary>
	/// This stub only stores the object, while Unity also sends deselect to the previous selection
	/// and select to the new one.
	/// </summary>
	public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

	void OnEnable() { if (current == null) current = this; }
	void OnDisable() { if (current == this) current = null; }
}

public static class ExecuteEvents {
	public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

	public static EventFunction<ISubmitHandler> submitHandler = (h, d) => h.OnSubmit(d);

	// Calls the handlers of type T among the target's components (behaviours only while enabled).
	public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler {
		bool any = false;
		foreach (Component c in target.GetComponents<Component>())
			if (c is T && (!(c is Behaviour) || ((Behaviour)c).enabled)) { functor((T)(object)c, eventData); any = true; }
		return any;
	}
}
}
