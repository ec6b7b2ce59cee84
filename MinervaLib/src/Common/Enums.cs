/*
 * Maps enum members to and from their DescriptionAttribute text by reflection, and falls back to
 * member names when no description exists.
 */
using System;
using System.Reflection;

namespace MinervaLib.Common
{
    public static class Enums
    {
        /// <summary>
        /// Throws InvalidOperationException unless T is an enum. A field matches on its description
        /// or its name, and the first match in declaration order wins. With no match it returns
        /// default, which for an enum is the zero value and looks the same as a member whose value
        /// is 0.
        /// </summary>
        public static T? GetValueFromDescription<T>(string description)
        {
            var type = typeof(T);
            if (!type.IsEnum) throw new InvalidOperationException();

            foreach (var field in type.GetFields())
            {
                if (Attribute.GetCustomAttribute(field,
                typeof(System.ComponentModel.DescriptionAttribute)) is System.ComponentModel.DescriptionAttribute attribute)
                {
                    if (attribute.Description == description || field.Name == description)
                        return (T?)field.GetValue(null);
                }
                else
                {
                    if (field.Name == description)
                        return (T?)field.GetValue(null);
                }
            }

            return default;
        }

        /// <summary>
        /// Works from a member name string. It returns that string unchanged when no member has the
        /// name or the member has no description.
        /// </summary>
        public static string GetDescription(Type type, string enumerationValueAsString)
        {
            if (!type.IsEnum)
            {
                throw new ArgumentException($"{enumerationValueAsString} must be of Enum type", enumerationValueAsString);
            }

            var memberInfo = type.GetMember(enumerationValueAsString);
            if (memberInfo.Length > 0)
            {
                var attrs = memberInfo[0].GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);

                if (attrs.Length > 0)
                {
                    return ((System.ComponentModel.DescriptionAttribute)attrs[0]).Description;
                }
            }

            return enumerationValueAsString;
        }

        /// <summary>
        /// T is checked at runtime, since the constraint allows any struct. A combined flags value
        /// or an undefined value prints as text such as "A, B" or a number that GetMember cannot
        /// find, so that text is returned as is.
        /// </summary>
        public static string GetDescription<T>(this T enumerationValue)
            where T : struct
        {
            var type = enumerationValue.GetType();
            if (!type.IsEnum)
            {
                throw new ArgumentException("enumerationValue must be of Enum type", "enumerationValue");
            }

            var memberInfo = type.GetMember(enumerationValue.ToString());
            if (memberInfo.Length > 0)
            {
                var attrs = memberInfo[0].GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);

                if (attrs.Length > 0)
                {
                    return ((System.ComponentModel.DescriptionAttribute)attrs[0]).Description;
                }
            }

            return enumerationValue.ToString();
        }
    }
}
