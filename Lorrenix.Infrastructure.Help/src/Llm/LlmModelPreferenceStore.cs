namespace Lorrenix.Infrastructure.Help;

/// <summary>
/// The id of the chosen AI model variant, kept as plain text in %AppData%/Lorrenix/llm_model.txt.
/// </summary>
public static class LlmModelPreferenceStore
{
    private static string FilePath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
        "Lorrenix", "llm_model.txt");

    /// <summary>The saved id, or null when none was saved (blank counts as none).</summary>
    public static string? Load()
    {
        if (!File.Exists(FilePath))
            return null;
        var stored = File.ReadAllText(FilePath);
        return string.IsNullOrWhiteSpace(stored) ? null : stored.Trim();
    }

    public static void Save(string variantId)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
        File.WriteAllText(FilePath, variantId);
    }
}
