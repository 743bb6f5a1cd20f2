/*
 * Reports whether a spring geometry is valid, along with its minimum and maximum lengths.
 */
namespace NextChassis
{
    public interface ISpringGeometry
    {
        bool IsValid();

        float GetMinLength();
        float GetMaxLength();
    }
}
