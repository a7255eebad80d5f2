using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNex.Models.Reports;

/// <summary>
/// Ответ УФР на операцию по чеку
/// </summary>
internal sealed class ReportResponse : Response
{
    /// <summary>
    /// Parameter names must match the property names for Json.NET to bind them; absent numeric keys
    /// come back as 0, which cannot be told apart from a real zero.
    /// </summary>
    [JsonConstructor]
    private ReportResponse(string status, string registrationId, string requestNumber, int documentNumber, int receiptNumber, VmiResponse vmiResponse, string receiptTxt, string documentSignature, int nonfiscalNumber, string message, int fiscalDayNumber, string documentInfoBlock)
    {
        Status = status;
        RegistrationId = registrationId;
        RequestNumber = requestNumber;
        DocumentNumber = documentNumber;
        ReceiptNumber = receiptNumber;
        // The nested VmiResponse uses camelCase keys, while this level uses snake_case.
        VmiResponse = vmiResponse;
        ReceiptTxt = receiptTxt;
        DocumentSignature = documentSignature;
        NonfiscalNumber = nonfiscalNumber;
        // Message is the error text, filled when the operation failed.
        Message = message;
        FiscalDayNumber = fiscalDayNumber;
        DocumentInfoBlock = documentInfoBlock;
    }

    /// <summary>
    /// Устанавливает статус документа
    /// </summary>
    [JsonProperty("status")]
    public string Status { get; private set; }

    /// <summary>
    /// Идентификатор документа
    /// </summary>
    [JsonProperty("registration_id")]
    public string RegistrationId { get; private set; }

    /// <summary>
    /// Идентификатор запроса
    /// </summary>
    [JsonProperty("request_number")]
    public string RequestNumber { get; private set; }

    /// <summary>
    /// Номер документа (фискальный документ)
    /// </summary>
    [JsonProperty("document_number")]
    public int DocumentNumber { get; private set; }

    /// <summary>
    /// Номер чека
    /// </summary>
    [JsonProperty("receipt_number")]
    public int ReceiptNumber { get; private set; }

    /// <summary>
    /// Ответ ВМИ
    /// </summary>
    [JsonProperty("vmi_response")]
    public VmiResponse VmiResponse { get; private set; }

    /// <summary>
    /// Текст в кратком виде статуса операции
    /// </summary>
    [JsonProperty("receipt_txt")]
    public string ReceiptTxt { get; private set; }

    /// <summary>
    /// Подпись документа
    /// </summary>
    [JsonProperty("document_signature")]
    public string DocumentSignature { get; private set; }

    /// <summary>
    /// Номер нефискального документа
    /// </summary>
    [JsonProperty("nonfiscal_number")]
    public int NonfiscalNumber { get; private set; }

    /// <summary>
    /// Сообщение ошибки, в случае ошибки выполнения операции
    /// </summary>
    [JsonProperty("message")]
    public string Message { get; private set; }

    /// <summary>
    /// Номер фискального дня в котором был пробит документ
    /// </summary>
    [JsonProperty("fiscal_day_number")]
    public int FiscalDayNumber { get; private set; }

    [JsonProperty("document_info_block")]
    public string DocumentInfoBlock { get; private set; }
}
