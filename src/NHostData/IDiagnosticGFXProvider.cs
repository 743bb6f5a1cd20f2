/*
 * Collects colored triangles and spheres for diagnostic drawing, with the ARGB color packed into
 * one int, and Clear empties them.
 */
namespace NHostData
{
    public interface IDiagnosticGFXProvider
    {
        void AddTriangle(int argb_color, CalmeNo.Point3D a, CalmeNo.Point3D b, CalmeNo.Point3D c);
        void AddSphere(int argb_color, CalmeNo.Point3D center, float rad);
        void Clear();
    }
}
