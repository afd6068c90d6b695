/*
 * Extension methods on Type that gather fields, properties and methods across the whole
 * inheritance chain, plus the constructors of the type itself. Each query combines DeclaredOnly
 * with the public, non-public, instance and static flags. The field, property and method queries
 * then recurse into BaseType until it is null, merging the levels with Union, which drops
 * duplicates by equality.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SollaRia.Utils
{
    public static class ReflectionUtils
    {
        public static IEnumerable<FieldInfo> GetAllFields(this Type type)
        {
            var items = new List<FieldInfo>();
            if (type != null)
            {
                var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly;
                // Members of the derived type come first, then each base level. Private base
                // fields are included, which a plain GetFields call would not return. A null type
                // yields an empty list, which also ends the recursion after System.Object.
                items = type.GetFields(flags).Union(GetAllFields(type.BaseType)).ToList();
            }
            return items;
        }

        public static List<PropertyInfo> GetAllProperties(this Type type)
        {
            var items = new List<PropertyInfo>();
            if (type != null)
            {
                var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly;
                items = type.GetProperties(flags).Union(GetAllProperties(type.BaseType)).ToList();
            }
            return items;
        }

        public static List<ConstructorInfo> GetAllConstructors(this Type type)
        {
            var items = new List<ConstructorInfo>();
            if (type != null)
            {
                var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly;
                // Constructors are not inherited, so there is no recursion. Because of the Static
                // flag, a static constructor is listed too.
                items = type.GetConstructors(flags).ToList();
            }
            return items;
        }

        public static List<MethodInfo> GetAllMethods(this Type type)
        {
            var items = new List<MethodInfo>();
            if (type != null)
            {
                var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
                // The list includes property accessors and, from System.Object, methods such as
                // ToString. An override and the base method it overrides are separate MethodInfo
                // objects, so both stay after Union.
                items = type.GetMethods(flags).Union(GetAllMethods(type.BaseType)).ToList();
            }
            return items;
        }
    }
}
