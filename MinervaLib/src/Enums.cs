/*
 * Maps enum members to and from the text of their DescriptionAttribute using reflection.
 * GetValueFromDescription turns text back into a value by scanning the enum's public fields. The
 * two GetDescription overloads look up a member by name and return its description, or the name
 * itself when the member has no attribute.
 */
using System;

namespace MinervaLib
{
    public static class Enums
    {
        /// <summary>
        /// Members with a DescriptionAttribute match only on their description text, and members
        /// without one match on their field name. The first match in reflection order wins, and no
        /// match throws ArgumentException.
        /// </summary>
        public static T GetValueFromDescription<T>(string description)
        {
            var type = typeof(T);
            if (!type.IsEnum)
            {
                throw new InvalidOperationException();
            }

            foreach (var field in type.GetFields())
            {
                if (Attribute.GetCustomAttribute(field, typeof(System.ComponentModel.DescriptionAttribute)) is System.ComponentModel.DescriptionAttribute attribute)
                {
                    if (attribute.Description == description)
                    {
                        return (T)field.GetValue(null);
                    }
                }
                else
                {
                    if (field.Name == description)
                    {
                        return (T)field.GetValue(null);
                    }
                }
            }

            throw new ArgumentException("Not found.", nameof(description));
        }

        public static string GetDescription(Type type, string enumerationValueAsString)
        {
            if (!type.IsEnum)
            {
                throw new ArgumentException($"{enumerationValueAsString} must be of Enum type", enumerationValueAsString);
            }

            // GetMember matches by member name, so an unknown name gives an empty array and the
            // input string is returned unchanged.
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
        public static string GetDescription<T>(this T enumerationValue) where T : struct
        {
            Type type = enumerationValue.GetType();
            if (!type.IsEnum)
            {
                throw new ArgumentException("enumerationValue must be of Enum type", "enumerationValue");
            }
            //Tries to find a DescriptionAttribute for a potential friendly name for the enum  
            var memberInfo = type.GetMember(enumerationValue.ToString());
            if (memberInfo.Length > 0)
            {
                var attrs = memberInfo[0].GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
                if (attrs.Length > 0)
                {
                    return ((System.ComponentModel.DescriptionAttribute)attrs[0]).Description;
                }
            }
            // A value with no single named member, such as a flags combination rendered as "A, B"
            // or an undefined number, finds no member above and is returned as its ToString text.
            return enumerationValue.ToString();
        }
    }
}
