using UnityEngine;

// A line that designates the start and finish points of a track.
public class MGISFLine : MonoBehaviour
{
	//These points are stored in object space and tweaked via the editor.
	//The getters return world-space points.
    [SerializeField]
	Vector3 m_a;
    [SerializeField]
	Vector3 m_b;
    public Vector3 GetA()
    {
		// TransformPoint applies the object's position, rotation and scale.
		return transform.TransformPoint(m_a);
    }
    public Vector3 GetB()
    {
		return transform.TransformPoint(m_b);
    }
}
