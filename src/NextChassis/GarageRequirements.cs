/*
 * Maps garage setup element types to the garage items that configure them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace NextChassis
{
	public class GarageRequirements : MonoBehaviour
	{
		[Serializable]
		public class Element
		{
			public GarageOptionListController.SetupElement	element_type;
			public GarageItemScriptableObject				item;
		}

		[SerializeField] List<Element>					elements;

		/// <summary>
		/// List.Find returns the first element with a matching type, or null when none matches.
		/// </summary>
		public Element Find( GarageOptionListController.SetupElement element_type )
		{
			return elements.Find(x => x.element_type == element_type);
		}
	}
}
