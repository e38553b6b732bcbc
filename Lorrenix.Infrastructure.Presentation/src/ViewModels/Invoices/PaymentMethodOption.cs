namespace Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;

/// <summary>
/// Represents a ModalitaPagamento for ComboBox binding.
/// </summary>
public sealed record PaymentMethodOption(string Code, string Label);
