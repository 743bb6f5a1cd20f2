/*
 * Frame pairs a rotation Matrix with a Point3D origin to place a coordinate frame.
 */
namespace CalmeNo
{
    public struct Frame
    {
        public Matrix rot;
        public Point3D origin;
    }
}
