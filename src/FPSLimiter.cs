/*
 * Sets the application's target frame rate to 60 in Awake and again in Start.
 */
using UnityEngine;

public class FPSLimiter : MonoBehaviour {
	
	public static bool deterministic = false;
	
	public int desiredFPS;
	
	void Start () {
		Application.targetFrameRate = 60;
	}
	
	void Awake() {
		Start();
	}
	
	void Update () {
	}
}
