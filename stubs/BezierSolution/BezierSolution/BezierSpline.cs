// Stand-in for the BezierSolution package's spline component. The game only holds a reference to
// one (TrackExtrusion.spline_object) and calls none of its members.
using UnityEngine;

namespace BezierSolution
{
    public class BezierSpline : MonoBehaviour
    {
    }
}
