/*
 * Slides a shared material's texture offset back and forth between 0 and 0.5, holding between
 * slides. Each slide takes scrollTime seconds; the first hold lasts one second and later holds
 * last timeBetweenScroll. The holds count unscaled time, while the slides use Time.deltaTime, so
 * slides freeze when the time scale is 0 but holds keep counting down.
 */
using UnityEngine;

public class Bande : MonoBehaviour {

	public bool scroll;
	public float timeBetweenScroll = 3.0f;

	public float scrollTime = 1.0f;
	private float timeUntilScroll = 1.0f;
		
	public Material material;

	public float offsetY;
	public bool scrollDown;

	// Use this for initialization
	void Start () {
		offsetY = 0;
		// This is the shared material, so the offset changes every renderer that uses it.
		material = GetComponent<MeshRenderer>().sharedMaterial;
		scrollDown = true;
	}

	public void Update() {
		if (!scroll){
			timeUntilScroll -= (Time.unscaledDeltaTime);
			if (timeUntilScroll < 0){
				// The first hold uses timeUntilScroll's start value. Later holds last
				// timeBetweenScroll.
				timeUntilScroll = timeBetweenScroll;
				scroll = true;
			}
		} else {

			if (!scrollDown){
				offsetY -= Time.deltaTime/scrollTime;
				if (offsetY < 0){
					offsetY = 0;
				}
				material.mainTextureOffset = new Vector2(0, offsetY);
				// The exact comparison works because the clamp above sets the offset to exactly 0.
				if (offsetY == 0){
					scrollDown = true;
					scroll = false;
				}
			} else {

				offsetY += Time.deltaTime/scrollTime;
				if (offsetY > 0.5f){
					offsetY = 0.5f;
				}
				material.mainTextureOffset = new Vector2(0, offsetY);
				if (offsetY == 0.5f){
					scrollDown = false;
					scroll = false;
				}

			}

		}
	}

}
