/*
 * Marks one field or property, with a multiline-string flag defaulting false and an empty tooltip.
 */
using UnityEngine;
using System;

[AttributeUsage (
	AttributeTargets.Field | 
	AttributeTargets.Property,
	Inherited = true, AllowMultiple = false)]
public class ExposedProperty : Attribute {
	public bool IsStringMultiline = false;

	public string ToolTip = string.Empty;
}
