namespace Lorrenix.Infrastructure.Help;

/// <summary>
/// One section of a guide document with its sentence vector (384 values, compared by cosine).
/// </summary>
public sealed class HelpChunk
{
    public string Id { get; set; } = string.Empty;
    /// <summary>The title of the guide document the section belongs to.</summary>
    public string Section { get; set; } = string.Empty;
    /// <summary>The section heading.</summary>
    public string Title { get; set; } = string.Empty;
    /// <summary>Path of the guide document, as GuideDocument.Path.</summary>
    public string SourceFile { get; set; } = string.Empty;
    public string Anchor { get; set; } = string.Empty;
    public string Content { get; set; } = string.Empty;
    public float[] Embedding { get; set; } = [];
}
