/*
 * Groups variant rows under one family name and description for display. It keeps the given list
 * as is and sends no change notifications.
 */
namespace Lorrenix.Infrastructure.Presentation.ViewModels.Settings;

public sealed class ModelFamilyGroupViewModel
{
    public string FamilyName { get; }
    public string Description { get; }
    public IReadOnlyList<LlmVariantItemViewModel> Variants { get; }

    public ModelFamilyGroupViewModel(
        string familyName,
        string description,
        IReadOnlyList<LlmVariantItemViewModel> variants)
    {
        FamilyName = familyName;
        Description = description;
        Variants = variants;
    }
}
