/*
 * A named package that groups its visuals into an enumerable.
 */
using System.Collections.Generic;

namespace Overlay
{
	public interface IVisualPackage
	{
		string GetName();

		IEnumerable<IVisual> GetVisuals();
	}
}
