/*
 * Inspector-set component that tags its object with a physics surface type, which can be read and
 * replaced at runtime.
 */
using UnityEngine;

public class DORNEMEXSurfaceType: MonoBehaviour
{
    [SerializeField]
    private PhysType.SurfaceType m_surface_type;
    private void Awake()
    {
    }
    public PhysType.SurfaceType GetSurfaceType()
    {
        return m_surface_type;
    }
    public void SetSurfaceType(PhysType.SurfaceType t)
    {
        m_surface_type = t;
    }
}
