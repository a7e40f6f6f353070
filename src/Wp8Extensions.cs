/*
 * Extension methods on Type and Delegate, each forwarding directly to one reflection member such
 * as BaseType, IsClass, GetInterfaces or Delegate.Method and returning its result unchanged.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

// windows phone seems to lack this Extension for types
// -> copied from http://stackoverflow.com/questions/9649630/why-there-is-no-type-getbasetype-in-wp7-silverlight
public static class Wp8Extensions
{
    public static Type GetBaseType(this Type type)
    {
        return type.BaseType;
    }
    
    public static bool GetIsClass(this Type type)
    {
        return type.IsClass;
    }
    
    public static bool GetIsEnum(this Type type)
    {
        return type.IsEnum;
    }
    public static IEnumerable<Type> AllInterfaces(this Type type)
    {
        return type.GetInterfaces ();
    }
    
    public static IEnumerable<PropertyInfo> AllProperties(this Type type)
    {
        // GetProperties with no binding flags returns only public properties, so non-public ones
        // never appear.
        return type.GetProperties ();
    }

    public static IEnumerable<MethodInfo> AllMethods(this Type type)
    {
        // Likewise, GetMethods with no flags returns only public methods.
        return type.GetMethods ();
    }

    public static MethodInfo MethodInfo(this Delegate del)
    {
        return del.Method;
    }
}
