namespace Lorrenix.Infrastructure.Presentation.ViewModels.Agent;

/// <summary>
/// Azione proposta dall'agent AI che richiede conferma esplicita dell'utente
/// prima dell'esecuzione. Non implementa la logica di esecuzione:
/// è un messaggero tra l'agent e la UI di conferma.
/// </summary>
/// <param name="ToolName">Nome dello strumento (es. <c>create_invoice_draft</c>).</param>
/// <param name="Args">Parametri dell'azione da confermare.</param>
public sealed record AgentPendingAction(
    string ToolName,
    IReadOnlyDictionary<string, string> Args
) {
    /// <summary>Descrizione leggibile dell'azione, mostrata nel pannello di conferma.</summary>
    public string Description => ToolName switch {
        "create_invoice_draft" =>
            $"Creare bozza fattura tipo {Args.GetValueOrDefault("type", "TD01")} " +
            $"del {Args.GetValueOrDefault("date", "oggi")}",
        "create_appointment" =>
            $"Creare appuntamento per '{Args.GetValueOrDefault("subject", "?")}' " +
            $"il {Args.GetValueOrDefault("start", "?")}",
        _ => $"Eseguire azione: {ToolName}"
    };

    /// <summary>Stringa compatta degli argomenti per il pannello di conferma.</summary>
    public string FormattedArgs => string.Join(" | ",
        Args.Select(p => $"{p.Key}: {p.Value}"));
}
