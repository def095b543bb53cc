/*
 * Returns the text of the DescriptionAttribute on an enum value's member. It returns null when the
 * value has no named member, such as an undefined number or a flag combination, or when that
 * member has no attribute.
 */
using System;
using System.ComponentModel;
using System.Reflection;

public static class EnumDescriptionExtensions
{
    public static string GetDescription(this Enum input)
    {
        Type enumType = input.GetType();
        string enumString = Enum.GetName(enumType, input);
        if (enumString != null)
        {
            FieldInfo field = enumType.GetField(enumString);
            if (field != null)
            {
                var attributes = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;
                if (attributes != null)
                {
                    return attributes.Description;
                }
            }
        }
        return null;
    }
}
