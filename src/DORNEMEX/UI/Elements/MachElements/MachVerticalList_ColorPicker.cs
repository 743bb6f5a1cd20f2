/*
 * A vertical list row that shows the item's colour in a swatch image. SetData sets visibility and
 * the swatch at once. Update rewrites the swatch every frame from GetColor, falling back to white
 * while no item is bound. The stepping, arrow, enabling and selection hooks are all empty.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI.Elements.MachElements
{
public class MachVerticalList_ColorPicker : AMachVListSwitchable
{
	[SerializeField] private Image color_swatch = null;
	protected bool m_is_selected = false;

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

	#region IMachListable

	public override void SetData(IMachMenuButtonDisplayable data)
	{
		m_data = data;
		gameObject.SetActive(m_data.IsVisible());
		Color c = m_data.GetColor();
		// Alpha is forced to 1 so a translucent colour in the data still shows as a solid swatch;
		// Update does the same each frame.
		c.a = 1f;
		color_swatch.color = c;
	}

	public override void OnSelected()
	{
	}

	public override void OnDeselected()
	{
	}
    #endregion


    void Update()
    {
        if (m_data != null)
        {
            Color c = m_data.GetColor();
            c.a = 1f;
			color_swatch.color = c;
        }
        else
        {
            color_swatch.color = Color.white;
        }
    }
}
}
