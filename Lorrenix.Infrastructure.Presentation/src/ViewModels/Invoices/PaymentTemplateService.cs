namespace Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;

using Lorrenix.Application.Invoices.Commands;

/// <summary>
/// Generates predefined payment schedule templates.
/// Each template produces a deterministic set of <see cref="PaymentEntryDto"/>
/// based on the document total and a base date.
/// </summary>
public static class PaymentTemplateService
{
    /// <summary>All available templates in a stable display order.</summary>
    public static IReadOnlyList<PaymentTemplateOption> AllTemplates =>
    [
        new PaymentTemplateOption("immediate", "Immediato"),
        new PaymentTemplateOption("30gg", "30 gg"),
        new PaymentTemplateOption("60gg", "60 gg"),
        new PaymentTemplateOption("90gg", "90 gg"),
        new PaymentTemplateOption("30gg-dffm", "30 gg dffm"),
        new PaymentTemplateOption("60gg-dffm", "60 gg dffm"),
        new PaymentTemplateOption("30-60gg", "30/60 gg"),
        new PaymentTemplateOption("30-60gg-dffm", "30/60 gg dffm"),
        new PaymentTemplateOption("30-60-90gg", "30/60/90 gg"),
        new PaymentTemplateOption("30-60-90gg-dffm", "30/60/90 gg dffm"),
        new PaymentTemplateOption("60-90-120gg", "60/90/120 gg"),
        new PaymentTemplateOption("riba-30gg", "Ri.Ba. 30 gg"),
        new PaymentTemplateOption("riba-60gg", "Ri.Ba. 60 gg"),
        new PaymentTemplateOption("riba-30-60gg", "Ri.Ba. 30/60 gg"),
    ];

    /// <summary>
    /// Generates payment entries for a given template code, total amount and base date.
    /// The last installment receives any rounding remainder so the sum matches exactly.
    /// </summary>
    public static IReadOnlyList<PaymentEntryDto> Generate(
        string templateCode, decimal totalAmount, DateOnly baseDate)
    {
        // Any code not listed here falls back to one bank-transfer instalment due on the base
        // date, so an unknown code never throws.
        var (days, defaultMethod, dffm) = templateCode switch
        {
            "immediate" => (new[] { 0 }, "Cash", false),
            "30gg" => (new[] { 30 }, "BankTransfer", false),
            "60gg" => (new[] { 60 }, "BankTransfer", false),
            "90gg" => (new[] { 90 }, "BankTransfer", false),
            "30gg-dffm" => (new[] { 30 }, "BankTransfer", true),
            "60gg-dffm" => (new[] { 60 }, "BankTransfer", true),
            "30-60gg" => (new[] { 30, 60 }, "BankTransfer", false),
            "30-60gg-dffm" => (new[] { 30, 60 }, "BankTransfer", true),
            "30-60-90gg" => (new[] { 30, 60, 90 }, "BankTransfer", false),
            "30-60-90gg-dffm" => (new[] { 30, 60, 90 }, "BankTransfer", true),
            "60-90-120gg" => (new[] { 60, 90, 120 }, "BankTransfer", false),
            "riba-30gg" => (new[] { 30 }, "Riba", false),
            "riba-60gg" => (new[] { 60 }, "Riba", false),
            "riba-30-60gg" => (new[] { 30, 60 }, "Riba", false),
            _ => (new[] { 0 }, "BankTransfer", false),
        };

        var installmentCount = days.Length;
        var entries = new List<PaymentEntryDto>(installmentCount);

        for (var i = 0; i < installmentCount; i++)
        {
            // Every instalment but the last is the rounded share; the last takes the rest so the
            // sum is exact. E.g. 100 over 3: 33.33, 33.33, then 100 − 66.66 = 33.34.
            var amount = i < installmentCount - 1
                ? Math.Round(totalAmount / installmentCount, 2, MidpointRounding.AwayFromZero)
                : totalAmount - Math.Round(totalAmount / installmentCount, 2, MidpointRounding.AwayFromZero) * (installmentCount - 1);

            // Each offset is counted from the same base date (or from its month end), not from the
            // previous due date.
            var dueDate = ComputeDueDate(baseDate, days[i], dffm);

            // Only method, amount and due date are set; the other five fields stay null.
            entries.Add(new PaymentEntryDto(
                defaultMethod,
                amount,
                dueDate,
                null,
                null,
                null,
                null,
                null));
        }

        return entries;
    }

    private static DateOnly ComputeDueDate(DateOnly baseDate, int days, bool dffm)
    {
        // A plain day count from the base date, with no month-end step.
        if (!dffm)
            return baseDate.AddDays(days);

        // Fine Fattura Fine Mese: move to end of current month, then add N more days.
        var endOfMonth = new DateOnly(baseDate.Year, baseDate.Month, DateTime.DaysInMonth(baseDate.Year, baseDate.Month));
        // E.g. base 15 Jan and 30 days dffm gives 31 Jan + 30 = 2 Mar in a non-leap year, or 1 Mar
        // in a leap year.
        return endOfMonth.AddDays(days);
    }
}
