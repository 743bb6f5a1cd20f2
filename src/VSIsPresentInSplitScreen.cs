/*
 * Marker component holding a single public flag, traverse_children, with no methods of its own.
 */
using UnityEngine;
using DORNEMEX;

public class VSIsPresentInSplitScreen : MonoBehaviour
{
    public bool                    traverse_children;
    
}
