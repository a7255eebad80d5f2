/*
 * Prepares printer document markup before formatting. A null document becomes an empty "doc"
 * element. Otherwise the after-cheque text extension is applied to the markup first. Then the
 * whole document is blanked if any top-level section's name attribute matches the configured
 * no-print template name, ignoring case.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.DalneNex.Enums;
using Resto.Front.Api.DalneNex.Extension;
using Resto.Front.Api.DalneNex.Interfaces;

namespace Resto.Front.Api.DalneNex.Service.Project
{
    internal sealed class DocumentHandler : IDocumentHandler
    {
        /// <summary>
        /// The section element name and name attribute are resolved once from the enum member
        /// values and shared by every instance.
        /// </summary>
        private static readonly string _sectionName = FormatDocumentType.Section.GetEnumMemberValue();
        private static readonly string _nameAttribute = FormatDocumentType.Name.GetEnumMemberValue();

        private readonly IPluginCashRegisterSettings _registerSettings;
        private readonly ILog _log;

        #region Constructor

        public DocumentHandler(
            IPluginContextWrapper pluginContextWrapper,
            IPluginCashRegisterSettings registerSettings)
        {
            _registerSettings = registerSettings;
            _log = pluginContextWrapper.Log;
        }

        #endregion

        #region Public Methods

        public Document BeforeFormat(Guid printingDeviceId, Document documentMarkup)
        {
            _log.StartMethod(nameof(documentMarkup), documentMarkup);

            if (documentMarkup == null)
            {
                _log.FinishMethod("documentMarkup is null");
                // The caller gets a usable empty document instead of null, so later formatting
                // never sees a missing document.
                return new Document { Markup = new XElement("doc") };
            }

            // This runs before the no-print check, so the check looks at the markup as already
            // changed by the extension.
            documentMarkup.Markup.SetTextAfterChequeMarkup();

            if (IsNotPrintDocument(documentMarkup))
            {
                // Clearing the old element's children and attributes and then swapping in a fresh
                // empty "doc" leaves nothing printable.
                documentMarkup.Markup.RemoveAll();
                documentMarkup.Markup = new XElement("doc");
            }

            _log.FinishMethod(nameof(documentMarkup), documentMarkup);
            return documentMarkup;
        }

        #endregion

        #region Private Methods

        private bool IsNotPrintDocument(Document documentMarkup)
        {
            // Only direct child sections are checked, not nested ones. Matching ignores case, so a
            // section named "NoPrint" matches a setting of "noprint".
            return documentMarkup.Markup.Elements(_sectionName)
                .Any(x => string.Equals(x.Attribute(_nameAttribute)?.Value, _registerSettings.NoPrintReceiptTemplateSettings.Value, StringComparison.OrdinalIgnoreCase));
        }

        #endregion
    }
}
