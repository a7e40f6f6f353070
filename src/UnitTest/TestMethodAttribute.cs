using System;

namespace UnitTest
{
	/// <summary>
	/// Marks a method as a self-test.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class TestMethodAttribute : Attribute
	{
	}
}
