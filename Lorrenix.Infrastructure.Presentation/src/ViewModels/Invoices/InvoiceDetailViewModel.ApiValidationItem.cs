/*
 * Turns one validation message and its line number into a record with the element name and a short
 * user-facing message. Parse matches the message against a pattern-facet error layout. Unmatched
 * messages pass through unchanged, with "?" as the element. Matched ones get a message chosen by
 * whether the rejected value is empty, the pattern calls for decimal digits, or neither.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Invoices
{
    public partial class InvoiceDetailViewModel : ViewModelBase
    {
        private sealed record ApiValidationItem(int Line, string ElementName, string FriendlyMessage)
        {
            /// <summary>
            /// Captures the element name, the facet, the rejected value (which may be empty) and
            /// the pattern; the lazy .*? allows other text between the element and the facet
            /// bracket.
            /// </summary>
            private static readonly Regex MsgRx = new Regex(
                "Element '(?<elem>[^']+)'.*?\\[facet '(?<facet>[^']+)'\\] The value '(?<val>[^']*)' is not accepted by the pattern '(?<pat>[^']+)'",
                RegexOptions.Compiled);

            public static ApiValidationItem Parse(int line, string message)
            {
                var match = MsgRx.Match(message);
                if (!match.Success)
                {
                    return new ApiValidationItem(line, "?", message);
                }

                string element = match.Groups["elem"].Value;
                string value = match.Groups["val"].Value;
                string pattern = match.Groups["pat"].Value;
                string friendly;
                if (string.IsNullOrEmpty(value))
                {
                    friendly = "valore vuoto — omettere il campo se non disponibile";
                }
                else if (pattern.Contains("\\.[0-9]"))
                {
                    if (decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal parsed))
                    {
                        // Example: the value "12.5" parses to 12.5 and is reported as needing to
                        // be "12.50".
                        friendly = $"formato decimale richiesto → '{value}' deve essere '{parsed.ToString("0.00", CultureInfo.InvariantCulture)}'";
                    }
                    else
                    {
                        friendly = "formato decimale richiesto (valore: '" + value + "')";
                    }
                }
                else
                {
                    friendly = "valore '" + value + "' non conforme al formato atteso";
                }
                return new ApiValidationItem(line, element, friendly);
            }
        }
    }
}
