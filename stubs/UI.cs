// Stand-in for the Unity engine's UI (Canvas, CanvasGroup, UnityEngine.UI): plain state and button presses, no drawing.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine {

public enum TextAnchor { MiddleCenter }

public class Canvas : Behaviour {
	public float scaleFactor = 1f;
}

public class CanvasGroup : Behaviour {
	public float alpha = 1f;
	public bool interactable = true;
}
}

namespace UnityEngine.UI {

public class Graphic : MonoBehaviour {
	public Color color = Color.white;
}

public class Text : Graphic {
	public string text = "";
	public TextAnchor alignment;
}

public class Image : Graphic {
	public Sprite sprite;
	public Sprite overrideSprite;
}

public struct Navigation {
	public Selectable selectOnDown, selectOnRight;
}

public class Selectable : MonoBehaviour {
	public bool interactable = true;
	public Navigation navigation;
	public Image image { get { return GetComponent<Image>(); } }

	// Unity's rule: interactable, and every CanvasGroup above allows interaction.
	protected bool IsInteractable() {
		for (Transform t = transform; t != null; t = t.parent) {
			CanvasGroup g = t.GetComponent<CanvasGroup>();
			if (g != null && !g.interactable) return false;
		}
		return interactable;
	}
}

public class Button : Selectable, ISubmitHandler {
	[System.Serializable] public class ButtonClickedEvent : UnityEvent {}
	public ButtonClickedEvent onClick = new ButtonClickedEvent();

	public void OnSubmit(BaseEventData eventData) {
		if (enabled && gameObject.activeInHierarchy && IsInteractable()) onClick.Invoke();
	}
}

public class Slider : Selectable {
	public float maxValue = 1f;
	float value_;
	public UnityEvent<float> onValueChanged = new UnityEvent<float>();
	public float value {
		get { return value_; }
		set { float v = Mathf.Clamp(value, 0f, maxValue); if (v == value_) return; value_ = v; onValueChanged.Invoke(v); }
	}
}

public class InputField : Selectable {
	public string text = "";
	public UnityEvent<string> onEndEdit = new UnityEvent<string>();
}

public class LayoutElement : MonoBehaviour {
	public float minHeight = -1f, preferredHeight = -1f;
}
}
