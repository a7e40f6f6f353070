/*
 * Combines an array of predicates into all or any tests over one value. These are offered as
 * instance methods, or as static factories that return a Predicate bound to a new instance.
 */
using System;

public class Predicates<T> {
    Predicate<T>[] _predicates;

    public Predicates(params Predicate<T>[] predicates) {
        _predicates = predicates;
    }

    /// <summary>
    /// Each test stops at the first predicate that decides it. With no predicates, TrueForAll and
    /// FalseForAll return true, and TrueForAny and FalseForAny return false.
    /// </summary>
    public bool TrueForAll(T value) {
        for (var i = 0; i != _predicates.Length; i++) {
            if (!_predicates[i](value))
                return false;
        }
        return true;
    }

    public bool FalseForAll(T value) {
        for (var i = 0; i != _predicates.Length; i++) {
            if (_predicates[i](value))
                return false;
        }
        return true;
    }

    public bool TrueForAny(T value) {
        for (var i = 0; i != _predicates.Length; i++) {
            if (_predicates[i](value))
                return true;
        }
        return false;
    }

    public bool FalseForAny(T value) {
        for (var i = 0; i != _predicates.Length; i++) {
            if (!_predicates[i](value))
                return true;
        }
        return false;
    }

    /// <summary>
    /// The array is held by reference, not copied, so later changes to an array passed in
    /// explicitly affect the returned predicate.
    /// </summary>
    public static Predicate<T> TrueForAll(params Predicate<T>[] predicates) {
        return new Predicates<T>(predicates).TrueForAll;
    }

    public static Predicate<T> TrueForAny(params Predicate<T>[] predicates) {
        return new Predicates<T>(predicates).TrueForAny;
    }

    public static Predicate<T> FalseForAll(params Predicate<T>[] predicates) {
        return new Predicates<T>(predicates).FalseForAll;
    }

    public static Predicate<T> FalseForAny(params Predicate<T>[] predicates) {
        return new Predicates<T>(predicates).FalseForAny;
    }
}
