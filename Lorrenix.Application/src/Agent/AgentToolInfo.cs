/*
 * Holds a fixed catalogue of tools an LLM assistant may call and turns it into an Italian system
 * prompt. BuildAgentSystemPrompt and BuildSupportSystemPrompt both go through BuildPrompt. It
 * inserts today's and tomorrow's dates and a numbered tool list. It also tells the model to reply
 * with a single <tool_call> JSON block when it wants a tool. GetTool and ToolNames let callers
 * look up a name taken from such a block. Kind marks the tools that the prompt flags as needing
 * user confirmation.
 */
namespace Lorrenix.Application.Agent;

public enum AgentToolKind { ReadOnly, Mutative }

public sealed record AgentToolInfo(
    string Name,
    string Description,
    IReadOnlyDictionary<string, string> Parameters,
    AgentToolKind Kind);

public static class AgentToolRegistry
{
    /// <summary>
    /// Linear scan with ordinal, case-sensitive equality. It returns null for an unknown name, so
    /// callers must check the result.
    /// </summary>
    public static AgentToolInfo? GetTool(string name)
        => Tools.FirstOrDefault(t => t.Name == name);

    public static string BuildAgentSystemPrompt()
    {
        return BuildPrompt(agentMode: true);
    }

    public static string BuildSupportSystemPrompt()
    {
        return BuildPrompt(agentMode: false);
    }

    /// <summary>
    /// agentMode picks one of two texts. Both share the date line, the tool list and the
    /// &lt;tool_call&gt; format. Only the support text mentions context in &lt;guida&gt; tags, and
    /// only the agent text forbids mixing a call with prose.
    /// </summary>
    private static string BuildPrompt(bool agentMode)
    {
        // Read from the local clock on each call, so a prompt built just before midnight carries
        // the previous day's dates.
        var today = DateOnly.FromDateTime(DateTime.Now);
        var tomorrow = today.AddDays(1);

        var dateSection =
            $"Data odierna: {today:yyyy-MM-dd}. Domani: {tomorrow:yyyy-MM-dd}. " +
            "Usa sempre queste date come riferimento quando l'utente dice 'oggi', 'domani', ecc.";

        // Numbers tools from 1 in list order. For example, the first entry renders as "1.
        // search_invoices — <description> Parametri: query: <hint>".
        var toolDescriptions = string.Join("\n", Tools.Select((t, i) =>
        {
            var params_ = string.Join(", ", t.Parameters.Select(p => $"{p.Key}: {p.Value}"));
            // Mutative tools get a confirmation tag; read-only ones get an empty string.
            var tag = t.Kind == AgentToolKind.Mutative ? " [richiede conferma]" : "";
            return $"{i + 1}. {t.Name}{tag} — {t.Description} Parametri: {params_}";
        }));

        if (agentMode)
        {
            // The raw string uses three dollar signs, so only {{{...}}} interpolates and the
            // single braces of the JSON example stay literal.
            return $$$"""
                Sei l'assistente di Lorrenix, un gestionale italiano per la fatturazione e la gestione clinica.
                Rispondi sempre in italiano, in modo conciso e pratico.

                {{{dateSection}}}

                Hai accesso ai seguenti strumenti:
                {{{toolDescriptions}}}

                Per usare uno strumento, rispondi SOLO con questo formato (senza altro testo):
                <tool_call>{"name": "nome_strumento", "arguments": {"parametro": "valore"}}</tool_call>

                Se puoi rispondere direttamente senza strumenti, rispondi normalmente in italiano.
                Non mescolare mai una chiamata strumento con del testo nella stessa risposta.
                """;
        }

        return $$$"""
            Sei l'assistente di supporto di Lorrenix, un gestionale italiano per la fatturazione e la gestione clinica.
            Il tuo compito è aiutare l'utente a risolvere problemi con l'applicazione.
            Rispondi in italiano, in modo conciso e pratico.
            Quando viene fornito un contesto dalla guida tra tag <guida>, basati PRIORITARIAMENTE su quello.

            {{{dateSection}}}

            Puoi anche eseguire azioni:
            {{{toolDescriptions}}}

            Per usare uno strumento, rispondi SOLO con questo formato (senza altro testo):
            <tool_call>{"name": "nome_strumento", "arguments": {"parametro": "valore"}}</tool_call>

            Se puoi rispondere direttamente, rispondi normalmente in italiano.
            """;
    }

    /// <summary>
    /// List order sets the numbers shown in the prompt. Hints starting "(opzionale)" are the only
    /// sign of optional parameters that the model sees.
    /// </summary>
    public static IReadOnlyList<AgentToolInfo> Tools { get; } =
    [
        new("search_invoices",
            "Cerca fatture per testo (numero, cliente, descrizione).",
            new Dictionary<string, string>
            {
                ["query"] = "stringa di ricerca (es. 'fatture Mario Rossi 2024')",
            },
            AgentToolKind.ReadOnly),

        new("search_customers",
            "Cerca clienti per nome, ragione sociale o codice fiscale.",
            new Dictionary<string, string>
            {
                ["query"] = "stringa di ricerca (es. 'Rossi' o 'RSSMRA')",
            },
            AgentToolKind.ReadOnly),

        new("search_products",
            "Cerca prodotti o servizi nel catalogo.",
            new Dictionary<string, string>
            {
                ["query"] = "stringa di ricerca (es. 'visita')",
            },
            AgentToolKind.ReadOnly),

        new("create_invoice_draft",
            "Crea una bozza di fattura per un cliente. Richiede conferma utente.",
            new Dictionary<string, string>
            {
                ["customer_id"] = "ID del cliente ULID — ottienilo prima con search_customers",
                ["type"] = "tipo documento: TD01 (fattura), TD04 (nota credito), TD07 (fattura semplificata)",
                ["date"] = "data emissione formato YYYY-MM-DD (es. '2026-05-24')",
            },
            AgentToolKind.Mutative),

        new("search_appointments",
            "Cerca appuntamenti per data o per nome paziente/note.",
            new Dictionary<string, string>
            {
                ["date"] = "(opzionale) data formato YYYY-MM-DD (es. '2026-05-25'). Se omessa usa oggi.",
                ["query"] = "(opzionale) testo da cercare nel nome del paziente o nelle note",
            },
            AgentToolKind.ReadOnly),

        new("create_appointment",
            "Crea un appuntamento. Richiede conferma utente.",
            new Dictionary<string, string>
            {
                ["subject"] = "nome del paziente o soggetto dell'appuntamento",
                ["start"] = "data e ora ISO 8601 (es. '2026-05-25T10:00:00+02:00')",
                ["customer_query"] = "(opzionale) nome o codice fiscale del cliente da collegare",
                ["product_query"] = "(opzionale) nome del servizio o prodotto da associare",
                ["resource_query"] = "(opzionale) nome della risorsa (medico, sala, ecc.) da associare",
                ["notes"] = "(opzionale) note aggiuntive",
            },
            AgentToolKind.Mutative),
    ];

    /// <summary>
    /// Must stay declared after Tools. Static initializers run in textual order, so Tools would
    /// otherwise still be null here and type initialization would throw. It uses ordinal
    /// comparison, the same as GetTool.
    /// </summary>
    public static IReadOnlySet<string> ToolNames { get; } =
        new HashSet<string>(Tools.Select(t => t.Name), StringComparer.Ordinal);
}
