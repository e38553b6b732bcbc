/*
 * Routes an untyped request object to the handler class listed for its request type and returns
 * that handler's result as a boxed object. Send pattern-matches the request against a fixed list
 * of command and query types and resolves the matching concrete handler from the service provider
 * held in _sp. It then calls that handler's Handle with the same cancellation token and awaits the
 * result. Request types that are not in the list fall through to a default branch that throws. The
 * using directives let every request and handler type in the switch be written by its simple name,
 * and the cases follow the order of those directives.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Lorrenix.Application.Appointments.Commands.ArchiveAppointmentResource;
using Lorrenix.Application.Appointments.Commands.CreateAppointment;
using Lorrenix.Application.Appointments.Commands.CreateAppointmentResource;
using Lorrenix.Application.Appointments.Commands.DeleteAppointment;
using Lorrenix.Application.Appointments.Commands.DeleteAppointmentFromGoogleCalendar;
using Lorrenix.Application.Appointments.Commands.LinkResourceToOperator;
using Lorrenix.Application.Appointments.Commands.MarkConsentCollected;
using Lorrenix.Application.Appointments.Commands.RecordAppointmentOutcome;
using Lorrenix.Application.Appointments.Commands.RescheduleAppointment;
using Lorrenix.Application.Appointments.Commands.RestoreAppointmentResource;
using Lorrenix.Application.Appointments.Commands.SyncAppointmentToGoogleCalendar;
using Lorrenix.Application.Appointments.Commands.ToggleAppointmentRegularized;
using Lorrenix.Application.Appointments.Commands.UnlinkResourceFromOperator;
using Lorrenix.Application.Appointments.Commands.UpdateAppointment;
using Lorrenix.Application.Appointments.Commands.UpdateAppointmentResource;
using Lorrenix.Application.Appointments.Commands.UpdateAppointmentsModuleSettings;
using Lorrenix.Application.Appointments.Queries.GetAllResources;
using Lorrenix.Application.Appointments.Queries.GetAppointmentById;
using Lorrenix.Application.Appointments.Queries.GetAppointmentGoogleCalendarSyncStatus;
using Lorrenix.Application.Appointments.Queries.GetAppointmentsForCustomer;
using Lorrenix.Application.Appointments.Queries.GetAppointmentsModuleSettings;
using Lorrenix.Application.Appointments.Queries.GetExternalGoogleCalendarEvents;
using Lorrenix.Application.Appointments.Queries.GetResourcesByType;
using Lorrenix.Application.Appointments.Queries.GetWeeklyPlanner;
using Lorrenix.Application.Appointments.Queries.ResolveAppointmentDuration;
using Lorrenix.Application.Catalog.Categories.Commands.ArchiveCategory;
using Lorrenix.Application.Catalog.Categories.Commands.CreateCategory;
using Lorrenix.Application.Catalog.Categories.Commands.UpdateCategory;
using Lorrenix.Application.Catalog.Categories.Queries.GetAllCategories;
using Lorrenix.Application.Catalog.Products.Commands.ArchiveProduct;
using Lorrenix.Application.Catalog.Products.Commands.CreateProduct;
using Lorrenix.Application.Catalog.Products.Commands.UpdateProduct;
using Lorrenix.Application.Catalog.Products.Queries.GetProductsByCategory;
using Lorrenix.Application.Catalog.Products.Queries.SearchProducts;
using Lorrenix.Application.Commercialista.Commands.GenerateMonthlyZip;
using Lorrenix.Application.Commercialista.Commands.SaveAccountantSettings;
using Lorrenix.Application.Commercialista.Queries.GetAccountantSettings;
using Lorrenix.Application.Commercialista.Queries.GetMonthlyZipsStatus;
using Lorrenix.Application.Companies.Commands;
using Lorrenix.Application.Companies.Commands.SetSelectedCompany;
using Lorrenix.Application.Companies.Queries;
using Lorrenix.Application.Companies.Queries.GetAllCompanies;
using Lorrenix.Application.Companies.Queries.GetSelectedCompanyId;
using Lorrenix.Application.Customers.Commands;
using Lorrenix.Application.Customers.Queries;
using Lorrenix.Application.Customers.Queries.SemanticSearchCustomers;
using Lorrenix.Application.DataMigration.FattureInCloud.Commands;
using Lorrenix.Application.Help.Queries.SearchHelp;
using Lorrenix.Application.Invoices.Commands;
using Lorrenix.Application.Invoices.Queries;
using Lorrenix.Application.Invoices.Queries.SemanticSearchInvoices;
using Lorrenix.Application.Operators.Commands.ActivateOperatorsModule;
using Lorrenix.Application.Operators.Commands.ArchiveOperator;
using Lorrenix.Application.Operators.Commands.ChangeOperatorPin;
using Lorrenix.Application.Operators.Commands.CreateOperator;
using Lorrenix.Application.Operators.Commands.EnsureAdminCreated;
using Lorrenix.Application.Operators.Commands.LoginOperator;
using Lorrenix.Application.Operators.Commands.LogoutOperator;
using Lorrenix.Application.Operators.Commands.RestoreOperator;
using Lorrenix.Application.Operators.Commands.SetInactivityTimeout;
using Lorrenix.Application.Operators.Queries.GetActiveOperators;
using Lorrenix.Application.Operators.Queries.GetAllOperators;
using Lorrenix.Application.Operators.Queries.GetOperatorsModuleSettings;
using Lorrenix.Application.PatientFiles.Commands.ArchivePatientFile;
using Lorrenix.Application.PatientFiles.Commands.CloseClinicalEpisode;
using Lorrenix.Application.PatientFiles.Commands.ClosePatientFile;
using Lorrenix.Application.PatientFiles.Commands.CreateBodyChartCustomView;
using Lorrenix.Application.PatientFiles.Commands.DeleteBodyChartCustomView;
using Lorrenix.Application.PatientFiles.Commands.ExportPatientFile;
using Lorrenix.Application.PatientFiles.Commands.ExportPatientFileAuditLog;
using Lorrenix.Application.PatientFiles.Commands.OpenClinicalEpisode;
using Lorrenix.Application.PatientFiles.Commands.OpenPatientFile;
using Lorrenix.Application.PatientFiles.Commands.UpdatePatientFile;
using Lorrenix.Application.PatientFiles.Queries.GetAllBodyChartCustomViews;
using Lorrenix.Application.PatientFiles.Queries.GetPatientFile;
using Lorrenix.Application.PatientFiles.Queries.ListEpisodesForProfile;
using Lorrenix.Application.PatientFiles.Queries.ListPatientFilesForCustomer;
using Lorrenix.Application.PatientFiles.Queries.ListPatientFilesForOperator;
using Lorrenix.Application.Privacy.Commands.AddConsentItem;
using Lorrenix.Application.Privacy.Commands.CheckPrivacySignatureStatus;
using Lorrenix.Application.Privacy.Commands.CompletePrivacySignature;
using Lorrenix.Application.Privacy.Commands.CreateDataSubjectRequest;
using Lorrenix.Application.Privacy.Commands.CreateTreatmentRecord;
using Lorrenix.Application.Privacy.Commands.DeleteConsentItem;
using Lorrenix.Application.Privacy.Commands.DeleteTreatmentRecord;
using Lorrenix.Application.Privacy.Commands.ExtendDataSubjectRequestDeadline;
using Lorrenix.Application.Privacy.Commands.PseudonymizeCustomer;
using Lorrenix.Application.Privacy.Commands.RecordCustomerConsent;
using Lorrenix.Application.Privacy.Commands.RequestPrivacySignature;
using Lorrenix.Application.Privacy.Commands.SetConsentItemActive;
using Lorrenix.Application.Privacy.Commands.UpdateConsentItem;
using Lorrenix.Application.Privacy.Commands.UpdateDataSubjectRequestStatus;
using Lorrenix.Application.Privacy.Commands.UpdatePrivacyNotice;
using Lorrenix.Application.Privacy.Commands.UpdateTreatmentRecord;
using Lorrenix.Application.Privacy.Commands.UploadScannedPrivacyDocument;
using Lorrenix.Application.Privacy.Queries.GetAllPrivacySignatureRequests;
using Lorrenix.Application.Privacy.Queries.GetAuditEntries;
using Lorrenix.Application.Privacy.Queries.GetConsentDefinition;
using Lorrenix.Application.Privacy.Queries.GetConsentHistory;
using Lorrenix.Application.Privacy.Queries.GetDataSubjectRequests;
using Lorrenix.Application.Privacy.Queries.GetSignatureRequestsForCustomer;
using Lorrenix.Application.Privacy.Queries.GetTreatmentRecords;
using Lorrenix.Application.PurchaseInvoices.Commands;
using Lorrenix.Application.PurchaseInvoices.Queries;
using Lorrenix.Application.RemoteAccess.Commands.DeleteRemoteClient;
using Lorrenix.Application.RemoteAccess.Commands.DisableRemoteAccess;
using Lorrenix.Application.RemoteAccess.Commands.EnableRemoteAccess;
using Lorrenix.Application.RemoteAccess.Commands.RegisterRemoteClient;
using Lorrenix.Application.RemoteAccess.Commands.RevokeRemoteClient;
using Lorrenix.Application.RemoteAccess.Commands.StartLanPairing;
using Lorrenix.Application.RemoteAccess.Queries.GetRegisteredClients;
using Lorrenix.Application.RemoteAccess.Queries.GetRemoteAccessStatus;
using Lorrenix.Application.Settings.Commands;
using Lorrenix.Application.Settings.GoogleCalendar.Commands.ConnectGoogleCalendar;
using Lorrenix.Application.Settings.GoogleCalendar.Commands.DisconnectGoogleCalendar;
using Lorrenix.Application.Settings.GoogleCalendar.Commands.PollGoogleCalendarAuth;
using Lorrenix.Application.Settings.GoogleCalendar.Commands.SelectGoogleCalendar;
using Lorrenix.Application.Settings.GoogleCalendar.Commands.SetShowExternalEvents;
using Lorrenix.Application.Settings.GoogleCalendar.Queries.GetGoogleCalendarConnectionStatus;
using Lorrenix.Application.Settings.GoogleCalendar.Queries.ListGoogleCalendars;
using Lorrenix.Application.Settings.Queries;
using Lorrenix.Application.TesseraSanitaria.Commands;
using Lorrenix.Application.TesseraSanitaria.Commands.RecoverStsSubmissions;
using Lorrenix.Application.TesseraSanitaria.Commands.SendStsSubmissions;
using Lorrenix.Application.TesseraSanitaria.Commands.SetStsSubmissionStatus;
using Lorrenix.Application.TesseraSanitaria.Commands.UpdateTesseraSanitariaSettings;
using Lorrenix.Application.TesseraSanitaria.Queries.GetStsSubmissions;
using Lorrenix.Application.TesseraSanitaria.Queries.GetTesseraSanitariaSettings;
using Synaptrix;

namespace Lorrenix.Application.Generated;

public sealed partial class GeneratedMediator : IMediator, ISender
{
    /// <summary>
    /// Takes the request as object, so a caller that holds only an untyped value can still dispatch
    /// it. The returned ValueTask&lt;object?&gt; carries the handler's result boxed, or null when
    /// the handler produced null. As with any ValueTask, the caller should await it once and not
    /// keep it for repeated awaiting. Because the method is async, nothing thrown inside it escapes
    /// synchronously. An unknown request type or a missing handler registration shows up as an
    /// exception when the returned ValueTask is awaited, not at the call itself.
    /// </summary>
    public async ValueTask<object?> Send(object request, CancellationToken cancellationToken = default)
    {
        // Cases are tried in the order they are written and the first type pattern that matches
        // wins. A request whose runtime type derives from a listed type is therefore sent to the
        // handler of that listed type. The compiler rejects a case that an earlier case already
        // covers, so a derived request type must be placed above its base type's case. Callers
        // must pass a non-null request, because a null value matches none of the type patterns.
        // Commands and queries share this one switch, and nothing here treats them differently.
        switch (request)
        {
            // Every case has the same shape. The pattern variable arg is the request already cast
            // to the matched type. The concrete handler class is fetched from _sp with
            // GetRequiredService, and arg plus the caller's cancellationToken go straight to
            // Handle. Handlers are looked up by their concrete class, not by an interface. Each
            // handler class must therefore be registered in the service collection under that
            // class itself. Otherwise GetRequiredService throws its own InvalidOperationException,
            // whose message differs from the one in the default case.
            case ArchiveAppointmentResourceCommand arg:
                // The handler is resolved again on every call, so it has whatever lifetime it was
                // registered with. A transient registration gives a fresh instance per Send, while
                // singleton or scoped registrations are shared within the provider or scope that
                // _sp belongs to. ConfigureAwait(false) lets Send resume on any thread after the
                // handler finishes instead of returning to a captured synchronization context.
                // This avoids a deadlock when a caller on such a context blocks on the result, and
                // it does not change the value returned.
                return await _sp.GetRequiredService<ArchiveAppointmentResourceCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            // Reusing the name arg in every case is legal because a pattern variable declared in a
            // case label is scoped to its own switch section. Adding a new request type needs both
            // a case here and a registration for its handler. Registering the handler alone is not
            // enough, since a type with no case falls through to default.
            case CreateAppointmentCommand arg:
                // The awaited value is returned as object?, so a value-type result is boxed. For
                // example, a handler that returns the int 42 makes Send complete with a boxed 42,
                // which the caller must cast back with (int)result. A reference-type result passes
                // through as the same reference.
                return await _sp.GetRequiredService<CreateAppointmentCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            // Only a Handle that yields a value can sit behind return await. A Handle returning a
            // plain Task or ValueTask with no result would not compile here, so every handler
            // listed in this switch produces a result that Send can hand back.
            case CreateAppointmentResourceCommand arg:
                return await _sp.GetRequiredService<CreateAppointmentResourceCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            // The cancellation token is passed through untouched. Send does not check it before
            // resolving the handler, so the handler's own code alone decides whether and when a
            // cancelled request stops. Send has no timeout of its own, so a handler that ignores
            // the token runs until it finishes.
            case DeleteAppointmentCommand arg:
                return await _sp.GetRequiredService<DeleteAppointmentCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            // Exceptions thrown by a handler are neither caught nor wrapped here. The await
            // rethrows them, so they reach whoever awaits Send's ValueTask unchanged.
            case DeleteAppointmentFromGoogleCalendarCommand arg:
                return await _sp.GetRequiredService<DeleteAppointmentFromGoogleCalendarCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case LinkResourceToOperatorCommand arg:
                return await _sp.GetRequiredService<LinkResourceToOperatorCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            // Within each area, command cases come before query cases and each group is sorted
            // alphabetically by type name, matching the using list. The order carries no meaning
            // between unrelated request types, since a value can match at most one of them.
            // Keeping it sorted makes a missing or duplicated case easier to spot.
            case MarkConsentCollectedCommand arg:
                return await _sp.GetRequiredService<MarkConsentCollectedCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case RecordAppointmentOutcomeCommand arg:
                return await _sp.GetRequiredService<RecordAppointmentOutcomeCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case RescheduleAppointmentCommand arg:
                return await _sp.GetRequiredService<RescheduleAppointmentCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case RestoreAppointmentResourceCommand arg:
                return await _sp.GetRequiredService<RestoreAppointmentResourceCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case SyncAppointmentToGoogleCalendarCommand arg:
                return await _sp.GetRequiredService<SyncAppointmentToGoogleCalendarCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case ToggleAppointmentRegularizedCommand arg:
                return await _sp.GetRequiredService<ToggleAppointmentRegularizedCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case UnlinkResourceFromOperatorCommand arg:
                return await _sp.GetRequiredService<UnlinkResourceFromOperatorCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case UpdateAppointmentCommand arg:
                return await _sp.GetRequiredService<UpdateAppointmentCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case UpdateAppointmentResourceCommand arg:
                return await _sp.GetRequiredService<UpdateAppointmentResourceCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case UpdateAppointmentsModuleSettingsCommand arg:
                return await _sp.GetRequiredService<UpdateAppointmentsModuleSettingsCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            // The Appointments queries start here, after the sixteen Appointments command cases,
            // and are matched the same way. For example, a GetAllResourcesQuery fails those
            // sixteen type tests, matches this pattern, and resolves GetAllResourcesQueryHandler
            // from _sp. Its awaited result becomes the boxed return value of Send.
            case GetAllResourcesQuery arg:
                return await _sp.GetRequiredService<GetAllResourcesQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetAppointmentByIdQuery arg:
                return await _sp.GetRequiredService<GetAppointmentByIdQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetAppointmentGoogleCalendarSyncStatusQuery arg:
                return await _sp.GetRequiredService<GetAppointmentGoogleCalendarSyncStatusQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetAppointmentsForCustomerQuery arg:
                return await _sp.GetRequiredService<GetAppointmentsForCustomerQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetAppointmentsModuleSettingsQuery arg:
                return await _sp.GetRequiredService<GetAppointmentsModuleSettingsQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetExternalGoogleCalendarEventsQuery arg:
                return await _sp.GetRequiredService<GetExternalGoogleCalendarEventsQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetResourcesByTypeQuery arg:
                return await _sp.GetRequiredService<GetResourcesByTypeQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetWeeklyPlannerQuery arg:
                return await _sp.GetRequiredService<GetWeeklyPlannerQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case ResolveAppointmentDurationQuery arg:
                return await _sp.GetRequiredService<ResolveAppointmentDurationQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            // The Catalog area follows as two pairs, category commands and queries and then
            // product commands and queries. These pairs mirror the Catalog.Categories and
            // Catalog.Products namespaces in the using list.
            case ArchiveCategoryCommand arg:
                return await _sp.GetRequiredService<ArchiveCategoryCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case CreateCategoryCommand arg:
                return await _sp.GetRequiredService<CreateCategoryCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case UpdateCategoryCommand arg:
                return await _sp.GetRequiredService<UpdateCategoryCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetAllCategoriesQuery arg:
                return await _sp.GetRequiredService<GetAllCategoriesQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            // Product requests use the same dispatch as categories. Send never looks inside a
            // request, so two requests of the same type always reach the same handler class
            // whatever their contents.
            case ArchiveProductCommand arg:
                return await _sp.GetRequiredService<ArchiveProductCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case CreateProductCommand arg:
                return await _sp.GetRequiredService<CreateProductCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case UpdateProductCommand arg:
                return await _sp.GetRequiredService<UpdateProductCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetProductsByCategoryQuery arg:
                return await _sp.GetRequiredService<GetProductsByCategoryQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case SearchProductsQuery arg:
                return await _sp.GetRequiredService<SearchProductsQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            // The Commercialista area has two commands and two queries. However long a handler
            // such as the one for GenerateMonthlyZipCommand runs, Send simply awaits it. Only the
            // cancellation token can bound that wait, and only if the handler observes it.
            case GenerateMonthlyZipCommand arg:
                return await _sp.GetRequiredService<GenerateMonthlyZipCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case SaveAccountantSettingsCommand arg:
                return await _sp.GetRequiredService<SaveAccountantSettingsCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetAccountantSettingsQuery arg:
                return await _sp.GetRequiredService<GetAccountantSettingsQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetMonthlyZipsStatusQuery arg:
                return await _sp.GetRequiredService<GetMonthlyZipsStatusQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            // From here on, several cases name types brought in by namespace-wide imports such as
            // Lorrenix.Application.Companies.Commands or Lorrenix.Application.Invoices.Commands,
            // rather than by one namespace per request. Every simple name used in this switch must
            // therefore be unique across all imported namespaces. A duplicate name would make the
            // reference ambiguous and stop compilation.
            case AddBankAccountCommand arg:
                return await _sp.GetRequiredService<AddBankAccountCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case AddCompanyContactCommand arg:
                return await _sp.GetRequiredService<AddCompanyContactCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            // GetNextDocumentNumberCommand is dispatched as a command even though its name starts
            // with Get. The switch reads nothing from names, so routing depends only on the
            // runtime type.
            case GetNextDocumentNumberCommand arg:
                return await _sp.GetRequiredService<GetNextDocumentNumberCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case RemoveBankAccountCommand arg:
                return await _sp.GetRequiredService<RemoveBankAccountCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case RemoveCompanyContactCommand arg:
                return await _sp.GetRequiredService<RemoveCompanyContactCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case SaveSupplierInfoCommand arg:
                return await _sp.GetRequiredService<SaveSupplierInfoCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case SetDocumentCounterCommand arg:
                return await _sp.GetRequiredService<SetDocumentCounterCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case SetSelectedCompanyCommand arg:
                return await _sp.GetRequiredService<SetSelectedCompanyCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case UpdateCompanySettingsCommand arg:
                return await _sp.GetRequiredService<UpdateCompanySettingsCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetAllCompaniesQuery arg:
                return await _sp.GetRequiredService<GetAllCompaniesQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetCompanyQuery arg:
                return await _sp.GetRequiredService<GetCompanyQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetDocumentCounterQuery arg:
                return await _sp.GetRequiredService<GetDocumentCounterQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetSelectedCompanyIdQuery arg:
                return await _sp.GetRequiredService<GetSelectedCompanyIdQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            // The Customers area has two separate creation requests, CreateCompanyCustomerCommand
            // and CreatePersonCustomerCommand. The caller picks the handler by building the
            // matching request type, because Send inspects only the runtime type and never the
            // fields.
            case AddAddressCommand arg:
                return await _sp.GetRequiredService<AddAddressCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case AddContactCommand arg:
                return await _sp.GetRequiredService<AddContactCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case CreateCompanyCustomerCommand arg:
                return await _sp.GetRequiredService<CreateCompanyCustomerCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case CreatePersonCustomerCommand arg:
                return await _sp.GetRequiredService<CreatePersonCustomerCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case DeleteCustomerCommand arg:
                return await _sp.GetRequiredService<DeleteCustomerCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case RemoveAddressCommand arg:
                return await _sp.GetRequiredService<RemoveAddressCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case RemoveContactCommand arg:
                return await _sp.GetRequiredService<RemoveContactCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case UpdateCompanyNameCommand arg:
                return await _sp.GetRequiredService<UpdateCompanyNameCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case UpdateCustomerBillingInfoCommand arg:
                return await _sp.GetRequiredService<UpdateCustomerBillingInfoCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case UpdatePersonBirthInfoCommand arg:
                return await _sp.GetRequiredService<UpdatePersonBirthInfoCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case UpdatePersonNameCommand arg:
                return await _sp.GetRequiredService<UpdatePersonNameCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetAllCustomersQuery arg:
                return await _sp.GetRequiredService<GetAllCustomersQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetCustomerByIdQuery arg:
                return await _sp.GetRequiredService<GetCustomerByIdQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            // Semantic search over customers is dispatched like any other query, and Send has no
            // special path for search requests.
            case SemanticSearchCustomersQuery arg:
                return await _sp.GetRequiredService<SemanticSearchCustomersQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            // The data-import and help areas each have a single case. An area with only one
            // request type still needs its case here, because this switch is the only route this
            // method has from a request to its handler.
            case ImportFromFattureInCloudCommand arg:
                return await _sp.GetRequiredService<ImportFromFattureInCloudCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case SearchHelpQuery arg:
                return await _sp.GetRequiredService<SearchHelpQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            // The Invoices commands form the largest group, twenty-eight cases from
            // AcceptInvoiceCommand to ValidateInvoiceXmlCommand. Each invoice operation is its own
            // request type. Separate steps on the same invoice, such as adding a line and then
            // setting withholding tax, are therefore separate Send calls, each resolving its own
            // handler. This method neither orders nor combines those calls.
            case AcceptInvoiceCommand arg:
                return await _sp.GetRequiredService<AcceptInvoiceCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case AddInvoiceLineCommand arg:
                return await _sp.GetRequiredService<AddInvoiceLineCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case AddInvoicePaymentCommand arg:
                return await _sp.GetRequiredService<AddInvoicePaymentCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case AttachInvoiceXmlCommand arg:
                return await _sp.GetRequiredService<AttachInvoiceXmlCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case CancelInvoiceCommand arg:
                return await _sp.GetRequiredService<CancelInvoiceCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case CreateInvoiceCommand arg:
                return await _sp.GetRequiredService<CreateInvoiceCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            // Generating and validating invoice XML are separate request types. Send does not
            // chain them, so any required sequence between GenerateInvoiceXmlCommand and
            // ValidateInvoiceXmlCommand is up to the caller.
            case GenerateInvoiceXmlCommand arg:
                return await _sp.GetRequiredService<GenerateInvoiceXmlCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case LinkInvoiceCustomerIdCommand arg:
                return await _sp.GetRequiredService<LinkInvoiceCustomerIdCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case MarkInvoiceDeliveredCommand arg:
                return await _sp.GetRequiredService<MarkInvoiceDeliveredCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case MarkInvoiceReadyToSendCommand arg:
                return await _sp.GetRequiredService<MarkInvoiceReadyToSendCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case MarkInvoiceSentCommand arg:
                return await _sp.GetRequiredService<MarkInvoiceSentCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case RejectInvoiceCommand arg:
                return await _sp.GetRequiredService<RejectInvoiceCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case RemoveInvoiceLineCommand arg:
                return await _sp.GetRequiredService<RemoveInvoiceLineCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case RemoveInvoicePaymentCommand arg:
                return await _sp.GetRequiredService<RemoveInvoicePaymentCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            // Replacing all payments, adding one payment and removing one payment are three
            // distinct request types with three handlers. Choosing between them is the caller's
            // decision, made by the request type it builds.
            case ReplaceInvoicePaymentsCommand arg:
                return await _sp.GetRequiredService<ReplaceInvoicePaymentsCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case ScaleInvoiceLinesCommand arg:
                return await _sp.GetRequiredService<ScaleInvoiceLinesCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case SendInvoiceCommand arg:
                return await _sp.GetRequiredService<SendInvoiceCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case SetInvoiceDescriptionCommand arg:
                return await _sp.GetRequiredService<SetInvoiceDescriptionCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case SetInvoicePartiesCommand arg:
                return await _sp.GetRequiredService<SetInvoicePartiesCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case SetInvoiceRivalsaCommand arg:
                return await _sp.GetRequiredService<SetInvoiceRivalsaCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case SetInvoiceStampCommand arg:
                return await _sp.GetRequiredService<SetInvoiceStampCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case SetInvoiceTemporaryCustomerCommand arg:
                return await _sp.GetRequiredService<SetInvoiceTemporaryCustomerCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case SetInvoiceWithholdingTaxCommand arg:
                return await _sp.GetRequiredService<SetInvoiceWithholdingTaxCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case UpdateInvoiceCustomerCommand arg:
                return await _sp.GetRequiredService<UpdateInvoiceCustomerCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case UpdateInvoiceIssueDateCommand arg:
                return await _sp.GetRequiredService<UpdateInvoiceIssueDateCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case UpdateInvoiceLineCommand arg:
                return await _sp.GetRequiredService<UpdateInvoiceLineCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case UpdateInvoiceNumberCommand arg:
                return await _sp.GetRequiredService<UpdateInvoiceNumberCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case ValidateInvoiceXmlCommand arg:
                return await _sp.GetRequiredService<ValidateInvoiceXmlCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            // The invoice queries come after the invoice commands. Each filter, whether by
            // customer, status or year, is its own request type and handler rather than one query
            // with options.
            case GetAllInvoicesQuery arg:
                return await _sp.GetRequiredService<GetAllInvoicesQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetInvoiceByIdQuery arg:
                return await _sp.GetRequiredService<GetInvoiceByIdQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetInvoicesByCustomerQuery arg:
                return await _sp.GetRequiredService<GetInvoicesByCustomerQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetInvoicesByStatusQuery arg:
                return await _sp.GetRequiredService<GetInvoicesByStatusQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetInvoicesByYearQuery arg:
                return await _sp.GetRequiredService<GetInvoicesByYearQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case SemanticSearchInvoicesQuery arg:
                return await _sp.GetRequiredService<SemanticSearchInvoicesQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            // Login and logout are ordinary requests here, dispatched like the rest. Send keeps
            // nothing between calls beyond its use of _sp, so whatever they change is held by the
            // handlers or their dependencies.
            case ActivateOperatorsModuleCommand arg:
                return await _sp.GetRequiredService<ActivateOperatorsModuleCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case ArchiveOperatorCommand arg:
                return await _sp.GetRequiredService<ArchiveOperatorCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case ChangeOperatorPinCommand arg:
                return await _sp.GetRequiredService<ChangeOperatorPinCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case CreateOperatorCommand arg:
                return await _sp.GetRequiredService<CreateOperatorCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case EnsureAdminCreatedCommand arg:
                return await _sp.GetRequiredService<EnsureAdminCreatedCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case LoginOperatorCommand arg:
                return await _sp.GetRequiredService<LoginOperatorCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case LogoutOperatorCommand arg:
                return await _sp.GetRequiredService<LogoutOperatorCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case RestoreOperatorCommand arg:
                return await _sp.GetRequiredService<RestoreOperatorCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case SetInactivityTimeoutCommand arg:
                return await _sp.GetRequiredService<SetInactivityTimeoutCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetActiveOperatorsQuery arg:
                return await _sp.GetRequiredService<GetActiveOperatorsQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetAllOperatorsQuery arg:
                return await _sp.GetRequiredService<GetAllOperatorsQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetOperatorsModuleSettingsQuery arg:
                return await _sp.GetRequiredService<GetOperatorsModuleSettingsQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            // The PatientFiles commands cover files, clinical episodes, body chart custom views
            // and exports, ten cases in all, sorted by name.
            case ArchivePatientFileCommand arg:
                return await _sp.GetRequiredService<ArchivePatientFileCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case CloseClinicalEpisodeCommand arg:
                return await _sp.GetRequiredService<CloseClinicalEpisodeCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case ClosePatientFileCommand arg:
                return await _sp.GetRequiredService<ClosePatientFileCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case CreateBodyChartCustomViewCommand arg:
                return await _sp.GetRequiredService<CreateBodyChartCustomViewCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case DeleteBodyChartCustomViewCommand arg:
                return await _sp.GetRequiredService<DeleteBodyChartCustomViewCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case ExportPatientFileCommand arg:
                return await _sp.GetRequiredService<ExportPatientFileCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case ExportPatientFileAuditLogCommand arg:
                return await _sp.GetRequiredService<ExportPatientFileAuditLogCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case OpenClinicalEpisodeCommand arg:
                return await _sp.GetRequiredService<OpenClinicalEpisodeCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case OpenPatientFileCommand arg:
                return await _sp.GetRequiredService<OpenPatientFileCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case UpdatePatientFileCommand arg:
                return await _sp.GetRequiredService<UpdatePatientFileCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetAllBodyChartCustomViewsQuery arg:
                return await _sp.GetRequiredService<GetAllBodyChartCustomViewsQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            // The case uses the type name GetPatientFileByIdQuery, while its using directive names
            // the namespace GetPatientFile. A case must name the request type itself, which need
            // not match the last part of its namespace.
            case GetPatientFileByIdQuery arg:
                return await _sp.GetRequiredService<GetPatientFileByIdQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case ListEpisodesForProfileQuery arg:
                return await _sp.GetRequiredService<ListEpisodesForProfileQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case ListPatientFilesForCustomerQuery arg:
                return await _sp.GetRequiredService<ListPatientFilesForCustomerQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case ListPatientFilesForOperatorQuery arg:
                return await _sp.GetRequiredService<ListPatientFilesForOperatorQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            // The Privacy commands run to eighteen cases. CheckPrivacySignatureStatusCommand is
            // handled as a command despite a name that reads like a query, because the switch
            // matches on type only.
            case AddConsentItemCommand arg:
                return await _sp.GetRequiredService<AddConsentItemCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case CheckPrivacySignatureStatusCommand arg:
                return await _sp.GetRequiredService<CheckPrivacySignatureStatusCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case CompletePrivacySignatureCommand arg:
                return await _sp.GetRequiredService<CompletePrivacySignatureCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case CreateDataSubjectRequestCommand arg:
                return await _sp.GetRequiredService<CreateDataSubjectRequestCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case CreateTreatmentRecordCommand arg:
                return await _sp.GetRequiredService<CreateTreatmentRecordCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case DeleteConsentItemCommand arg:
                return await _sp.GetRequiredService<DeleteConsentItemCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case DeleteTreatmentRecordCommand arg:
                return await _sp.GetRequiredService<DeleteTreatmentRecordCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case ExtendDataSubjectRequestDeadlineCommand arg:
                return await _sp.GetRequiredService<ExtendDataSubjectRequestDeadlineCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case PseudonymizeCustomerCommand arg:
                return await _sp.GetRequiredService<PseudonymizeCustomerCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case RecordCustomerConsentCommand arg:
                return await _sp.GetRequiredService<RecordCustomerConsentCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case RequestPrivacySignatureCommand arg:
                return await _sp.GetRequiredService<RequestPrivacySignatureCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case SetConsentItemActiveCommand arg:
                return await _sp.GetRequiredService<SetConsentItemActiveCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case UpdateConsentItemCommand arg:
                return await _sp.GetRequiredService<UpdateConsentItemCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case UpdateDataSubjectRequestStatusCommand arg:
                return await _sp.GetRequiredService<UpdateDataSubjectRequestStatusCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case UpdatePrivacyNoticeCommand arg:
                return await _sp.GetRequiredService<UpdatePrivacyNoticeCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case UpdateTreatmentRecordCommand arg:
                return await _sp.GetRequiredService<UpdateTreatmentRecordCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case UploadScannedPrivacyDocumentCommand arg:
                return await _sp.GetRequiredService<UploadScannedPrivacyDocumentCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            // The Privacy queries follow the Privacy commands in the same alphabetical layout as
            // the other areas.
            case GetAllPrivacySignatureRequestsQuery arg:
                return await _sp.GetRequiredService<GetAllPrivacySignatureRequestsQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetAuditEntriesQuery arg:
                return await _sp.GetRequiredService<GetAuditEntriesQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetConsentDefinitionQuery arg:
                return await _sp.GetRequiredService<GetConsentDefinitionQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetConsentHistoryQuery arg:
                return await _sp.GetRequiredService<GetConsentHistoryQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetDataSubjectRequestsQuery arg:
                return await _sp.GetRequiredService<GetDataSubjectRequestsQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetSignatureRequestsForCustomerQuery arg:
                return await _sp.GetRequiredService<GetSignatureRequestsForCustomerQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetTreatmentRecordsQuery arg:
                return await _sp.GetRequiredService<GetTreatmentRecordsQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            // The PurchaseInvoices area comes from two namespace-wide imports, so its request
            // types must not share simple names with types in any other imported namespace.
            case AddPurchaseInvoiceLineCommand arg:
                return await _sp.GetRequiredService<AddPurchaseInvoiceLineCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case CreatePurchaseInvoiceCommand arg:
                return await _sp.GetRequiredService<CreatePurchaseInvoiceCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case DiscardPurchaseInvoiceCommand arg:
                return await _sp.GetRequiredService<DiscardPurchaseInvoiceCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case ImportPurchaseInvoicesCommand arg:
                return await _sp.GetRequiredService<ImportPurchaseInvoicesCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case MarkPurchaseInvoiceAsDueCommand arg:
                return await _sp.GetRequiredService<MarkPurchaseInvoiceAsDueCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case MarkPurchaseInvoiceAsPaidCommand arg:
                return await _sp.GetRequiredService<MarkPurchaseInvoiceAsPaidCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case RegisterPurchaseInvoiceCommand arg:
                return await _sp.GetRequiredService<RegisterPurchaseInvoiceCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case RemovePurchaseInvoiceLineCommand arg:
                return await _sp.GetRequiredService<RemovePurchaseInvoiceLineCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case SetCustomerIsSupplierCommand arg:
                return await _sp.GetRequiredService<SetCustomerIsSupplierCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetPurchaseCostKpiQuery arg:
                return await _sp.GetRequiredService<GetPurchaseCostKpiQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetPurchaseInvoiceDetailQuery arg:
                return await _sp.GetRequiredService<GetPurchaseInvoiceDetailQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetPurchaseInvoicesQuery arg:
                return await _sp.GetRequiredService<GetPurchaseInvoicesQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            // The RemoteAccess area handles revoking and deleting a registered client as two
            // distinct request types with their own handlers. A caller wanting both effects must
            // send both requests.
            case DeleteRemoteClientCommand arg:
                return await _sp.GetRequiredService<DeleteRemoteClientCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case DisableRemoteAccessCommand arg:
                return await _sp.GetRequiredService<DisableRemoteAccessCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case EnableRemoteAccessCommand arg:
                return await _sp.GetRequiredService<EnableRemoteAccessCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case RegisterRemoteClientCommand arg:
                return await _sp.GetRequiredService<RegisterRemoteClientCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case RevokeRemoteClientCommand arg:
                return await _sp.GetRequiredService<RevokeRemoteClientCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case StartLanPairingCommand arg:
                return await _sp.GetRequiredService<StartLanPairingCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetRegisteredClientsQuery arg:
                return await _sp.GetRequiredService<GetRegisteredClientsQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetRemoteAccessStatusQuery arg:
                return await _sp.GetRequiredService<GetRemoteAccessStatusQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            // SaveFatturaElettronicaApiSettingsCommand and its matching
            // GetFatturaElettronicaApiSettingsQuery further down are separated by the Google
            // Calendar cases. This mirrors the using order of Settings.Commands, then the
            // Settings.GoogleCalendar namespaces, then Settings.Queries.
            case SaveFatturaElettronicaApiSettingsCommand arg:
                return await _sp.GetRequiredService<SaveFatturaElettronicaApiSettingsCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case ConnectGoogleCalendarCommand arg:
                return await _sp.GetRequiredService<ConnectGoogleCalendarCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case DisconnectGoogleCalendarCommand arg:
                return await _sp.GetRequiredService<DisconnectGoogleCalendarCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            // Each poll is a separate Send that resolves the handler again. Unless that handler is
            // registered as a singleton, any progress kept between polls has to live outside the
            // handler instance.
            case PollGoogleCalendarAuthCommand arg:
                return await _sp.GetRequiredService<PollGoogleCalendarAuthCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case SelectGoogleCalendarCommand arg:
                return await _sp.GetRequiredService<SelectGoogleCalendarCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case SetShowExternalEventsCommand arg:
                return await _sp.GetRequiredService<SetShowExternalEventsCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetGoogleCalendarConnectionStatusQuery arg:
                return await _sp.GetRequiredService<GetGoogleCalendarConnectionStatusQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case ListGoogleCalendarsQuery arg:
                return await _sp.GetRequiredService<ListGoogleCalendarsQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetFatturaElettronicaApiSettingsQuery arg:
                return await _sp.GetRequiredService<GetFatturaElettronicaApiSettingsQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            // The TesseraSanitaria area ends the list. InviaSpeseSanitarieCommand and
            // SendStsSubmissionsCommand are distinct types, and Send routes each to its own
            // handler without relating them.
            case InviaSpeseSanitarieCommand arg:
                return await _sp.GetRequiredService<InviaSpeseSanitarieCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case RecoverStsSubmissionsCommand arg:
                return await _sp.GetRequiredService<RecoverStsSubmissionsCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case SendStsSubmissionsCommand arg:
                return await _sp.GetRequiredService<SendStsSubmissionsCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case SetStsSubmissionStatusCommand arg:
                return await _sp.GetRequiredService<SetStsSubmissionStatusCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case UpdateTesseraSanitariaSettingsCommand arg:
                return await _sp.GetRequiredService<UpdateTesseraSanitariaSettingsCommandHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            case GetStsSubmissionsQuery arg:
                return await _sp.GetRequiredService<GetStsSubmissionsQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            // This is the last of 188 cases. Because matching follows textual order, a
            // GetTesseraSanitariaSettingsQuery reaches this handler only after every one of the
            // 187 earlier type patterns has failed.
            case GetTesseraSanitariaSettingsQuery arg:
                return await _sp.GetRequiredService<GetTesseraSanitariaSettingsQueryHandler>().Handle(arg, cancellationToken).ConfigureAwait(false);
            // This branch is reached when the request's runtime type matches none of the cases.
            // That includes types whose handlers are registered in the service collection but were
            // never given a case here. The message ends with the full type name, so a request of a
            // type MyApp.PingCommand would produce "No handler registered for MyApp.PingCommand".
            default:
                // This is the same exception type that GetRequiredService throws for an
                // unregistered handler. A caller catching InvalidOperationException therefore
                // cannot tell an unknown request from a missing registration by type alone, only
                // by the message. Since Send is async, this throw faults the returned ValueTask
                // instead of escaping the call directly.
                throw new InvalidOperationException("No handler registered for " + request.GetType().FullName);
        }
    }
}
