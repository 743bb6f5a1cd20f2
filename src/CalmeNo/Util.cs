/*
 * Length, direction, cross product and distance helpers for Point2D and Point3D; square roots are
 * taken in double through Math.Sqrt and returned as float.
 */
using System;

namespace CalmeNo
{
    /// <summary>
    /// Vector helpers for the physics' point types.
    /// </summary>
    public static class Util
    {
        public static float Length(Point2D p)
        {
            return (float)Math.Sqrt(p.x * p.x + p.y * p.y);
        }

        public static float Length(Point3D p)
        {
            return (float)Math.Sqrt(p.x * p.x + p.y * p.y + p.z * p.z);
        }

        public static Point2D SetLength(Point2D p, float len)
        {
            float l = Length(p);
            // A zero-length vector has no direction, so it is returned unchanged instead of
            // dividing by zero. For example, (3,4) with len 10 has length 5 and gives (6,8).
            if (l <= 0.0f) return p;
            return new Point2D(p.x * len / l, p.y * len / l);
        }

        public static Point2D Normalize(Point2D p)
        {
            return SetLength(p, 1.0f);
        }

        public static Point3D Normalize(Point3D p)
        {
            float l = Length(p);
            // This uses the same zero-length guard as SetLength, so (0,0,0) comes back as it is.
            if (l <= 0.0f) return p;
            return new Point3D(p.x / l, p.y / l, p.z / l);
        }

        public static Point3D Cross(Point3D a, Point3D b)
        {
            return new Point3D(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        /// <summary>
        /// The right-hand perpendicular of a ground-plane direction.
        /// </summary>
        public static Point2D TurnRight(Point2D p)
        {
            // For example, facing (0,1), which is world +z, gives (1,0), which is world +x.
            return new Point2D(p.y, -p.x);
        }

        public static float DistanceBetweenSqr(Point2D a, Point2D b)
        {
            // This leaves out the square root, for comparisons where only the order of distances
            // matters.
            float dx = a.x - b.x, dy = a.y - b.y;
            return dx * dx + dy * dy;
        }

        public static float DistanceBetween(Point2D a, Point2D b)
        {
            return (float)Math.Sqrt(DistanceBetweenSqr(a, b));
        }
    }
}
