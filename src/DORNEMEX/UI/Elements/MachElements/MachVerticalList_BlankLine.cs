/*
 * A list row that only stores its bound item. Every selection, interaction, stepping and visual
 * hook is empty or ends at once, and it returns no attach point. Unlike the category rows, SetData
 * leaves the object's active state untouched.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI.Elements.MachElements
{
public class MachVerticalList_BlankLine : AMachVerticalListBase
{

    public override void SetData(IMachMenuButtonDisplayable data)
	{
		m_data = data;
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
