/*
 * A heading row in a vertical list. SetData shows or hides it from IsVisible and writes GetTitle
 * into the label. InitVisuals switches the label to the primary italic font. Every selection,
 * stepping and interaction hook does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI.Elements.MachElements
{
public class MachVerticalList_Category : AMachVerticalListBase
{
	[SerializeField] private TextMeshProUGUI label_text = null;

	public override void SetData(IMachMenuButtonDisplayable data)
	{
		m_data = data;
		gameObject.SetActive(m_data.IsVisible());
		// The label is optional; without one, the row is still bound and its visibility set.
		if (label_text != null)
		{
			label_text.text = m_data.GetTitle();
		}
	}

	public override void OnSelected()
	{
	}

	public override void OnDeselected()
	{
	}

	public override IEnumerator OnInteracted()
	{
		yield break;
	}

	public override IEnumerator Increment( bool is_at_edge)
	{
	     yield break;
	}

	public override IEnumerator Decrement( bool is_at_edge)
	{
		yield break;
	}

	public override void InitVisuals(bool is_at_low_edge,bool is_at_high_edge,DORNEMEXAnimationSystem anim_system)
	{
		if (label_text != null)
		{
			label_text.font = MachStyleSupplier.primaryItalicFont as TMP_FontAsset;
		}
	}

    public override void SetArrowStatus(bool is_at_low_edge, bool is_at_high_edge)
    {
    }

	public override void SetEnabled(bool enable)
	{
	}

	public override GameObject GetAttachPoint()
	{
		return null;
	}
}
}
