/*
 * Class attribute, inherited by subclasses, with a DrawDefaultInspector flag defaulting to false.
 */
using UnityEngine;
using System;

[AttributeUsage (AttributeTargets.Class,
	Inherited=true,AllowMultiple=false)]
public class ExposedClass : Attribute {
	public bool DrawDefaultInspector = false;
}
