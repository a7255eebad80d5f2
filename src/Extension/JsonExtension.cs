using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNex.Extension;

internal static class JsonExtension
{
    /// <summary>
    /// Parses the JSON text; a text that does not parse, or that is empty, gives false and the reason
    /// instead of an exception.
    /// </summary>
    public static bool TryParseJson<T>(this string json, out T result, out string exceptionMessage)
    {
        result = default;
        exceptionMessage = null;
        try
        {
            result = JsonConvert.DeserializeObject<T>(json);
            if (result == null)
            {
                exceptionMessage = $"Empty response: '{json}'";
                return false;
            }

            return true;
        }
        catch (Exception e)
        {
            exceptionMessage = e.Message;
            return false;
        }
    }
}
