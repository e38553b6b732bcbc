namespace Lorrenix.Infrastructure.Help;

/// <summary>
/// A whole guide document in markdown, keyed by its path (e.g. "fatture.md").
/// </summary>
public sealed class GuideDocument
{
    public string Path { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string Markdown { get; set; } = string.Empty;
}
