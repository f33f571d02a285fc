/*
 * Moves the camera in one of two modes: easing toward a target transform after TransformTo, or
 * following an object with height and distance offsets after Follow. Each of these calls cancels
 * the other mode, and Reset cancels both and returns to basePos and the starting rotation. In
 * follow mode, movement along an axis stops while a boundary marker is in view. The field of view
 * is reset every frame from the screen's aspect ratio.
 */
using UnityEngine;

public class CameraMove : MonoBehaviour {

	public GameObject follow;
	public GameObject maxLeft;
	public GameObject maxRight;
	public GameObject maxBottom;
	public GameObject maxTop;

	public Transform transformTo;
	private float transformTimer = 0.0f;

	private float shiftX;


	private float camY;
	private float camZ;
	public Vector3 basePos;
	private Quaternion orgRotation;

	void Awake() {
		orgRotation = transform.rotation;
	}

	public void Reset() {
		follow = null;
		transformTo = null;

		transform.position = basePos;
		transform.rotation = orgRotation;
	}

	public void TransformTo(Transform transformToCam) {
		transformTo = transformToCam;
		transformTimer = 0.0f;
		follow = null;
	}

	public void Follow(GameObject go, float shiftXpar, float camHeight, float camDistance ) {
		follow = go;
		shiftX = shiftXpar;
		camY = camHeight;
		camZ = camDistance;

		transformTo = null;

		// Uses the field of view at call time; for example FOV 11.5 raises camY by 1.5.
		float fovAdapt = ( this.GetComponent<Camera>().fieldOfView - 10);
		camY += fovAdapt;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// adapt FOV
		float width = Screen.width;
		float height = Screen.height;
		float ratio = width / height;
		if ( ratio < 1.35f ) { // iPadAir2, iPadMini, 4/3 ...
			GetComponent<Camera>().fieldOfView = 11.5f;
		} else if ( ratio < 1.6f ) { // 16/10
			GetComponent<Camera>().fieldOfView = 11.0f;
		} else { // 16/9 ...
			GetComponent<Camera>().fieldOfView = 10.0f;
		}


		if (transformTo != null) {
			// The lerp factor grows with transformTimer from 0, so the first frame does not move;
			// once 0.05 * transformTimer reaches 1 the position snaps onto the target.
			transform.position = Vector3.Lerp(transform.position, transformTo.position,0.05f*transformTimer);
			transform.rotation = Quaternion.Lerp(transform.rotation, transformTo.rotation,0.04f*transformTimer);
			transformTimer += 0.01f*Game.deltaTimeFactor;
			return;
		}

		Vector3 diff = Vector3.zero;
		if (follow != null) {
			//recalculate position
			float x =follow.transform.position.x;
			float y = follow.transform.position.y;
			if (y < 0)
				y = 0;


			// The target point is 90% of the followed x, camY plus 30% of its height, and camZ
			// plus 60% of its z.
			diff = new Vector3 (x*0.9f,camY+(y*0.3f),camZ+follow.transform.position.z*0.6f) - 
				transform.position;

			diff.x += shiftX;

			Plane[] planes = GeometryUtility.CalculateFrustumPlanes(GetComponent<Camera>());


			// clamping
			if (diff.x < 0 && GeometryUtility.TestPlanesAABB(planes, maxLeft.GetComponent<Renderer>().bounds)) {
				diff.x = 0;

			} else if (diff.x > 0 && GeometryUtility.TestPlanesAABB(planes, maxRight.GetComponent<Renderer>().bounds)) {
				diff.x = 0;
			}
			if (diff.z < 0 && GeometryUtility.TestPlanesAABB(planes, maxBottom.GetComponent<Renderer>().bounds)) {
				diff.z = 0;
			}
			if (diff.z > 0 && GeometryUtility.TestPlanesAABB(planes, maxTop.GetComponent<Renderer>().bounds)) {
				diff.z = 0;
			}
		}

		// Squared offsets below 0.05 are ignored; larger ones close 3.5% of the gap per frame,
		// scaled by Game.deltaTimeFactor.
		if (diff.sqrMagnitude > 0.05f) {
			diff *= 0.035f;
			diff *= Game.deltaTimeFactor;
			transform.position += diff;
		}

	}
}
