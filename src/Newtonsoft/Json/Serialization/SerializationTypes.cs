/*
 * Declares how serialization finds a JsonContract for a Type, how member values are read and
 * written on a target object, and a delegate that builds objects from arguments.
 */
using System;

namespace Newtonsoft.Json.Serialization
{
    public interface IContractResolver
    {
        JsonContract ResolveContract(Type type);
    }

    internal interface IMetadataTypeAttribute
    {
        Type MetadataClassType { get; }
    }

    public interface IValueProvider
    {
        void SetValue(object target, object value);
        object GetValue(object target);
    }

    /// <summary>
    /// ObjectConstructor takes its arguments as params object[] and returns object rather than T.
    /// </summary>
    public delegate object ObjectConstructor<T>(params object[] args);
}
