/*
 * Turns one model variant into a display row. The constructor computes its labels and the
 * file-present flag once. Its select command passes the variant id to the caller's callback.
 * IsSelected is the only value that can change afterwards.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.Help;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Settings;

public sealed partial class LlmVariantItemViewModel : ObservableObject
{
    public LlmModelVariant Variant { get; }
    public string QuantLabel { get; }
    public string QualityLabel { get; }
    public string SizeLabel { get; }
    public string RamLabel { get; }
    public bool IsFilePresent { get; }
    public IRelayCommand SelectCommand { get; }

    [ObservableProperty]
    private bool _isSelected;

    public LlmVariantItemViewModel(
        LlmModelVariant variant,
        ILlmModelSelectionService service,
        Action<string> onSelect)
    {
        Variant = variant;
        QuantLabel = variant.QuantLabel;
        QualityLabel = variant.QualityLabel;
        SizeLabel = FormatBytes(variant.ExpectedSizeBytes);
        RamLabel = $"≥ {variant.MinRamGb} GB RAM";
        // Checked only here, so the flag stays as it was at construction even if the file is added
        // or removed later.
        IsFilePresent = service.IsVariantFilePresent(variant);
        SelectCommand = new RelayCommand(() => onSelect(variant.Id));
    }

    /// <summary>
    /// Divides by 2^30, so 1,610,612,736 bytes shows as "1.50 GB".
    /// </summary>
    private static string FormatBytes(long b) => $"{b / 1_073_741_824.0:F2} GB";
}
