/*
 * Segment2D is a 2D line segment given by its endpoints a and b.
 */
namespace CalmeNo
{
    public struct Segment2D
    {
        public Point2D a;
        public Point2D b;
    }
}
