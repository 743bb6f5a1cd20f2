using System.Runtime.InteropServices;
using UnityEngine;

namespace CalmeNo
{
    /// <summary>
    /// Position or direction on the ground plane: x is world x, y is world z.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Point2D
    {
        public float x;
        public float y;

        public Point2D(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Point2D Add(Point2D a, Point2D b)
        {
            return new Point2D(a.x + b.x, a.y + b.y);
        }

        public static Point2D AddScaled(Point2D a, Point2D b, float s)
        {
            return new Point2D(a.x + b.x * s, a.y + b.y * s);
        }

        public Vector2 Convert()
        {
            return new Vector2(x, y);
        }
    }
}
