using System;

namespace DORNEMEX.Types
{
    /// <summary>
    /// An enum value read from its name. The name must spell one of T's members.
    /// </summary>
    public class EnumString<T> where T : struct
    {
        public readonly T enumVal;

        public EnumString(string name)
        {
            enumVal = (T)Enum.Parse(typeof(T), name);
        }
    }
}
