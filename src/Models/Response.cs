using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNex.Models;

/// <summary>
/// Base of every reply of the fiscal service; a failed request carries its reason under "error".
/// </summary>
internal class Response
{
    [JsonProperty("error")]
    public string ErrorMessage { get; set; }

    [JsonIgnore]
    public bool IsSuccessful => string.IsNullOrEmpty(ErrorMessage);

    /// <summary>
    /// A failed reply of any response type, built as if the service had answered with the message.
    /// </summary>
    internal static T CreateError<T>(string message) where T : Response
    {
        return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(new { error = message }));
    }
}
