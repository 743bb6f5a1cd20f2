/*
 * An empty bar row for a vertical list category. It binds the item and follows its IsVisible flag,
 * and InitVisuals paints the background with the unselected wrapper colour from MachStyleSupplier.
 * It shows no text and ignores selection, stepping and interaction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
public class MachVerticalList_CategoryEmptyBar : AMachVerticalListBase
{

	[SerializeField] private Image label_bg = null;

	public override void SetData(IMachMenuButtonDisplayable data)
	{
		m_data = data;
		gameObject.SetActive(m_data.IsVisible());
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
		// Unlike the label in the category row, label_bg is not null-checked, so it must be
		// assigned before InitVisuals runs.
		label_bg.color = MachStyleSupplier.verticalListWrapperUnselected;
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
