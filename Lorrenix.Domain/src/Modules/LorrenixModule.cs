/*
 * Thirteen application modules, numbered from zero; GoogleCalendarSync, the last, is 12.
 */
namespace Lorrenix.Domain.Modules;

public enum LorrenixModule
{
    HelpCenter,
    AiAgent,
    AiAgentActions,
    InvoiceSemanticSearch,
    ProductCatalog,
    PassiveInvoiceCycle,
    Operators,
    DataPrivacy,
    Appointments,
    PatientFiles,
    RemoteAccess,
    TesseraSanitaria,
    GoogleCalendarSync
}
