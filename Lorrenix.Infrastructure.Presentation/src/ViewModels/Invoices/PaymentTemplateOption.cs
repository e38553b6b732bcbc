namespace Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;

/// <summary>
/// Represents a predefined payment schedule template for the ComboBox binding.
/// </summary>
public sealed record PaymentTemplateOption(string Code, string Label);
