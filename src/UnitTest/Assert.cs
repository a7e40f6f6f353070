using System;
using System.Collections.Generic;
using System.Linq;

namespace UnitTest
{
	public static class Assert
	{
		/// <summary>
		/// Compares the contents element by element; throws when they differ.
		/// </summary>
		public static void Equal<T>(IEnumerable<T> expected, IEnumerable<T> actual)
		{
			if (!expected.SequenceEqual(actual))
				throw new Exception("Assert.Equal failed: the sequences differ.");
		}
	}
}
