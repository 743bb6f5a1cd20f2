/*
 * Declares helper delegates for creating values and for calling methods with a target and an
 * argument array. It also declares wrapped collection, dictionary and list interfaces that expose
 * the object they wrap.
 */
using System.Collections;

namespace Newtonsoft.Json.Utilities
{
    internal delegate T Creator<T>();

    /// <summary>
    /// D1 takes no arguments and returns object.
    /// </summary>
    public delegate object D1();

    internal interface IWrappedCollection : IList, ICollection, IEnumerable
    {
        object UnderlyingCollection { get; }
    }

    internal interface IWrappedDictionary : IDictionary, ICollection, IEnumerable
    {
        object UnderlyingDictionary { get; }
    }

    internal interface IWrappedList : IList, ICollection, IEnumerable
    {
        object UnderlyingList { get; }
    }

    internal delegate TResult MethodCall<T, TResult>(T target, params object[] args);
}
