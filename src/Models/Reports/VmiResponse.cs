/*
 * The nested reply found under vmi_response in ReportResponse, read through a private JSON
 * constructor with camelCase keys.
 */
using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNex.Models.Reports;

/// <summary>
/// Ответ от ВМИ
/// </summary>
internal sealed class VmiResponse
{
    [JsonConstructor]
    private VmiResponse(string operationStatus, string requestNumber, DocumentInfo documentInfo, bool repeatedRegistration)
    {
        OperationStatus = operationStatus;
        RequestNumber = requestNumber;
        DocumentInfo = documentInfo;
        RepeatedRegistration = repeatedRegistration;
    }

    /// <value>Success</value>
    [JsonProperty("operationStatus")]
    public string OperationStatus { get; private set; }

    /// <summary>
    /// Kept separately from ReportResponse.RequestNumber, which uses the request_number key.
    /// </summary>
    [JsonProperty("requestNumber")]
    public string RequestNumber { get; private set; }

    /// <summary>
    /// Информация о документе
    /// </summary>
    [JsonProperty("documentInfo")]
    public DocumentInfo DocumentInfo { get; private set; }

    [JsonProperty("repeatedRegistration")]
    public bool RepeatedRegistration { get; private set; }
}
