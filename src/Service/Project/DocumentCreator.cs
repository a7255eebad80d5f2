/*
 * Builds printer document markup step by step. Each Add method appends one element to a private
 * list and returns the same builder, so calls can be chained. Build wraps everything added so far
 * in a single doc root. Any element can be wrapped in an outer element named by its fontTags
 * argument.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Resto.Front.Api.Data.Print;

namespace Resto.Front.Api.DalneNex.Service.Project
{
    internal sealed class DocumentCreator
    {
        private const string _defaultSizeQrCode = "small";
        private const string _defaultCorrectionQrCode = "high";
        private readonly List<XElement> _xElements = new List<XElement>();

        internal Document Build()
        {
            return new Document {Markup = new XElement("doc", _xElements)};
        }

        /// <summary>
        /// For example, AddLeft("Total", "t") appends
        /// &lt;t&gt;&lt;left&gt;Total&lt;/left&gt;&lt;/t&gt;, while a null or empty tag appends
        /// &lt;left&gt;Total&lt;/left&gt; alone.
        /// </summary>
        internal DocumentCreator AddLeft(string value, string fontTags = null)
        {
            var xElement = new XElement("left", value);
            _xElements.Add(AddFontTagsIfNeeded(fontTags, xElement));

            return this;
        }

        internal DocumentCreator AddRight(string value, string fontTags = null)
        {
            var xElement = new XElement("right", value);
            _xElements.Add(AddFontTagsIfNeeded(fontTags, xElement));

            return this;
        }

        internal DocumentCreator AddCenter(string value, string fontTags = null)
        {
            var xElement = new XElement("center", value);
            _xElements.Add(AddFontTagsIfNeeded(fontTags, xElement));

            return this;
        }

        /// <summary>
        /// Both values become attributes, not element text, and a null value makes the XAttribute
        /// constructor throw.
        /// </summary>
        internal DocumentCreator AddPair(string valueLeft, string valueRight, string fontTags = null)
        {
            var xElement = new XElement("pair",
                new XAttribute("left", valueLeft),
                new XAttribute("right", valueRight));

            _xElements.Add(AddFontTagsIfNeeded(fontTags, xElement));

            return this;
        }

        internal DocumentCreator AddLine(string fontTags = null)
        {
            var xElement = new XElement("line");
            _xElements.Add(AddFontTagsIfNeeded(fontTags, xElement));

            return this;
        }

        /// <summary>
        /// Unlike the other methods, the wrapping tag defaults to center, so the code is centred
        /// unless another tag or an empty string is passed.
        /// </summary>
        internal DocumentCreator AddQRCode(string qrCode, string sizeQr = _defaultSizeQrCode,
            string fontTags = "center", string correction = _defaultCorrectionQrCode)
        {
            var xElement = new XElement("qrcode",
                new XAttribute("size", sizeQr),
                new XAttribute("correction", correction),
                qrCode);

            _xElements.Add(AddFontTagsIfNeeded(fontTags, xElement));

            return this;
        }

        /// <summary>
        /// fontTags is used as an element name, so it must be a valid XML name.
        /// </summary>
        private static XElement AddFontTagsIfNeeded(string fontTags, XElement element)
        {
            return string.IsNullOrEmpty(fontTags)
                ? element
                : new XElement(fontTags, element);
        }
    }
}
