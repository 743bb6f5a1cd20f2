/*
 * Part the character creator builds; Hair is the zero default.
 */
namespace DORNEMEX
{
    public enum CharacterCreatorConstructorType
    {
        Hair,
        Skin,
        Eye,
        Uniform1,
        Uniform2,
        Uniform3,
        Pattern
    }

}
