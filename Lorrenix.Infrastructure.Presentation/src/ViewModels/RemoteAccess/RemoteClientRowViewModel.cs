/*
 * Represents one row in the registered client list. It copies DTO fields into display strings,
 * with timestamps converted to local time as day/month/year hour:minute. Its revoke and delete
 * commands forward this row's Id to the parent's matching commands.
 */
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.RemoteAccess.DTOs;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.RemoteAccess;

public partial class RemoteClientRowViewModel : ViewModelBase
{
    private readonly RemoteAccessSettingsViewModel _parent;

    public Guid Id { get; }

    public string DeviceName { get; }

    public string RegisteredAt { get; }

    public string LastSeenAt { get; }

    public bool IsRevoked { get; }

    public RemoteClientRowViewModel(RemoteClientDto dto, RemoteAccessSettingsViewModel parent)
    {
        _parent = parent;
        Id = dto.Id;
        DeviceName = dto.DeviceName;
        RegisteredAt = dto.RegisteredAt.ToLocalTime().ToString("dd/MM/yyyy HH:mm");
        // A client that has never been seen has no timestamp, so the fixed text "Mai" is shown
        // instead.
        LastSeenAt = dto.LastSeenAt.HasValue
            ? dto.LastSeenAt.Value.ToLocalTime().ToString("dd/MM/yyyy HH:mm")
            : "Mai";
        IsRevoked = dto.IsRevoked;
    }

    [RelayCommand]
    private Task RevokeAsync()
    {
        // Busy handling, error reporting and the list reload all take place in the parent command,
        // not in the row.
        return _parent.RevokeClientCommand.ExecuteAsync(Id);
    }

    [RelayCommand]
    private Task DeleteAsync()
    {
        return _parent.DeleteClientCommand.ExecuteAsync(Id);
    }
}
