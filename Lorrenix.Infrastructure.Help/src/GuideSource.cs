using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Lorrenix.Infrastructure.Help;

/// <summary>
/// The program's guide, shipped as markdown resources of this assembly (src/Guide/*.md): one
/// document per file, one section per "## " heading.
/// </summary>
internal static partial class GuideSource
{
    private const string ResourcePrefix = "Lorrenix.Infrastructure.Help.Guide.";

    public static IReadOnlyList<GuideDocument> LoadDocuments()
    {
        var assembly = typeof(GuideSource).Assembly;
        var documents = new List<GuideDocument>();
        foreach (var name in assembly.GetManifestResourceNames().Where(n => n.StartsWith(ResourcePrefix, StringComparison.Ordinal)).Order(StringComparer.Ordinal))
        {
            using var reader = new StreamReader(assembly.GetManifestResourceStream(name)!);
            var markdown = reader.ReadToEnd().Replace("\r\n", "\n");
            var path = name[ResourcePrefix.Length..];
            var title = markdown.Split('\n').FirstOrDefault(l => l.StartsWith("# ", StringComparison.Ordinal))?[2..].Trim()
                ?? Path.GetFileNameWithoutExtension(path);
            documents.Add(new GuideDocument { Path = path, Title = title, Markdown = markdown });
        }
        return documents;
    }

    /// <summary>
    /// The text before the first "## " heading (without the "# " title) is a section named as the
    /// document; each "## " heading starts a new section, anchored by its slug.
    /// </summary>
    public static IEnumerable<HelpChunk> SplitSections(GuideDocument document)
    {
        var title = document.Title;
        var anchor = string.Empty;
        var body = new StringBuilder();
        foreach (var line in document.Markdown.Split('\n'))
        {
            if (line.StartsWith("## ", StringComparison.Ordinal))
            {
                if (Chunk(document, title, anchor, body) is { } chunk) yield return chunk;
                title = line[3..].Trim();
                anchor = Slug(title);
                body.Clear();
            }
            else if (!line.StartsWith("# ", StringComparison.Ordinal))
                body.AppendLine(line);
        }
        if (Chunk(document, title, anchor, body) is { } last) yield return last;
    }

    /// <summary>A fingerprint of the guide text: a changed guide is indexed again.</summary>
    public static string Version(IEnumerable<GuideDocument> documents) =>
        Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(
            string.Join("\n\u0000", documents.Select(d => d.Path + "\n" + d.Markdown)))));

    private static HelpChunk? Chunk(GuideDocument document, string title, string anchor, StringBuilder body)
    {
        var content = body.ToString().Trim();
        if (content.Length == 0) return null;
        return new HelpChunk
        {
            Id = $"{document.Path}#{anchor}",
            Section = document.Title,
            Title = title,
            SourceFile = document.Path,
            Anchor = anchor,
            Content = content,
        };
    }

    private static string Slug(string heading) =>
        NonWord().Replace(heading.ToLowerInvariant(), "-").Trim('-');

    [GeneratedRegex(@"[^\p{L}\p{Nd}]+")]
    private static partial Regex NonWord();
}
