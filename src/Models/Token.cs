using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNex.Models;

/// <summary>
/// Bearer token of the fiscal service; it expires expires_in seconds after it was read.
/// </summary>
internal sealed class Token : Response
{
    private readonly DateTime _receivedAt = DateTime.UtcNow;

    [JsonProperty("access_token")]
    public string AccessToken { get; set; }

    [JsonProperty("expires_in")]
    public int ExpiresIn { get; set; }

    [JsonIgnore]
    public bool IsExpired => DateTime.UtcNow >= _receivedAt.AddSeconds(ExpiresIn);
}
