/*
 * Compares Guids with == and hashes them with Guid's own hash, so equal values hash alike.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ALNOMEX.EqualityComparers {
    public class EqualityComparer_Guid : IEqualityComparer<System.Guid> {
        public bool Equals(System.Guid x, System.Guid y) {
            return x == y;
        }

        public int GetHashCode(Guid obj) {
            return obj.GetHashCode();
        }
    }
}
