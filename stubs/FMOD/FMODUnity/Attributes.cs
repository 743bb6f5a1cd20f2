// Stand-in for the FMOD integration's inspector attributes that mark a string field as an FMOD
// event path or bank name.
using System;

namespace FMODUnity
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EventRefAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class BankRefAttribute : Attribute
    {
    }
}
