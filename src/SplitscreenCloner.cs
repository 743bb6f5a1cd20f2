/*
 * Builds one cloned visual library per splitscreen viewport from a source library. For each
 * viewport, top-level visuals in the named packages are cloned and their hierarchies marked with
 * the viewport index. Nested visuals are not cloned on their own: they are found afterwards inside
 * the clone of their topmost visual ancestor by replaying a route of sibling indices recorded in
 * the source hierarchy.
 */
using UnityEngine;

using Overlay;

using System.Collections.Generic;

public class SplitscreenCloner
{
	/// <summary>
	/// Holds a nested visual and the source package that lists it, so it can be added to that
	/// package's clone once every top-level visual has been cloned.
	/// </summary>
	struct missing_child_info
	{
		public IVisual v;
		public IVisualPackage pkg;

		public missing_child_info(IVisual v, IVisualPackage pkg)
		{
			this.v = v;
			this.pkg = pkg;
		}
	}

	/// <summary>
	/// Walks g and all its descendants depth-first, giving every object's IVisualRequiringViewport
	/// the viewport index; the split-screen notification is sent for any viewport count other than
	/// one.
	/// </summary>
	static void
	find_all_visuals_requiring_viewport_and_mark(
		GameObject g,
		int viewport_idx,
		int viewport_cnt)
	{
		var vp = g.GetComponent<IVisualRequiringViewport>();
		if (vp != null)
		{
			vp.SetViewportIndex(viewport_idx);
		}
		if (viewport_cnt != 1)
		{
			var cm = g.GetComponent<IVisualNotifyClonedForSplitscreen>();
			if (cm != null)
			{
				cm.OnClonedForSplitscreen();
			}
		}
		var t = g.transform;
		for (int i = 0; i < t.childCount; i++)
		{
			find_all_visuals_requiring_viewport_and_mark(
				t.GetChild(i).gameObject, viewport_idx, viewport_cnt);
		}
	}

	static void
	mark_visual_for_viewport(IVisual v, int viewport_idx, int viewport_cnt)
	{
		find_all_visuals_requiring_viewport_and_mark(
			(v as MonoBehaviour).gameObject,
			viewport_idx, viewport_cnt);
	}
	
	static IVisual get_visual_parent(IVisual v)
	{
		var t = (v as MonoBehaviour).transform.parent;
		while (t != null)
		{
			var q = t.gameObject.GetComponent<IVisual>();
			if (q != null)
			{
				return q;
			}
			t = t.parent;
		}
		return null;
	}

	/// <summary>
	/// Appends the sibling indices from v upward, stopping below the topmost ancestor that has an
	/// IVisual, and returns that ancestor. Example: v is child 2 of A, A is child 0 of visual P,
	/// and nothing above P is a visual; route becomes [2, 0] and P is returned. With no visual
	/// ancestor, route is emptied and null is returned.
	/// </summary>
	static IVisual get_topmost_visual_parent(List<int> route, IVisual v)
	{
		var t = (v as MonoBehaviour).transform;
		var mark = 0;
		IVisual ret = null;
		while (true)
		{
			route.Add(t.GetSiblingIndex());
			t = t.parent;
			if (t == null)
			{
				route.RemoveRange(mark, route.Count - mark);
				break;
			}
			var q = t.gameObject.GetComponent<IVisual>();
			if (q != null)
			{
				// A visual found further up replaces the previous one, so the topmost ancestor
				// wins.
				mark = route.Count;
				ret = q;
			}
		}
		return ret;
	}

	static IVisualLibrary clone_packages(
		IVisualLibrary src_vl,
		IEnumerator<string> packages_to_clone,
		int viewport_idx,
		int viewport_cnt)
	{
		VisualFactory.Library new_vl = new VisualFactory.Library();
		var missing_child_infos = new List<missing_child_info>();
		var lu = new Dictionary<IVisual, IVisual>();
		while (packages_to_clone.MoveNext())
		{
			var pkg_name_to_clone = packages_to_clone.Current;
			var pkg_to_clone = src_vl[pkg_name_to_clone];
			var new_pkg = new VisualFactory.Package(pkg_name_to_clone);
			var it = pkg_to_clone.GetVisuals().GetEnumerator();
			while (it.MoveNext())
			{
				var e = it.Current;
				if (get_visual_parent(e) != null)
				{
					missing_child_infos.Add(
						new missing_child_info(e, pkg_to_clone));
				}
				else
				{
					// A visual listed in several packages is cloned only once, and that same clone
					// is added to each package.
					if (!lu.ContainsKey(e))
					{
						lu[e] = e.CloneForSplitscreen(viewport_idx, viewport_cnt);
						mark_visual_for_viewport(lu[e], viewport_idx, viewport_cnt);
					}
					new_pkg += lu[e];
				}
			}
			new_vl += new_pkg;
		}
		// The topmost visual ancestor must itself be listed in one of the cloned packages, or lu
		// has no entry for it and the lookup throws.
		var route = new List<int>();
		for (int i = 0; i < missing_child_infos.Count; i++)
		{
			route.Clear();
			var ci = missing_child_infos[i];
			var ps = get_topmost_visual_parent(route, ci.v);
			var t = (lu[ps] as MonoBehaviour).transform;
			// Replays the route from its end, so for [2, 0] it takes child 0 of the clone, then
			// that object's child 2.
			for (int j = route.Count-1; j >= 0; j--)
			{
				t = t.GetChild(route[j]);
			}

			var v = t.gameObject.GetComponent<IVisual>();
			var pkg = new_vl[ci.pkg.GetName()] as VisualFactory.Package;
			pkg += v;
		}
		return new_vl;
	}

	public class LibraryPair
	{
		public IVisualLibrary vl;
		public OverlayFactory.Library ol;
	}

	/// <summary>
	/// Index i of the result holds viewport i's clones; a count of zero or less gives an empty
	/// list.
	/// </summary>
	public static List<LibraryPair>
	MakeClonedLibrary(IVisualLibrary src_vl, IEnumerable<string> packages_to_clone, int viewport_cnt)
	{
		var ret = new List<LibraryPair>();
		for (int i = 0; i < viewport_cnt; i++)
		{
			var t = new LibraryPair();
			t.ol = new OverlayFactory.Library();
			t.vl = clone_packages(src_vl, packages_to_clone.GetEnumerator(), i, viewport_cnt);
			ret.Add(t);
		}
		return ret;
	}

}
