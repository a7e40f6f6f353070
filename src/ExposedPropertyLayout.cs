/*
 * Marks one field or property with a HandleAsType; overriding members do not inherit it.
 */
using UnityEngine;
using System;

[AttributeUsage (
	AttributeTargets.Field | 
	AttributeTargets.Property,
	Inherited = false, AllowMultiple = false)]
public class ExposedPropertyLayout : Attribute {
	public Type HandleAsType;
}
