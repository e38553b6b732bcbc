/*
 * Lists model variants, exposes the saved one, checks a variant's file and path, and selects by
 * string id, raising SelectionChanged.
 */
namespace Lorrenix.Application.Help;

public interface ILlmModelSelectionService
{
    IReadOnlyList<LlmModelVariant> AllVariants { get; }
    LlmModelVariant SavedVariant { get; }
    bool IsVariantFilePresent(LlmModelVariant variant);
    string GetModelPath(LlmModelVariant variant);
    void SelectVariant(string variantId);
    event Action? SelectionChanged;
}
