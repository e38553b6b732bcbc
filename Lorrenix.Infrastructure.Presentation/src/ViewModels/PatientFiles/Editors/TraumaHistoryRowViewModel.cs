using System;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

/// <summary>
/// Riga editabile per un evento traumatico nella storia.
/// </summary>
public sealed partial class TraumaHistoryRowViewModel : ObservableObject
{
    [ObservableProperty] private string?         _description;
    /// <summary>
    /// Nullable so a row can be saved without a date instead of getting a default one.
    /// </summary>
    [ObservableProperty] private DateTimeOffset? _date;
    [ObservableProperty] private string?         _mechanism;
}
