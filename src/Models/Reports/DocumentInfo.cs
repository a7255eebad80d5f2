/*
 * Holds the document details nested in the device's reply, under the documentInfo key of
 * VmiResponse. Newtonsoft fills it through the private JSON constructor, and every property is
 * read-only from outside.
 */
using System;
using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNex.Models.Reports;

/// <summary>
/// Информация о документе чека
/// </summary>
internal sealed class DocumentInfo
{
    /// <summary>
    /// The constructor parameter names must match the JSON-mapped properties for Newtonsoft to bind
    /// them; SpecificDocumentTypeNumber is read as a nested object.
    /// </summary>
    [JsonConstructor]
    private DocumentInfo(int documentNumber, SpecificDocumentTypeNumber specificDocumentTypeNumber, string documentInfoBlock, string documentSignature, DateTime signatureDateTime, string documentType)
    {
        DocumentNumber = documentNumber;
        SpecificDocumentTypeNumber = specificDocumentTypeNumber;
        DocumentInfoBlock = documentInfoBlock;
        DocumentSignature = documentSignature;
        SignatureDateTime = signatureDateTime;
        DocumentType = documentType;
    }

    /// <summary>
    /// Номер документа
    /// </summary>
    [JsonProperty("documentNumber")]
    public int DocumentNumber { get; private set; }

    /// <summary>
    /// Номер чека
    /// </summary>
    [JsonProperty("specificDocumentTypeNumber")]
    public SpecificDocumentTypeNumber SpecificDocumentTypeNumber { get; private set; }

    /// <summary>
    /// Uses the camelCase key documentInfoBlock, unlike the snake_case document_info_block in
    /// ReportResponse.
    /// </summary>
    [JsonProperty("documentInfoBlock")]
    public string DocumentInfoBlock { get; private set; }

    /// <summary>
    /// Подпись документа
    /// </summary>
    [JsonProperty("documentSignature")]
    public string DocumentSignature { get; private set; }

    /// <summary>
    /// Дата и время подписания
    /// </summary>
    [JsonProperty("signatureDateTime")]
    public DateTime SignatureDateTime { get; private set; }

    /// <summary>
    /// Тип документа
    /// </summary>
    [JsonProperty("documentType")]
    public string DocumentType { get; private set; }
}
