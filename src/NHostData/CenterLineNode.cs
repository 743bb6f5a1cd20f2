/*
 * CenterLineNode is one point on the track center line, together with its width.
 */
namespace NHostData
{
    public struct CenterLineNode
    {
        public CalmeNo.Point2D p;
        public float width;
    }
}
