/*
 * Parse turns a pattern-facet validation message into an item holding its line, element name and
 * an Italian hint, chosen from the captured value and pattern; unmatched messages are kept
 * verbatim.
 */
using System;
using System.Text.RegularExpressions;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Invoices
{
    public partial class InvoiceDetailViewModel : ViewModelBase
    {
        private sealed record ApiValidationItem(int Line, string ElementName, string FriendlyMessage)
        {
            /// <summary>
            /// Captures the element name, facet, rejected value (which may be empty) and pattern;
            /// the lazy gap lets other text sit between the element and the facet.
            /// </summary>
            private static readonly Regex MsgRx = new(
                @"Element '(?<elem>[^']+)'.*?\[facet '(?<facet>[^']+)'\] The value '(?<val>[^']*)' is not accepted by the pattern '(?<pat>[^']+)'",
                RegexOptions.Compiled);

            public static ApiValidationItem Parse(int line, string message)
            {
                var m = MsgRx.Match(message);
                // No match: the raw message becomes the hint and the element is "?".
                if (!m.Success) return new ApiValidationItem(line, "?", message);

                var elem = m.Groups["elem"].Value;
                var val = m.Groups["val"].Value;
                var pat = m.Groups["pat"].Value;

                string friendly;
                if (string.IsNullOrEmpty(val))
                    friendly = "valore vuoto — omettere il campo se non disponibile";
                else if (pat.Contains("\\.[0-9]"))
                {
                    // Reached when the pattern contains an escaped dot followed by a digit, which
                    // is read as a decimal format; e.g. '12.5' parses to 12.5 and is suggested
                    // with two decimals.
                    if (decimal.TryParse(val, System.Globalization.NumberStyles.Any,
                            System.Globalization.CultureInfo.InvariantCulture, out var d))
                        friendly = $"formato decimale richiesto → '{val}' deve essere '{d:0.00}'";
                    else
                        friendly = $"formato decimale richiesto (valore: '{val}')";
                }
                else
                    friendly = $"valore '{val}' non conforme al formato atteso";

                return new ApiValidationItem(line, elem, friendly);
            }
        }
    }
}
