/*
 * Reflection helpers for enums: attribute lookup on a member, int-to-enum conversion and member
 * count.
 */
using System;
using System.Reflection;

namespace Communicator.Util
{
    public static class EnumExtension
    {
        public static T GetAttribute<T>(this Enum e) where T : Attribute
        {
            var memInfo = e.GetType().GetField(e.ToString());
            var attribute = memInfo.GetCustomAttribute<T>();
            return attribute;
        }

        public static T ToEnum<T>(this int value)
        {
            return (T)Enum.ToObject(typeof(T), value);
        }

        public static int GetMaxIndex<T>()
        {
            // Equals the largest value only when the members run 0, 1, 2 and so on without gaps.
            return Enum.GetNames(typeof(T)).Length - 1;
        }
    }

}
