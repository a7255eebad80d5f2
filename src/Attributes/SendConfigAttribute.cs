using System.Net.Http;

namespace Resto.Front.Api.DalneNex.Attributes;

/// <summary>
/// The HTTP method and relative URL of one request to the fiscal service.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
internal sealed class SendConfigAttribute : Attribute
{
    public SendConfigAttribute(string method, string url)
    {
        Method = new HttpMethod(method);
        Url = url;
    }

    public HttpMethod Method { get; }

    public string Url { get; private set; }

    /// <summary>
    /// Puts the value in place of the placeholder in the URL.
    /// </summary>
    public void UpdateUrl(string placeholder, string value)
    {
        Url = Url.Replace(placeholder, value);
    }
}
