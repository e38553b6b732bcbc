/*
 * Reacts to changes of the invoice status and of the picked customer. A status change re-raises
 * notifications for the status-based flags, and picking a customer copies that customer's name,
 * tax, address, email and billing data into the Temp fields.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Customers.ValueObjects;
using Lorrenix.Domain.Invoices;
using Lorrenix.Infrastructure.Presentation.ViewModels.Companies;
using System.Linq;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;

public partial class InvoiceDetailViewModel : ViewModelBase
{
    partial void OnStatusChanged(InvoiceStatus value)
    {
        // Any property whose value depends on Status needs its own notification here, or its bound
        // control keeps showing the old state.
        OnPropertyChanged(nameof(CanMarkReady));
        OnPropertyChanged(nameof(IsReadyToSend));
        OnPropertyChanged(nameof(CanMarkDelivered));
        OnPropertyChanged(nameof(CanAcceptReject));
        OnPropertyChanged(nameof(CanCancel));
        OnPropertyChanged(nameof(IsDraft));
        OnPropertyChanged(nameof(IsEditable));
    }

    partial void OnSelectedCustomerChanged(CustomerPickerItem? value)
    {
        // Clearing the picker leaves the previously copied Temp values in place.
        if (value is null) return;
        var dto = value.Dto;
        IsCompany      = dto.Type == CustomerType.Company;
        TempFirstName  = dto.PersonName?.FirstName;
        TempLastName   = dto.PersonName?.LastName;
        TempCompanyName = dto.CompanyName;
        TempFiscalCode = dto.BillingInfo?.FiscalCode;
        TempVatId      = dto.BillingInfo?.VatNumber;
        // Prefers the registered-office address, else the first address. With no addresses, the
        // text fields become empty and the country becomes "IT".
        var addr       = dto.Addresses.FirstOrDefault(a => a.Type == AddressType.RegisteredOffice)
                      ?? dto.Addresses.FirstOrDefault();
        TempStreet        = addr?.Street ?? string.Empty;
        TempStreetNumber  = addr?.StreetNumber;
        TempPostalCode    = addr?.PostalCode ?? string.Empty;
        TempCity          = addr?.City ?? string.Empty;
        TempProvince      = addr?.Province;
        TempAddressCountry = addr?.Country ?? "IT";
        // Takes the primary email, else any email, else null.
        TempEmail      = dto.Contacts.FirstOrDefault(c => c.Type == ContactType.Email && c.IsPrimary)?.Value
                      ?? dto.Contacts.FirstOrDefault(c => c.Type == ContactType.Email)?.Value;
        TempSdiCode    = dto.BillingInfo?.SdiCode;
        TempPecAddress = dto.BillingInfo?.PecAddress;
    }
}
