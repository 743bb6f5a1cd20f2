/*
 * Builds the overlay's visual library from the scene. Packages come from the "Collections" child
 * of the overlay root, taken either directly or one level down inside group objects. Library and
 * Package are plain lists whose + operators append in place, skip null and return the same
 * instance. Looking up a library by name is a linear search that returns the first match. In
 * marketing builds, a fixed set of overlay packages is replaced by empty packages with the same
 * names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Overlay;

internal class VisualFactory
{
	/// <summary>
	/// Searches direct children only and returns the first one with the name, or null.
	/// </summary>
	private static GameObject get_child(GameObject g, string name)
	{
		var t = g.transform;
		for (int i = 0; i < t.childCount; i++)
		{
			var x = t.GetChild(i).gameObject;
			if (x.name == name)
			{
				return x;
			}
		}
		return null;
	}

	private static void add_package_from_object(Library dst, GameObject o)
	{
		var coll = o.GetComponent<VisualCollection>() as IVisualPackage;
		if (coll != null)
		{
			// Each listed name is swapped for an empty Package under the same name, so lookups
			// still succeed but no visuals are shown.
			if (DORNEMEX.Policy.IsMarketingBuild())
			{
				string[] lst =
				{
					OverlayPolicy.GetLapPanelVisualName(PhysType.RaceMode.RM_RACE),
					OverlayPolicy.GetLapPanelVisualName(PhysType.RaceMode.RM_QUALIFY),
					OverlayPolicy.GetLapPanelVisualName(PhysType.RaceMode.RM_PRACTICE),
					OverlayPolicy.GetStaticInGameOverlaysNamePerPlayer(PhysType.RaceMode.RM_RACE),
					OverlayPolicy.GetStaticInGameOverlaysNamePerPlayer(PhysType.RaceMode.RM_QUALIFY),
					OverlayPolicy.GetStaticInGameOverlaysNamePerPlayer(PhysType.RaceMode.RM_PRACTICE),
					"Replay",
					"LandingMenu",
				};
				if (Array.IndexOf(lst, o.name) >= 0)
				{
					coll = new Package(o.name);
				}
			}
			dst += coll;
		}
	}

	/// <summary>
	/// A child without a VisualCollection is treated as a group; its own children that also lack
	/// one are skipped by add_package_from_object.
	/// </summary>
	private static void
		add_packages_from_scene(Library dst)
	{
		GameObject root = OverlayHelper.FindOverlayObject();
		DORNEMEXDebug.Assert(root != null);
		// A missing "Collections" child makes collections null, and the next line throws.
		var collections = get_child(root, "Collections");
		var t = collections.transform;
		for (int i = 0; i < t.childCount; i++)
		{
			var o = t.GetChild(i).gameObject;
			// we will have a collection -> package based tree
			// you can either have a direct package, or within a sub-collection package
			if (o.GetComponent<VisualCollection>() is VisualCollection)
			{
				// direct package
				add_package_from_object(dst, o);
			}
			else
			{
				// in a collection
				var p = o.transform;
				for (int j = 0; j < p.childCount; j++)
				{
					var s = p.GetChild(j).gameObject;
					add_package_from_object(dst, s);
				}
			}
		}
	}

	public class Library : IVisualLibrary
	{
		List<IVisualPackage> m_list;

		public Library()
		{
			m_list = new List<IVisualPackage>(32);
		}

		/// <summary>
		/// Asserts and returns null when no package has the name; with duplicate names the first
		/// one added wins.
		/// </summary>
		public IVisualPackage this[string name]
		{
			get
			{
				var r = m_list.Find((IVisualPackage v) => { return v.GetName() == name; });
				DORNEMEXDebug.Assert(r != null);
				return r;
			}
		}

		public IEnumerator<IVisualPackage> GetEnumerator()
		{
			return m_list.GetEnumerator();
		}

		public static Library operator +(Library l, IVisualPackage p)
		{
			DORNEMEXDebug.Assert(l != null);
			if (p != null)
			{
				l.m_list.Add(p);
			}
			return l;
		}
	}

	public class Package : IVisualPackage
	{
		string m_name;
		List<IVisual> m_l;

		public Package(string name)
		{
			m_name = name;
			m_l = new List<IVisual>(8);
		}

		public bool IsEmpty()
		{
			return m_l.Count == 0;
		}

		public static Package operator +(Package p, IVisual v)
		{
			DORNEMEXDebug.Assert(p != null);
			if (v != null)
			{
				p.m_l.Add(v);
			}
			return p;
		}

		string IVisualPackage.GetName()
		{
			return m_name;
		}

		IEnumerable<IVisual> IVisualPackage.GetVisuals()
		{
			return m_l;
		}
	}

	// exports
	public static IVisualLibrary CreateEmptyLibrary()
	{
		return new Library();
	}

	/// <summary>
	/// The "empty" package goes first, so a package with no visuals is always available by that
	/// name.
	/// </summary>
	public static IVisualLibrary CreateVisualLibrary()
	{
		var ret = new Library();
		ret += new Package("empty");
		add_packages_from_scene(ret);
		return ret;
	}
}
