/*
 * Maps world positions onto a track map sprite through a stored 2D affine matrix.
 */
using UnityEngine;

[System.Serializable]
public class TrackMapData : ScriptableObject
{
	[System.Serializable]
	public class Matrix2D
	{
		public float[] Elements;
		
		public Vector2 Transform(Vector2 v)
		{
			Vector2 o;
			// Elements holds a 2x3 affine matrix column by column, so {2,0,0,2,10,5} maps (1,3) to
			// (12,11).
			o.x = Elements[0] * v.x + Elements[2] * v.y + Elements[4];
			o.y = Elements[1] * v.x + Elements[3] * v.y + Elements[5];
			return o;
		}

		public bool IsValid()
		{
			return ((Elements != null) && (Elements.Length == 6));
		}
	}

	[HideInInspector]
	[SerializeField]
    Matrix2D world_to_uv_mtx;

    [SerializeField]
    Sprite sprite;

	public bool IsValid()
	{
		return sprite != null
			&& world_to_uv_mtx != null && world_to_uv_mtx.IsValid();
	}

	public Vector2 TransformWorldSpaceToTexel(Vector3 v)
	{
		// Invalid data yields (0,0), which looks the same as a real origin. Only world x and z are
		// used.
		if (!IsValid()) { return Vector2.zero; }

		return world_to_uv_mtx.Transform(new Vector2(v.x, v.z));
	}

    public Sprite GetSprite() { return sprite; }
}
