/*
 * Groups registered unlockables by DLC category name. Registration creates a category on first use
 * and ignores an unlockable already present in that category. Lookup by unique id scans categories
 * in creation order and returns the first match, or null if none.
 */
using System.Collections.Generic;
using DORNEMEX;

public class DLCUnlockableRegistry : IDLCUnlockableRegistry {
	public const string NO_UNLOCK_STR = "NO_UNLOCK";

	private class Category
	{
		public string                  categoryName;
		public List<IDLCUnlockable>   items;

		public Category(string name)
		{
			categoryName = name;
			items =new List<IDLCUnlockable>();
		}
	}

	private List<Category> m_categories;

	public DLCUnlockableRegistry() {
		m_categories =new List<Category>();
	}

	public void Dump() {
		foreach (Category c in m_categories) {
			foreach (IDLCUnlockable item in c.items) { }
		}
	}

	void IDLCUnlockableRegistry.RegisterUnlockable(IDLCUnlockable u) {
		IDLCUnlockableInfo info = u.GetInfo();

		string cat = info.GetDLCCategory();
		// Category names match by exact, case-sensitive string equality.
		Category c = m_categories.Find(x => x.categoryName == cat);
		if (c == null) {
			c = new Category(cat);
			m_categories.Add(c);
		}

		// == on an interface type compares references, so a different object with the same id is
		// still added.
		IDLCUnlockable exists = c.items.Find(x => x == u);
		if (exists == null) {
			c.items.Add(u);
		}
	}

	/// <summary>
	/// If two unlockables share an id, the one in the earlier-created category is returned.
	/// </summary>
	IDLCUnlockable IDLCUnlockableRegistry.GetUnlockable(string id) {
		foreach (Category c in m_categories) {
			foreach (IDLCUnlockable u in c.items) {
				if (u.GetUniqueUnlockableId() == id) {
					return u;
				}
			}
		}

		return null;
	}
}
