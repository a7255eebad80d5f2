/*
 * Lists every request the plug-in makes to the fiscal service. The SendConfig attribute on each
 * member holds the HTTP method and a relative URL template, whose braced parts such as
 * {registration_id} are filled with settings when the send configuration cache is built.
 */
namespace Resto.Front.Api.DalneNex.Enums;

/// <summary>
/// Every request to the fiscal service, with its HTTP method and its URL relative to the endpoint.
/// </summary>
internal enum SendType
{
    /// <summary>
    /// Unknown carries no SendConfig, so it has no method or URL to send with.
    /// </summary>
    Unknown,

    /// <summary>
    /// Token is the only URL without a placeholder; the two GETs address the cash register, and
    /// every POST after them addresses the registration.
    /// </summary>
    [SendConfig("POST", "oauth/token")]
    Token,

    [SendConfig("GET", "api/v1/cash_registers/{cash_register_id}/vat_rates")]
    VatRates,

    [SendConfig("GET", "api/v1/cash_registers/{cash_register_id}")]
    CashRegister,

    [SendConfig("POST", "api/v1/registrations/{registration_id}/receipts")]
    Receipt,

    [SendConfig("POST", "api/v1/registrations/{registration_id}/returns")]
    Return,

    [SendConfig("POST", "api/v1/registrations/{registration_id}/preorders")]
    Preorder,

    [SendConfig("POST", "api/v1/registrations/{registration_id}/cash_insertions")]
    CashInsertion,

    [SendConfig("POST", "api/v1/registrations/{registration_id}/cash_withdrawals")]
    CashWithdrawal,

    [SendConfig("POST", "api/v1/registrations/{registration_id}/nonfiscal_receipts")]
    NonFiscalReceipt,

    [SendConfig("POST", "api/v1/registrations/{registration_id}/x_reports")]
    XReport,

    [SendConfig("POST", "api/v1/registrations/{registration_id}/z_reports")]
    SendZ,
}
