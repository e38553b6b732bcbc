/*
 * Wraps one address DTO for display in a list, exposing its fields read-only. The Remove and Edit
 * commands go to callbacks supplied by the owner, and each passes this item so the owner knows
 * which address was acted on.
 */
using System;
using CommunityToolkit.Mvvm.Input;
using Lorrenix.Application.Customers.DTOs;
using Lorrenix.Domain.Customers.ValueObjects;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Customers;

public partial class AddressItemViewModel : ViewModelBase
{
    private readonly Action<AddressItemViewModel> _onRemove;
    private readonly Action<AddressItemViewModel> _onEdit;

    /// <summary>
    /// The properties below read straight from this DTO and have no setters of their own.
    /// </summary>
    public AddressDto Dto { get; }
    public Lorrenix.Domain.Customers.ValueObjects.AddressType Type => Dto.Type;
    public string Street => Dto.Street;
    public string StreetNumber => Dto.StreetNumber;
    public string City => Dto.City;
    public string Province => Dto.Province;
    public string PostalCode => Dto.PostalCode;
    public string Country => Dto.Country;

    public AddressItemViewModel(AddressDto dto, Action<AddressItemViewModel> onRemove, Action<AddressItemViewModel> onEdit)
    {
        Dto = dto;
        _onRemove = onRemove;
        _onEdit = onEdit;
    }

    /// <summary>
    /// The item does not remove itself; the owner's callback decides what removal means.
    /// </summary>
    [RelayCommand]
    private void Remove() => _onRemove(this);

    [RelayCommand]
    private void Edit() => _onEdit(this);
}
