// Stand-in for the Unity engine's rendering (camera, renderers, materials, sprites, textures, particles): plain state, no drawing.
using System;

namespace UnityEngine {

public class Camera : Behaviour {
	public float fieldOfView = 60f;
	internal float nearClipPlane = 0.3f, farClipPlane = 1000f;
	internal float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

	// A ray from the camera's position through the screen point (pixels, origin bottom left).
	public Ray ScreenPointToRay(Vector3 p) {
		float h = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		float sx = (2f * p.x / Screen.width - 1f) * h * aspect, sy = (2f * p.y / Screen.height - 1f) * h;
		return new Ray(transform.position, transform.rotation * new Vector3(sx, sy, 1f));
	}
}

public class Texture2D : Object {}

public class Material : Object {
	public Color color = Color.white;
	public Texture2D mainTexture;
	public Vector2 mainTextureOffset;
	public Material() {}
	public Material(Material source) { name = source.name + " (Instance)"; color = source.color; mainTexture = source.mainTexture; mainTextureOffset = source.mainTextureOffset; }
}

public class Sprite : Object {
	public Texture2D texture;
	public Rect rect;
	public Vector2 pivot = new Vector2(0.5f, 0.5f);
	// 100 pixels per unit, as Unity's default.
	public Bounds bounds { get { Vector3 s = new Vector3(rect.width, rect.height, 0) / 100f; return new Bounds(new Vector3((0.5f - pivot.x) * s.x, (0.5f - pivot.y) * s.y, 0), s); } }
	public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, pivot = pivot }; }
}

public class Renderer : Component {
	public bool enabled = true;
	public int sortingOrder;
	public Material[] sharedMaterials = { new Material() };
	class Owner { public Renderer by; }   // not remapped by Instantiate, so a copy makes its own instances
	Owner owner;

	public Material sharedMaterial { get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; } }
	// Reading material(s) gives this renderer its own copies the first time, as Unity does.
	public Material[] materials {
		get {
			if (owner == null || owner.by != this) { sharedMaterials = Array.ConvertAll(sharedMaterials, m => m == null ? null : new Material(m)); owner = new Owner { by = this }; }
			return sharedMaterials;
		}
	}
	public Material material { get { return materials[0]; } set { sharedMaterials = new Material[] { value }; owner = null; } }
	// No mesh here: a unit cube at the object, scaled by it.
	public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
}

public class MeshRenderer : Renderer {}
public class SkinnedMeshRenderer : Renderer {}
public class TrailRenderer : Renderer {}

public class SpriteRenderer : Renderer {
	public Sprite sprite;
	public Color color = Color.white;
}

public class ParticleSystem : Component {
	public void Play() {}
}
}
