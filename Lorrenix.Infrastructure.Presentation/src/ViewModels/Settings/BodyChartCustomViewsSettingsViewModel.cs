/*
 * Manages the settings list of custom body chart views, each a display name paired with an image
 * file kept in the body chart views storage folder. The constructor starts loading existing views
 * through the sender. Browsing stores one picked image as pending state. Adding copies that image
 * under a newly generated file name, sends the create command and appends the new item. Deleting
 * sends the delete command and only then removes the image file and the list item. Failures
 * reported by the commands, and failures while copying, are shown through ErrorMessage.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ErrorOr;
using Lorrenix.Application.PatientFiles.Commands.CreateBodyChartCustomView;
using Lorrenix.Application.PatientFiles.Commands.DeleteBodyChartCustomView;
using Lorrenix.Application.PatientFiles.Queries.GetAllBodyChartCustomViews;
using Lorrenix.Infrastructure.Invoice.Folder;
using Lorrenix.Infrastructure.Presentation.Services;
using Synaptrix;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Settings;

public partial class BodyChartCustomViewsSettingsViewModel : ViewModelBase
{
    /// <summary>
    /// Replaced as a whole by LoadViewsAsync, then changed in place by add and delete.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<BodyChartCustomViewItemViewModel> _views = new();

    /// <summary>
    /// Together with the pending path below, this re-evaluates CanAddView on every change, so Add
    /// is enabled only once both hold non-blank text.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(AddViewCommand))]
    private string _newViewName = string.Empty;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(AddViewCommand))]
    private string? _pendingImagePath;

    /// <summary>
    /// Shown to the user; it stays set from the picked file's Name even when TryGetLocalPath yields
    /// no path.
    /// </summary>
    [ObservableProperty]
    private string? _pendingImageDisplayName;

    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    private string? _errorMessage;

    private readonly ISender _sender;
    private readonly IStorageProviderAccessor _storageAccessor;

    public BodyChartCustomViewsSettingsViewModel(
        ISender sender,
        IStorageProviderAccessor storageAccessor)
    {
        _sender = sender;
        _storageAccessor = storageAccessor;
        // Not awaited, so the constructor returns before the list is filled; IsLoading stays true
        // until the query finishes.
        LoadViewsAsync();
    }

    private async Task LoadViewsAsync()
    {
        IsLoading = true;
        ErrorMessage = null;

        try
        {
            var result = await _sender.Send(new GetAllBodyChartCustomViewsQuery());

            if (result.IsError)
            {
                ErrorMessage = result.FirstError.Description;
                return;
            }

            // A new collection is assigned rather than refilling the old one, so the change is
            // raised for the Views property itself.
            Views = new ObservableCollection<BodyChartCustomViewItemViewModel>(
                result.Value.Select(dto =>
                    new BodyChartCustomViewItemViewModel(dto.Id, dto.Name, dto.ImageFileName)));
        }
        finally
        {
            // Runs on the error return and also when Send throws, so the loading flag never stays
            // set.
            IsLoading = false;
        }
    }

    [RelayCommand]
    private async Task BrowseImageAsync()
    {
        var provider = _storageAccessor.GetStorageProvider();
        // With no storage provider the command does nothing.
        if (provider is null)
        {
            return;
        }

        var files = await provider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            Title = "Seleziona immagine per la vista",
            AllowMultiple = false,
            FileTypeFilter =
            [
                new FilePickerFileType("Immagini")
                {
                    Patterns = ["*.png", "*.jpg", "*.jpeg", "*.bmp", "*.svg"]
                }
            ]
        });

        // Cancelling the picker gives an empty list and leaves any earlier pending selection as it
        // was.
        if (files.Count == 0)
        {
            return;
        }

        // TryGetLocalPath returns null for a file with no local path, which keeps CanAddView
        // false.
        PendingImagePath = files[0].TryGetLocalPath();
        PendingImageDisplayName = files[0].Name;
    }

    private bool CanAddView()
    {
        return !string.IsNullOrWhiteSpace(NewViewName)
               && !string.IsNullOrWhiteSpace(PendingImagePath);
    }

    [RelayCommand(CanExecute = nameof(CanAddView))]
    private async Task AddViewAsync()
    {
        // Guards a direct call that bypasses CanExecute.
        if (PendingImagePath is null)
        {
            return;
        }

        ErrorMessage = null;

        string imageFileName;
        try
        {
            BodyChartViewsStorage.EnsureDirectoryExists();
            var extension = Path.GetExtension(PendingImagePath);
            // The original extension is kept as-is, including its case: picking leg.PNG gives
            // view_ followed by a new Ulid and then .PNG.
            imageFileName = $"view_{Ulid.NewUlid()}{extension}";
            var destination = BodyChartViewsStorage.GetFullImagePath(imageFileName);
            // With overwrite set to false, an existing destination makes Copy throw; that is
            // caught and reported below.
            File.Copy(PendingImagePath, destination, overwrite: false);
        }
        catch (Exception ex)
        {
            ErrorMessage = $"Impossibile copiare l'immagine: {ex.Message}";
            return;
        }

        // Only the generated file name is stored in the record; the full path is rebuilt through
        // GetFullImagePath when needed.
        var result = await _sender.Send(
            new CreateBodyChartCustomViewCommand(NewViewName.Trim(), imageFileName));

        if (result.IsError)
        {
            ErrorMessage = result.FirstError.Description;
            return;
        }

        // Uses the id returned by the create command and the same trimmed name that was sent.
        Views.Add(new BodyChartCustomViewItemViewModel(result.Value, NewViewName.Trim(), imageFileName));
        // Clearing the name and the pending image disables Add until new input arrives.
        NewViewName = string.Empty;
        PendingImagePath = null;
        PendingImageDisplayName = null;
    }

    [RelayCommand]
    private async Task DeleteViewAsync(BodyChartCustomViewItemViewModel item)
    {
        ErrorMessage = null;

        var result = await _sender.Send(new DeleteBodyChartCustomViewCommand(item.Id));

        if (result.IsError)
        {
            ErrorMessage = result.FirstError.Description;
            return;
        }

        // The record is deleted first; if that command fails, the image file and the list item are
        // both kept.
        var imagePath = BodyChartViewsStorage.GetFullImagePath(item.ImageFileName);
        if (File.Exists(imagePath))
        {
            try
            {
                File.Delete(imagePath);
            }
            catch
            {
                // ignore cleanup failure; the record is already deleted
            }
        }

        // The item leaves the list even when the file could not be deleted.
        Views.Remove(item);
    }
}
