/*
 * Loads one help document by path through the help search service and exposes its title and
 * Markdown text for a viewer to bind, along with loading and error state. The constructor fixes
 * the path and anchor, and LoadAsync, also exposed as a generated command, must run before Title
 * and Markdown hold anything. HasError is re-announced whenever ErrorMessage changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ErrorOr;
using Lorrenix.Application.Help;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Help;

public partial class HelpDocumentViewerViewModel : ViewModelBase
{
    private readonly IHelpSearchService _help;
    private readonly string _path;
    private readonly string? _anchor;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasError))]
    private string? _errorMessage;

    public bool HasError => !string.IsNullOrEmpty(ErrorMessage);

    public string? Anchor => _anchor;

    [ObservableProperty]
    private string _title = string.Empty;

    [ObservableProperty]
    private string _markdown = string.Empty;

    [ObservableProperty]
    private bool _isLoading;

    public HelpDocumentViewerViewModel(IHelpSearchService help, string path, string anchor)
    {
        _help = help;
        _path = path;
        // A blank or whitespace-only anchor becomes null, so Anchor is either null or real text.
        _anchor = string.IsNullOrWhiteSpace(anchor) ? null : anchor;
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        IsLoading = true;
        // Clearing first stops an error from an earlier load from lingering on a retry.
        ErrorMessage = null;
        try
        {
            var result = await _help.GetDocumentAsync(_path);
            if (result.IsError)
            {
                // Only the first error's description is shown, and Title and Markdown keep their
                // previous values.
                ErrorMessage = result.Errors[0].Description;
                return;
            }
            Title = result.Value.Title;
            Markdown = result.Value.Markdown;
        }
        catch (Exception ex)
        {
            ErrorMessage = $"Errore: {ex.Message}";
        }
        finally
        {
            // Runs after success, after the error return and after an exception alike.
            IsLoading = false;
        }
    }
}
