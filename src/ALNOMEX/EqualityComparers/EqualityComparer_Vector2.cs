using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ALNOMEX.EqualityComparers {
    /// <summary>
    /// Unity's Vector2 == is approximate, so near-equal vectors count as equal.
    /// </summary>
    public class EqualityComparer_Vector2 : IEqualityComparer<UnityEngine.Vector2> {
        public bool Equals(Vector2 x, Vector2 y) {
            return x == y;
        }

        /// <summary>
        /// Near-equal vectors must hash alike, and nearness chains from one vector to the next, so
        /// every vector hashes alike.
        /// </summary>
        public int GetHashCode(Vector2 obj) {
            return 0;
        }
    }
}
