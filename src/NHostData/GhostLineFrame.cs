/*
 * GhostLineFrame pairs two Point3D values, p and v, for one ghost-line sample.
 */
namespace NHostData
{
    public struct GhostLineFrame
    {
        public CalmeNo.Point3D p;
        public CalmeNo.Point3D v;
    }
}
