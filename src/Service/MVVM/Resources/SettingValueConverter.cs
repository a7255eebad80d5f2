/*
 * Turns a setting's text into a value of the requested type: strings pass through, int, bool and
 * TimeSpan are parsed and throw FormatException when parsing fails, and any other type goes
 * through Convert.ChangeType with the invariant culture.
 */
using System;
using System.Globalization;

namespace Resto.Front.Api.DalneNex.Service.MVVM.Resources
{
    public static class SettingValueConverter
    {
        public static object? ConvertFromString(string? value, Type targetType)
        {
            if (targetType == typeof(string))
                return value;
            
            if (targetType == typeof(int))
            {
                // A null value also fails here, so null for an int target throws FormatException,
                // while "42" returns 42.
                if (!int.TryParse(value, out var result))
                {
                    throw new FormatException($"'{value}' is not a valid integer.");
                }
                return result;
            }
            
            if (targetType == typeof(bool))
            {
                if (!bool.TryParse(value, out var result))
                {
                    throw new FormatException($"'{value}' is not a valid boolean.");
                }
                return result;
            }
            
            // For example, "01:30:00" yields 1 hour 30 minutes.
            if (targetType == typeof(TimeSpan))
            {
                if (!TimeSpan.TryParse(value, out var result))
                {
                    throw new FormatException($"'{value}' is not a valid TimeSpan.");
                }
                return result;
            }

            // default
            return Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);
        }
    }
}
