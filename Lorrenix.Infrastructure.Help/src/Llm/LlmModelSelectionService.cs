using Lorrenix.Application.Help;

namespace Lorrenix.Infrastructure.Help;

/// <summary>
/// The catalog's variants, the saved choice (else the suggestion for this computer's memory) and
/// where each variant's file lives in the models folder.
/// </summary>
public sealed class LlmModelSelectionService : ILlmModelSelectionService
{
    public IReadOnlyList<LlmModelVariant> AllVariants => LlmModelCatalog.All;

    public LlmModelVariant SavedVariant =>
        (LlmModelPreferenceStore.Load() is { } id ? LlmModelCatalog.FindById(id) : null)
        ?? LlmModelCatalog.SuggestForAvailableRam();

    public event Action? SelectionChanged;

    public bool IsVariantFilePresent(LlmModelVariant variant) => File.Exists(GetModelPath(variant));

    public string GetModelPath(LlmModelVariant variant) =>
        Path.Combine(AppPaths.GetModelsDirectory(), variant.FileName);

    /// <summary>An id the catalog does not know is ignored.</summary>
    public void SelectVariant(string variantId)
    {
        if (LlmModelCatalog.FindById(variantId) is null) return;
        LlmModelPreferenceStore.Save(variantId);
        SelectionChanged?.Invoke();
    }
}
