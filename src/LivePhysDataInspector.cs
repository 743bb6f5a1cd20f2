using UnityEngine;

/// <summary>
/// In the editor, holds the physics value collections of the race so they can be looked at
/// while it runs.
/// </summary>
public class LivePhysDataInspector : MonoBehaviour
{
    private CValueFileObjectCollectionProvider m_collections;

    public void Init(CValueFileObjectCollectionProvider collections)
    {
        m_collections = collections;
    }
}
