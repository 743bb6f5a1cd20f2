/*
 * Base overlay visual that switches its game object on or off at once for a transition and can
 * clone itself for splitscreen. The clone is placed right after the original under the same
 * parent, and with more than one viewport its vertical anchors are remapped into that viewport's
 * band.
 */
using System.Collections;
using UnityEngine;
using Overlay;

public class VisualComponent : MonoBehaviour, IVisual
{
	string IVisual.GetName()
	{
		// Unity's overloaded equality treats a destroyed object as null, so a destroyed visual
		// reports no name.
		if (this == null)
		{
			return null;
		}
		return name;
	}

	/// <summary>
	/// Completes in one step without waiting; subclasses can override it to animate.
	/// </summary>
	public virtual IEnumerator StartTransition(Vis v, TransitionType tt)
	{
		var to = v == Vis.On;
		gameObject.SetActive(to);
		yield break;
	}

	private static Vector2 set_y(Vector2 v, float new_y)
	{
		v.y = new_y;
		return v;
	}

	public virtual IVisual CloneForSplitscreen(int viewport_idx, int viewport_cnt)
	{
		var go = Instantiate(gameObject, transform.parent);
		go.transform.SetSiblingIndex(transform.GetSiblingIndex() + 1);
		if (viewport_cnt == 1)
		{
			return go.GetComponent<IVisual>();
		}
		// Viewport 0 gets the band 0.5 to 1.0 and every other index gets 0.0 to 0.5; both anchors
		// go through DORNEMEXMath.Map with the range 0 to 1 and that band.
		var isb_col = viewport_idx == 0 ? new Vector2(0.5f, 1.0f) : new Vector2(0.0f, 0.5f);
		var go_rt = go.transform as RectTransform;
		go_rt.anchorMax = set_y(go_rt.anchorMax, DORNEMEXMath.Map(0.0f, 1.0f, isb_col.x, isb_col.y, go_rt.anchorMax.y));
		go_rt.anchorMin = set_y(go_rt.anchorMin, DORNEMEXMath.Map(0.0f, 1.0f, isb_col.x, isb_col.y, go_rt.anchorMin.y));
		return go.GetComponent<IVisual>();
	}
}
