namespace Lorrenix.Application.Help;

/// <summary>
/// Single result of a help search.
/// </summary>
public sealed record HelpResultDto(
    string Section,
    string Title,
    string Content,
    float Score,
    string SourceFile,
    string Anchor);

/// <summary>
/// Full guide document representation.
/// </summary>
public sealed record GuideDocumentDto(
    string Path,
    string Title,
    string Markdown);
