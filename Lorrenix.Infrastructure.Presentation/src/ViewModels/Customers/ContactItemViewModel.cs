/*
 * Wraps one contact for a list row, exposing its type, value and primary flag, and routes remove
 * and edit to callbacks supplied by the owner.
 */
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.Customers.DTOs;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Customers;

public partial class ContactItemViewModel : ViewModelBase
{
    public ContactItemViewModel(ContactDto dto, Action<ContactItemViewModel> onRemove, Action<ContactItemViewModel> onEdit)
    {
        Dto = dto;
        _onRemove = onRemove;
        _onEdit = onEdit;
    }

    private readonly Action<ContactItemViewModel> _onRemove;
    private readonly Action<ContactItemViewModel> _onEdit;

    public ContactDto Dto { get; }
    public string Type => Dto.Type.ToString();
    public string Value => Dto.Value;
    public bool IsPrimary => Dto.IsPrimary;

    /// <summary>
    /// Passes this item to the callback, so the owner knows which row to remove or edit.
    /// </summary>
    [RelayCommand]
    private void Remove() => _onRemove(this);

    [RelayCommand]
    private void Edit() => _onEdit(this);
}
