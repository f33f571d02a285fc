using UnityEngine;

public class FlagWave : MonoBehaviour {
	public int startAngle;

	Vector3 org;
	float start;
	float ang;

	// Use this for initialization
	void Start () {
		org = transform.localRotation.eulerAngles;
		// Degrees to radians.
		start = startAngle * Mathf.Deg2Rad;
	}
	
	// Update is called once per frame
	void Update () {
		// Unscaled time keeps flags waving while the game is paused.
		ang += Time.unscaledDeltaTime*8;
		// Adds a swing of 0 to 2 degrees around the initial z angle.
		transform.localRotation = Quaternion.Euler(org.x,org.y,org.z+Mathf.Sin(start+ang)*1.0f +1.0f);
	}
}
