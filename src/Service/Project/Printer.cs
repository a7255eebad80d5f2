/*
 * Turns plain receipt text into a printable document and sends it to a printer queue through the
 * plugin operation service. Text is split into lines: lines mentioning "qr" become QR codes and
 * all others are left-aligned text. Callers always get a localized status message back instead of
 * an exception.
 */
using System;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.DalneNex.Extension;
using Resto.Front.Api.DalneNex.Interfaces;
using Resto.Front.Api.DalneNex.Resources;

namespace Resto.Front.Api.DalneNex.Service.Project
{
    internal sealed class Printer : IPrinter
    {
        /// <summary>
        /// Stripped only when a line starts with it exactly, case included. "QR:center:ABC" prints
        /// "ABC", while "qr:center:ABC" is encoded whole.
        /// </summary>
        private const string QrPrefix = "QR:center:";
        private readonly IPluginContextWrapper _pluginContext;
        private readonly ILog _log;

        #region Constructor

        public Printer(IPluginContextWrapper pluginContext)
        {
            _pluginContext = pluginContext;
            _log = pluginContext.Log;
        }

        #endregion

        #region Public Methods

        public string Print(string receiptTxt, IPrinterQueueRef printerQueueRef)
        {
            _log.StartMethod();

            try
            {
                // The printer is checked before the text, so a missing printer is reported even
                // when there is also nothing to print.
                if (printerQueueRef == null)
                {
                    _log.DebugWarn("Receipt printer not selected for printing");
                    return Language.ReceiptPrinterNotSelected;
                }

                if (string.IsNullOrEmpty(receiptTxt))
                {
                    _log.DebugWarn("No information available for printing. receiptTxt is null or empty");
                    return Language.NoInformationAvailableForPrinting;
                }

                var document = Create(receiptTxt);
                _log.DebugInfo("document", document);

                // The boolean result of the print operation picks between the success and failure
                // messages.
                if (_pluginContext.Operation.Print(printerQueueRef, document, true))
                {
                    _log.FinishMethod("true");
                    return Language.TransactionPrintSuccessful;
                }
                else
                {
                    _log.FinishMethod("false");
                    return Language.TransactionPrintUnsuccessful;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the print operation, becomes the
                // unsuccessful-print message.
                _log.DebugError(ex);
                return Language.TransactionPrintUnsuccessful;
            }
        }

        private Document Create(string receiptTxt)
        {
            try
            {
                // Splitting is on "\n" only, so text with CRLF line endings keeps a trailing "\r"
                // on each line. Empty lines are dropped, so blank spacer lines disappear.
                var lines = receiptTxt?.Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries) ?? Array.Empty<string>();

                var documentCreator = new DocumentCreator();
                var qrData = string.Empty;

                foreach (var element in lines)
                {
                    // The match is case-insensitive and anywhere in the line, so any text line
                    // containing "qr", even inside a word, becomes a QR code.
                    if (element.IndexOf("qr", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        qrData = element;

                        if (element.StartsWith(QrPrefix))
                        {
                            qrData = element.Replace(QrPrefix, "");
                        }

                        documentCreator.AddQRCode(qrData);
                    }
                    else
                    {
                        documentCreator.AddLeft(element);
                    }
                }

                return documentCreator.Build();
            }
            catch (Exception ex)
            {
                _log.DebugError(ex);
                // On failure an empty document is returned, and Print still sends it to the
                // printer.
                return new Document { Markup = new System.Xml.Linq.XElement("doc") };
            }
        }

        #endregion
    }
}
