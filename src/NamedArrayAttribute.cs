/*
 * Unity property attribute that stores the Type passed to its constructor.
 */
using System;
using UnityEngine;

public class NamedArrayAttribute : PropertyAttribute {
	public Type TargetEnum;
	
	public NamedArrayAttribute(Type targetEnum) {
		TargetEnum = targetEnum;
	}
}
