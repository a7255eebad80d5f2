using System.Reflection;
using System.Runtime.Serialization;

namespace Resto.Front.Api.DalneNex.Extension;

internal static class EnumExtension
{
    /// <summary>
    /// The member's EnumMember value, else its name.
    /// </summary>
    public static string GetEnumMemberValue(this Enum value)
    {
        var name = value.ToString();
        return value.GetType().GetField(name)?.GetCustomAttribute<EnumMemberAttribute>()?.Value ?? name;
    }
}
