/*
 * Matrix stores a 3x3 basis as three Point3D axis vectors: x, y and z.
 */
namespace CalmeNo
{
    public struct Matrix
    {
        public Point3D basis_x;
        public Point3D basis_y;
        public Point3D basis_z;
    }
}
