/*
 * Grades AI incidents from None at 0 up to Severe at 4.
 */
namespace PhysType
{
    public enum AIIncidentType
    {
        None,
        PleasantInteraction,
        Mild,
        Moderate,
        Severe
    }
}
