/*
 * Holds one immutable Help search result, fixing its fields and a percentage label for its score
 * at construction.
 */
namespace Lorrenix.Infrastructure.Presentation.ViewModels.Help;

/// <summary>
/// Un risultato di ricerca nel pannello Help.
/// </summary>
public sealed class HelpResultItemViewModel
{
    public string Section         { get; }
    public string Title           { get; }
    public string Content         { get; }
    /// <summary>
    /// The raw score is kept as passed, with no range check, and only ScoreLabel scales it.
    /// </summary>
    public float  Score           { get; }
    public string SourceFile      { get; }
    public string Anchor          { get; }
    public string ScoreLabel      { get; }

    public HelpResultItemViewModel(string section, string title, string content,
        float score, string sourceFile, string anchor)
    {
        Section    = section;
        Title      = title;
        Content    = content;
        Score      = score;
        SourceFile = sourceFile;
        Anchor     = anchor;
        // The score is scaled by 100 and rounded half-to-even, so 0.876 gives "88%" and 0.125
        // gives "12%".
        ScoreLabel = $"{Math.Round((double)(score * 100f))}%";
    }
}
