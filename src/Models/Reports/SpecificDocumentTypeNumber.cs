using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNex.Models.Reports;

/// <remarks>
/// <param name="fiscalDayNumber">Номер фискального дня</param>
/// <param name="receiptNumberInFiscalDay">Номер чека в фискальном дне</param>
/// <param name="nonFiscalDocumentNumberInFiscalDay">Номер нефискального документа в фискальном дне</param>
/// </remarks>
internal sealed class SpecificDocumentTypeNumber
{
    /// <summary>
    /// Json.NET binds these by parameter name; only NonFiscalDocumentNumberInFiscalDay also has a
    /// public setter, so it alone can change after deserialization.
    /// </summary>
    [JsonConstructor]
    private SpecificDocumentTypeNumber(int fiscalDayNumber, int receiptNumberInFiscalDay, int nonFiscalDocumentNumberInFiscalDay)
    {
        FiscalDayNumber = fiscalDayNumber;
        ReceiptNumberInFiscalDay = receiptNumberInFiscalDay;
        NonFiscalDocumentNumberInFiscalDay = nonFiscalDocumentNumberInFiscalDay;
    }

    /// <summary>
    /// Номер фискального дня
    /// </summary>
    [JsonProperty("fiscalDayNumber")]
    public int FiscalDayNumber { get; private set; }

    /// <summary>
    /// Номер чека в фискальном дне
    /// </summary>
    [JsonProperty("receiptNumberInFiscalDay")]
    public int ReceiptNumberInFiscalDay { get; private set; }

    /// <summary>
    /// Номер нефискального документа в фискальном дне
    /// </summary>
    [JsonProperty("nonFiscalDocumentNumberInFiscalDay")]
    public int NonFiscalDocumentNumberInFiscalDay { get; set; }
}
