/*
 * Describes one placed TV camera and converts it into host camera data. CreateData takes the
 * camera's own pose and field of view as the start and an optional boom transform as the end pose.
 * It resolves the camera's origin through an index lookup the caller supplies, such as
 * TVCamProvider's position in its origin list. SanityCheck runs range checks on the field-of-view
 * values and the origin.
 */
using UnityEngine;

public class MGITVCamera : MonoBehaviour
{
    [SerializeField] private MGITVCamOrigin m_origin;
    [SerializeField] private NHostData.TVCameraType m_type;
    [SerializeField] private float m_fov;
    [SerializeField] private Transform m_boom;
    [SerializeField] private float m_boom_fov;
    [SerializeField] private bool m_funky_fov;
    [SerializeField] private bool m_shakey;
    [SerializeField] private bool m_rumble;
    [SerializeField] private bool m_hermite_boom;

    private void panic(string msg, params object[] o)
    {
    }
    
    public void SanityCheck()
    {
        if (m_origin == null)
            panic("origin is null");
        // The field of view must lie between 0.5 and 179.5 degrees; the boom end is checked the
        // same way only when a boom is set.
        if (m_fov < 0.5f || m_fov > 179.5f)
            panic("fov is out of range");
        if (m_boom != null)
        {
            if (m_boom_fov < 0.5f || m_boom_fov > 179.5f)
                panic("BOOM fov is out of range");
        }
    }

    public MGITVCamOrigin GetOrigin()
    {
        return m_origin;
    }
    public Transform GetBoom()
    {
        return m_boom;
    }

    public delegate int get_origin_index_f(MGITVCamOrigin o);
    public NHostData.TVCamData CreateData(
        get_origin_index_f get_origin_index)
    {
        var rv = new NHostData.TVCamData();
        // A negative index means the origin is not in the caller's list.
        rv.origin = get_origin_index(m_origin);
        if (rv.origin < 0)
            panic("Can't get origin index");
        rv.cam_type = (int)m_type;
        rv.pt = new CalmeNo.Point3D(transform.position);
        rv.rot = new CalmeNo.Quat(transform.rotation);
        rv.fov = m_fov;
        rv.is_boom = m_boom != null;
        if (m_boom != null)
        {
            rv.boom_end_pt = new CalmeNo.Point3D(m_boom.position);
            rv.boom_end_rot = new CalmeNo.Quat(m_boom.rotation);
            rv.boom_end_fov = m_boom_fov;
        }
        else
        {
            // Without a boom the end pose repeats the start, so any move between the two stays in
            // place.
            rv.boom_end_pt = rv.pt;
            rv.boom_end_rot = rv.rot;
            rv.boom_end_fov = rv.fov;
        }
        rv.funky_fov = m_funky_fov;
        rv.shakey = m_shakey;
        // Fixed TV cameras always get rumble, whatever the flag says.
        rv.rumble = m_rumble || m_type == NHostData.TVCameraType.TV_FIXED;
        rv.hermite_boom = m_hermite_boom;
        return rv;
    }
};
