/*
 * Wraps an invoice line DTO as read-only display strings, all formatted once in the constructor,
 * and keeps the DTO itself for internal use.
 */
using Lorrenix.Application.Invoices.DTOs;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Invoices
{
    public sealed class InvoiceLineRowViewModel
    {
        public int LineNumber { get; }
        public string Description { get; }
        public string Quantity { get; }
        public string UnitPrice { get; }
        public string VatRate { get; }
        public string VatNature { get; }
        public string LineTotal { get; }

        internal InvoiceLineDto Dto { get; }

        public InvoiceLineRowViewModel(InvoiceLineDto dto)
        {
            Dto = dto;
            LineNumber = dto.LineNumber;
            Description = dto.Description;
            // TrimEnd drops the trailing space when the unit of measure is empty, so only the
            // formatted number remains.
            Quantity = $"{dto.Quantity:N2} {dto.UnitOfMeasure}".TrimEnd();
            UnitPrice = $"{dto.UnitPrice.Amount:N2} {dto.UnitPrice.Currency}";
            // N0 shows the rate without decimals, e.g. 22 becomes "22%".
            VatRate = $"{dto.VatRate:N0}%";
            VatNature = dto.VatNature;
            LineTotal = $"{dto.LineTotal.Amount:N2} {dto.LineTotal.Currency}";
        }
    }
}
