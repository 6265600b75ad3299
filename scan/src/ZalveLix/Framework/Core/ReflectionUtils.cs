/*
 * Extension methods that return a member's custom attributes of type T as a typed sequence; the
 * one-argument form includes inherited attributes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ZalveLix.Framework.Core
{
    public static class ReflectionUtils
    {
        public static IEnumerable<T> GetCustomAttributes<T>(this MemberInfo member)
        {
            return GetCustomAttributes<T>(member, true);
        }
        public static IEnumerable<T> GetCustomAttributes<T>(this MemberInfo member, bool inherit)
        {
            return member.GetCustomAttributes(typeof(T), inherit).Cast<T>();
        }
    }
}
