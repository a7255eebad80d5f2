// Stand-in for the remote fiscal service: builds the receipt_txt the plug-in prints, one row a line.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace FiscalService
{
    /// <summary>
    /// Plain-text document of at most ~42 columns. The plug-in prints every line containing "qr" (any case)
    /// as a QR code, so only <see cref="Qr"/> may produce such a line; labels here must never contain it.
    /// </summary>
    internal sealed class ReceiptText
    {
        public const int Width = 42;
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private readonly List<string> _lines = new List<string>();

        public static string Money(decimal value) => value.ToString("0.00", Inv);
        public static string Signed(decimal value) => (value > 0 ? "+" : "") + Money(value);
        public static string Quantity(decimal value) => value.ToString("0.###", Inv);
        public static string Number(int value) => value.ToString(Inv);

        public ReceiptText Title(string title) => Line(title, "center");

        public ReceiptText Rule() => Line(new string('-', Width));

        public ReceiptText Line(string text, string align = "left")
        {
            foreach (var part in (text ?? "").Replace("\r", "").Split('\n'))
            {
                var pad = Math.Max(0, Width - part.Length);
                switch ((align ?? "").Trim().ToLowerInvariant())
                {
                    case "center": _lines.Add(new string(' ', pad / 2) + part); break;
                    case "right": _lines.Add(new string(' ', pad) + part); break;
                    default: _lines.Add(part); break;
                }
            }
            return this;
        }

        /// <summary>A label on the left and a value on the right edge.</summary>
        public ReceiptText Row(string label, string value)
        {
            if (string.IsNullOrEmpty(value)) return Line(label);
            return Line(label + new string(' ', Math.Max(1, Width - label.Length - value.Length)) + value);
        }

        public ReceiptText Qr(string data)
        {
            _lines.Add("QR:center:" + data.Replace("\r", "").Replace("\n", " "));
            return this;
        }

        /// <summary>Print blocks from the request: "qr" blocks become QR lines, the others aligned text.</summary>
        public ReceiptText Blocks(IEnumerable<PrintBlock> blocks)
        {
            foreach (var block in blocks ?? Array.Empty<PrintBlock>())
            {
                if (block == null || string.IsNullOrEmpty(block.Text)) continue;
                if (string.Equals(block.Type, "qr", StringComparison.OrdinalIgnoreCase)) Qr(block.Text);
                else Line(block.Text, block.Align);
            }
            return this;
        }

        public override string ToString() => string.Join("\n", _lines);
    }
}
