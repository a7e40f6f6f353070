/*
 * Delegate helpers: the Fire overloads invoke an Action of zero to four arguments only when it is
 * not null, and MakeTryGetValue joins a getter and a presence test into one TryGetValue-style
 * delegate.
 */
using System;
using UnityEngine;

public static class ActionExtension
{
    public static TryGetValueDelegate<TKey, TValue> MakeTryGetValue<TKey, TValue>(
        this Func<TKey, TValue> getValue, 
        Predicate<TKey> hasValue
        )
    {
        // The getter runs only after hasValue accepts the key; otherwise value is set to
        // default(TValue) and false is returned.
        return delegate(TKey key, out TValue value) {
            if (hasValue( key )) {
                value = getValue( key );
                return true;
            }
            value = default( TValue );
            return false;
        };
    }

    public static void Fire( this Action d )
    {
        if (d != null) {
            d();
        }
    }

    public static void Fire<T1>( this Action<T1> d, T1 a1 )
    {
        if (d != null) {
            d(a1);
        }
    }

    public static void Fire<T1, T2>( this Action<T1, T2> d, T1 a1, T2 a2 )
    {
        if (d != null) {
            d( a1, a2 );
        }
    }

    public static void Fire<T1, T2, T3>( this Action<T1, T2, T3> d, T1 a1, T2 a2, T3 a3 )
    {
        if (d != null) {
            d( a1, a2, a3 );
        }
    }
    
    public static void Fire<T1, T2, T3, T4>( this Action<T1, T2, T3, T4> d, T1 a1, T2 a2, T3 a3, T4 a4 )
    {
        if (d != null) {
            d( a1, a2, a3, a4 );
        }
    }

}
