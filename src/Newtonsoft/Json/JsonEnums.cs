/*
 * Declares the setting enums for Newtonsoft.Json serialization: constructor use, default and null
 * values, formatting, member opt-in, missing members, object creation, reference preservation and
 * loops, required members and type names.
 */
using System;

namespace Newtonsoft.Json
{
    public enum ConstructorHandling
    {
        Default = 0,
        AllowNonPublicDefaultConstructor = 1
    }

    /// <summary>
    /// As flags, IgnoreAndPopulate is 3, which combines the bits of Ignore (1) and Populate (2).
    /// </summary>
    [Flags]
    public enum DefaultValueHandling
    {
        Include = 0,
        Ignore = 1,
        Populate = 2,
        IgnoreAndPopulate = 3
    }

    public enum Formatting
    {
        None = 0,
        Indented = 1
    }

    public enum MemberSerialization
    {
        OptOut = 0,
        OptIn = 1
    }

    public enum MissingMemberHandling
    {
        Ignore = 0,
        Error = 1
    }

    public enum NullValueHandling
    {
        Include = 0,
        Ignore = 1
    }

    public enum ObjectCreationHandling
    {
        Auto = 0,
        Reuse = 1,
        Replace = 2
    }

    /// <summary>
    /// All is 3, which is Objects (1) combined with Arrays (2).
    /// </summary>
    [Flags]
    public enum PreserveReferencesHandling
    {
        None = 0,
        Objects = 1,
        Arrays = 2,
        All = 3
    }

    public enum ReferenceLoopHandling
    {
        Error = 0,
        Ignore = 1,
        Serialize = 2
    }

    public enum Required
    {
        Default = 0,
        AllowNull = 1,
        Always = 2
    }

    /// <summary>
    /// All is 3, Objects | Arrays, so it does not include Auto's bit 4; Auto | All gives 7.
    /// </summary>
    [Flags]
    public enum TypeNameHandling
    {
        None = 0,
        Objects = 1,
        Arrays = 2,
        Auto = 4,
        All = 3
    }
}
