/*
 * Acts as a non-adjustable heading among the garage rows: GetValue returns -1, stepping and
 * defaults do nothing, and only its field and title colours switch between the selected and
 * deselected category styles.
 */
using UnityEngine;

public class GarageSectionLabel : AIntGarageOptionController 
{

	public override float GetValue() {
		return -1;
	}

	public override void Left() 
	{

	}

	public override void Right()
	{

	}

	public override void SetDefaultValue()
	{

	}
	/// <summary>
	/// Highlighted and selected use the same colour.
	/// </summary>
	public void SetHighlighted()
	{
		this.m_option_field.color = MachStyleSupplier.garageCategorySelected;
		this.m_option_title.color = MachStyleSupplier.garageCategorySelected;
	}

	public void SetSelected()
	{
		this.m_option_field.color = MachStyleSupplier.garageCategorySelected;
		this.m_option_title.color = MachStyleSupplier.garageCategorySelected;
	}

	public void SetDeselected()
	{
		this.m_option_field.color = MachStyleSupplier.garageCategoryDeselected;
		this.m_option_title.color = MachStyleSupplier.garageCategoryDeselected;
	}
}
