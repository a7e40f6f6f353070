/*
 * Wraps an int in a class so that all holders of one instance share its Value.
 */
using System;
using UnityEngine;



namespace ALNOMEX
{
    /// <summary>
    /// Underline Int32
    /// </summary>
    public class RefInteger
    {
        public int Value;
        public RefInteger() { }

        public RefInteger(int val) { Value = val; }
    }
}
