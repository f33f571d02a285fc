/*
 * Animates a UI hint that swings ±50 units sideways and pulses in size, and hides itself once the
 * stored finger-shown value equals 1. That value is checked at Start and again every frame, so the
 * hint disappears as soon as the value is stored.
 */
using UnityEngine;

public class Finger : MonoBehaviour {
    private float start;

    private void Start() {
        start = Time.time;
        if (GameEngineSingleton<SeasonManager>.Instance.loadValue(SeasonManager.StorageKey.GameModeFingerShownNew) == 1) {
            gameObject.SetActive(false);
        }
    }

    private void Update() {
        RectTransform rectTransform = GetComponent<RectTransform>();
        // Multiplying by 4 gives one full swing about every 1.57 seconds (2π/4).
        float phase = Time.time * 4f;

        // swing left and right
        rectTransform.anchoredPosition = new Vector2(Mathf.Sin(phase) * 50f, rectTransform.anchoredPosition.y);

        // pulse the size
        float scale = Mathf.Clamp(1f + Mathf.Cos(phase) * 0.15f, 0.9f, 1.1f);
        // The raw scale ranges from 0.85 to 1.15, but the clamp caps it to 0.9–1.1. For example,
        // cos = 1 gives 1.15, which is clamped to 1.1.
        rectTransform.localScale = new Vector3(scale, scale, 1f);

        if (GameEngineSingleton<SeasonManager>.Instance.loadValue(SeasonManager.StorageKey.GameModeFingerShownNew) == 1) {
            gameObject.SetActive(false);
        }
    }
}
