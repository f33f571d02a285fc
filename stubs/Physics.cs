// Stand-in for the Unity engine's physics: plain rigid bodies (gravity, drag, velocity) over the pitch plane y = 0.
using System;

namespace UnityEngine {

public enum ForceMode { Force, Impulse }

public class PhysicMaterial : Object {}

public class Collider : Component {
	public PhysicMaterial material;
}

public class Collision {
	public GameObject gameObject;
	public Collider collider;
}

public class Rigidbody : Component {
	public Vector3 velocity, angularVelocity;
	public bool isKinematic, useGravity = true;
	public float mass = 1f, drag, angularDrag = 0.05f, maxAngularVelocity = 7f;

	public Vector3 position { get { return transform.position; } set { transform.position = value; } }

	// A force acts over one fixed step; an impulse at once. Unit inertia for torque.
	public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { velocity += Change(x, y, z, mode); }
	public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) {
		angularVelocity += Change(x, y, z, mode);
		if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
	}
	Vector3 Change(float x, float y, float z, ForceMode mode) { return new Vector3(x, y, z) / mass * (mode == ForceMode.Force ? Time.fixedDeltaTime : 1f); }

	internal void Step(float dt) {
		if (useGravity) velocity += Physics.gravity * dt;
		velocity *= Math.Max(0f, 1f - drag * dt);
		angularVelocity *= Math.Max(0f, 1f - angularDrag * dt);
		Vector3 p = transform.position + velocity * dt;
		if (p.y < 0 && velocity.y < 0) { p.y = 0; velocity.y = 0; }
		transform.position = p;
		float w = angularVelocity.magnitude;
		if (w > 0) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
	}
}

public static class Physics {
	public static Vector3 gravity = new Vector3(0, -9.81f, 0);

	// One fixed step: every non-kinematic body on an active object moves.
	internal static void Step(float dt) {
		foreach (GameObject go in Engine.AllObjects())
			if (go.activeInHierarchy)
				foreach (Rigidbody r in go.GetComponents<Rigidbody>())
					if (!r.isKinematic) r.Step(dt);
	}

	// The only surface is the pitch, the plane y = 0.
	public static bool Raycast(Ray ray, out RaycastHit hit) {
		float d;
		hit = new RaycastHit();
		if (!new Plane(Vector3.up, Vector3.zero).Raycast(ray, out d)) return false;
		hit.point = ray.GetPoint(d);
		return true;
	}
}
}
