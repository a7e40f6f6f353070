/*
 * Shared comparer instances, so callers need not allocate their own.
 */
using ALNOMEX.EqualityComparers;

namespace ALNOMEX { 
	public static class DefaultComparers {
        public static EqualityComparer_Guid ComparerGuid = new EqualityComparer_Guid();
        public static EqualityComparer_Vector2 ComparerVector2 = new EqualityComparer_Vector2();
	}
}
