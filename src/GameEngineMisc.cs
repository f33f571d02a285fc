using UnityEngine;

public static class GameEngineMisc
{
	/// <summary>
	/// Destroys every child of parent. detach takes them out of the hierarchy at once, so new
	/// children can be added in the same frame; immediate destroys them at once.
	/// </summary>
	public static void DestroyChildGameObjects(Transform parent, bool detach, bool immediate = false)
	{
		for(int i = parent.childCount - 1; i >= 0; i--)
		{
			GameObject child = parent.GetChild(i).gameObject;
			if(detach)
			{
				child.transform.SetParent(null, false);
			}
			if(immediate)
			{
				Object.DestroyImmediate(child);
			}
			else
			{
				Object.Destroy(child);
			}
		}
	}

	// Puts the sprite's image on the material.
	public static void SpriteFromAtlasToMaterial(Sprite sprite, Material material)
	{
		material.mainTexture = sprite.texture;
	}
}
