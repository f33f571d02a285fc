/*
 * Removes its GameObject immediately on Awake in any run outside the editor, so the object exists
 * only while editing.
 */
using UnityEngine;

public class DestroyIfRuntime : MonoBehaviour {
	void Awake () {
		if (!Application.isEditor) {
			DestroyImmediate(gameObject);
		}
	}
}
