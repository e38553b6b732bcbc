// Stands in for Lifter.Core / Lifter.Core.Dialog: the dialog service contract Lorrenix's view
// models call (ShowConfirmAsync with its options and result).

namespace Lifter.Core
{
    /// <summary>Lorrenix imports this namespace but uses none of its types.</summary>
    public static class LifterCoreMarker { }
}

namespace Lifter.Core.Dialog
{
    /// <summary>Which buttons the dialog shows. Ok and OkOnly both show a single OK button.</summary>
    public enum DialogButtonSet
    {
        Ok,
        OkOnly,
        OkCancel
    }

    public sealed class DialogOptions
    {
        public DialogButtonSet ButtonSet { get; set; } = DialogButtonSet.OkCancel;
        public string? OkText { get; set; }
        public string? CancelText { get; set; }
    }

    /// <summary>Confirmed is true only when the user pressed the OK button.</summary>
    public sealed record DialogResult(bool Confirmed);

    public interface IDialogService
    {
        Task<DialogResult> ShowConfirmAsync(
            string title,
            string message,
            DialogOptions? options = null,
            CancellationToken cancellationToken = default);
    }
}
