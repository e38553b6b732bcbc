// Helpers shared by the stand-in servers (not a stand-in for anything themselves): JSON field
// reading, XML element lookup by local name, Basic credentials and a one-page PDF writer.
using System.Globalization;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Xml.Linq;

namespace Lorrenix.Stubs.Servers;

internal static class Shared
{
    public static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

    /// <summary>Reads a property by name, ignoring case; a missing or non-scalar value gives null.</summary>
    public static string? Str(this JsonElement e, string name)
    {
        if (e.ValueKind != JsonValueKind.Object) return null;
        foreach (var p in e.EnumerateObject())
            if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                return p.Value.ValueKind switch
                {
                    JsonValueKind.String => p.Value.GetString(),
                    JsonValueKind.Number or JsonValueKind.True or JsonValueKind.False => p.Value.GetRawText(),
                    _ => null
                };
        return null;
    }

    public static JsonElement? Prop(this JsonElement e, string name)
    {
        if (e.ValueKind != JsonValueKind.Object) return null;
        foreach (var p in e.EnumerateObject())
            if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)) return p.Value;
        return null;
    }

    public static XElement? Find(this XContainer x, params string[] path)
    {
        XContainer? cur = x;
        foreach (var name in path)
        {
            cur = cur?.Descendants().FirstOrDefault(d => d.Name.LocalName == name);
            if (cur is null) return null;
        }
        return cur as XElement;
    }

    public static string? Text(this XContainer x, params string[] path) => x.Find(path)?.Value.Trim();

    public static XDocument? TryParseXml(string? xml)
    {
        if (string.IsNullOrWhiteSpace(xml)) return null;
        try { return XDocument.Parse(xml); } catch { return null; }
    }

    /// <summary>User and password from an HTTP Basic header; null when absent or either part is empty.</summary>
    public static (string User, string Password)? Basic(HttpRequest req)
    {
        if (!AuthenticationHeaderValue.TryParse(req.Headers.Authorization, out var h)
            || !string.Equals(h.Scheme, "Basic", StringComparison.OrdinalIgnoreCase) || h.Parameter is null)
            return null;
        try
        {
            var raw = Encoding.UTF8.GetString(Convert.FromBase64String(h.Parameter));
            var i = raw.IndexOf(':');
            if (i <= 0 || i == raw.Length - 1) return null;
            return (raw[..i], raw[(i + 1)..]);
        }
        catch (FormatException) { return null; }
    }

    public static string? Bearer(HttpRequest req) =>
        AuthenticationHeaderValue.TryParse(req.Headers.Authorization, out var h)
        && string.Equals(h.Scheme, "Bearer", StringComparison.OrdinalIgnoreCase)
            ? h.Parameter
            : null;

    /// <summary>A valid one-page PDF showing the given lines in Helvetica.</summary>
    public static byte[] OnePagePdf(params string[] lines)
    {
        var text = new StringBuilder("BT /F1 12 Tf 50 780 Td 16 TL");
        foreach (var line in lines)
        {
            var safe = new string(line.Select(c => c < 32 || c > 126 ? '?' : c).ToArray())
                .Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
            text.Append($" ({safe}) Tj T*");
        }
        text.Append(" ET");
        string[] objects =
        [
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 5 0 R >> >> /Contents 4 0 R >>",
            $"<< /Length {text.Length} >>\nstream\n{text}\nendstream",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"
        ];
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (var i = 0; i < objects.Length; i++)
        {
            offsets.Add(pdf.Length);
            pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }
        var xref = pdf.Length;
        pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
        foreach (var o in offsets) pdf.Append($"{o:D10} 00000 n \n");
        pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.ASCII.GetBytes(pdf.ToString());
    }
}
