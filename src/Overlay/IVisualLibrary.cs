/*
 * Finds visual packages by name and enumerates the packages.
 */
using System.Collections.Generic;

namespace Overlay
{
    public interface IVisualLibrary
    {
        IVisualPackage this[string name] { get; }
        IEnumerator<IVisualPackage> GetEnumerator();
    }
}
