/*
 * Produces host data for a TV camera origin: its position flattened onto the x-z plane plus its
 * group number.
 */
using UnityEngine;

public class MGITVCamOrigin : MonoBehaviour
{
    [SerializeField] TVCamGroup m_group;
    public NHostData.TVCamOriginData CreateData()
    {
        var d = new NHostData.TVCamOriginData();
        d.swap_pos = new CalmeNo.Point2D(
            transform.position.x, transform.position.z);
        d.tvcam_group = (int)m_group;
        return d;
    }
};
