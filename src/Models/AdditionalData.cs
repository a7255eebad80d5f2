namespace Resto.Front.Api.DalneNex.Models;

/// <summary>
/// The part of a payment's additional data that is printed: its custom data, a JSON-encoded string.
/// </summary>
internal sealed class AdditionalData
{
    public string CustomData { get; set; }
}
