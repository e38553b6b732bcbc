using Lorrenix.Application.Help;

namespace Lorrenix.Infrastructure.Help;

/// <summary>
/// The AI model variants that can be downloaded: GGUF files of chat models in ChatML format,
/// served under one base address (env LORRENIX_MODEL_BASE_URL, else the model host), each file
/// with its SHA-256 beside it at "&lt;file&gt;.sha256".
/// </summary>
public static class LlmModelCatalog
{
    public const string BaseUrlVariable = "LORRENIX_MODEL_BASE_URL";
    private const string DefaultBaseUrl = "https://models.example/";
    private const long Mb = 1024L * 1024;

    public static Uri BaseUrl { get; } = new(WithSlash(Environment.GetEnvironmentVariable(BaseUrlVariable) ?? DefaultBaseUrl));

    public static IReadOnlyList<LlmModelVariant> All { get; } =
    [
        Variant("qwen2.5-1.5b-q4", "Qwen2.5 1.5B", "Q4_K_M", "Veloce", 4, "qwen2.5-1.5b-instruct-q4_k_m.gguf", 1066 * Mb,
            "Modello piccolo e veloce, adatto a computer con poca memoria."),
        Variant("qwen2.5-1.5b-q8", "Qwen2.5 1.5B", "Q8_0", "Preciso", 6, "qwen2.5-1.5b-instruct-q8_0.gguf", 1801 * Mb,
            "Modello piccolo e veloce, adatto a computer con poca memoria."),
        Variant("qwen2.5-3b-q4", "Qwen2.5 3B", "Q4_K_M", "Veloce", 6, "qwen2.5-3b-instruct-q4_k_m.gguf", 2003 * Mb,
            "Equilibrio tra qualità delle risposte e velocità."),
        Variant("qwen2.5-3b-q8", "Qwen2.5 3B", "Q8_0", "Preciso", 8, "qwen2.5-3b-instruct-q8_0.gguf", 3447 * Mb,
            "Equilibrio tra qualità delle risposte e velocità."),
        Variant("qwen2.5-7b-q4", "Qwen2.5 7B", "Q4_K_M", "Veloce", 12, "qwen2.5-7b-instruct-q4_k_m.gguf", 4466 * Mb,
            "Risposte migliori, richiede molta memoria."),
        Variant("qwen2.5-7b-q8", "Qwen2.5 7B", "Q8_0", "Preciso", 16, "qwen2.5-7b-instruct-q8_0.gguf", 7722 * Mb,
            "Risposte migliori, richiede molta memoria."),
    ];

    /// <summary>The variant with this id, or null when the catalog has none.</summary>
    public static LlmModelVariant? FindById(string id) => All.FirstOrDefault(v => v.Id == id);

    /// <summary>The largest variant whose memory need fits the memory of this computer, else the smallest.</summary>
    public static LlmModelVariant SuggestForAvailableRam()
    {
        var ramGb = GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024d * 1024 * 1024);
        return All.Where(v => v.MinRamGb <= ramGb).MaxBy(v => v.MinRamGb) ?? All.MinBy(v => v.MinRamGb)!;
    }

    private static LlmModelVariant Variant(string id, string family, string quant, string quality, int minRamGb,
        string fileName, long size, string description) =>
        new(id, family, quant, quality, minRamGb, fileName, new Uri(BaseUrl, fileName), size, LlmChatFormat.ChatML,
            ExpectedSha256: null, Description: description);

    private static string WithSlash(string url) => url.EndsWith('/') ? url : url + "/";
}
