/*
 * Keeps a list of named GameObjects registered as scenes and returns an opaque handle wrapping
 * each registered node; enable, disable and active checks unwrap the handle and act on that
 * GameObject's own active flag.
 */
using DORNEMEX.Types;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace DORNEMEX.UI {
	/// <summary>
	/// This will allow users to switch scenes, while making other scens inactive.  
	/// </summary>
	public class UISceneManager : Singleton<UISceneManager> {

		List<SceneNode> m_scenes = new List<SceneNode>();

		//================================================
		// Data
		//================================================

		private class SceneNode {
			public string name;
			public GameObject go;
		}

		public class SceneHandle {
			/// <summary>
			/// Holds the private node typed as object, so callers can keep a handle without access
			/// to the node type.
			/// </summary>
			private readonly object _n;
			public object n {
				get {
					return _n;
				}
			}

			public SceneHandle(object n)
			{
				_n = n;
			}
		}

	    //================================================
	    // Verbosity
	    //================================================

	    [Conditional("VERBOSE")]
	    void verbose_log(string msg)
	        {
	        }

		//================================================
		// Scene Management
		//================================================

		SceneNode get_node(SceneHandle h)
			{
			// The cast assumes the handle came from AddScene; a handle wrapping any other object
			// throws InvalidCastException.
			SceneNode n = (SceneNode)h.n;
			return n;
			}
		
		public SceneHandle AddScene(string name, GameObject go)
		{
			SceneNode node = new SceneNode();
		        node.name = name;
			node.go = go;

			// Names are not checked for duplicates, so the same name or GameObject can be
			// registered again and gets its own handle.
			m_scenes.Add(node);
			return new SceneHandle(node);
		}
			
		public void DisableScene(SceneHandle h)	
			{
			get_node(h).go.SetActive(false);			
			}

		public void EnableScene(SceneHandle h)		
			{
			get_node(h).go.SetActive(true);
			}

		public bool IsSceneActive(SceneHandle h)
			{
			// activeSelf reports only this object's own flag, so it can be true while an inactive
			// parent keeps the object hidden.
			return get_node(h).go.activeSelf;
			}
	}
}
