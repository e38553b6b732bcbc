/*
 * Routes each non-generic request to the one handler class written for its exact runtime type,
 * with no reflection. Send checks the request against a fixed list of type patterns from top to
 * bottom. The first match resolves that handler by its concrete class through GetRequiredService,
 * then awaits its Handle with the same cancellation token. Send returns no value, so a call either
 * completes or faults. A type with no case falls to the default branch, which throws. Adding a
 * request takes its namespace import, a handler alias, a case here and a registration of the
 * handler under its own concrete type.
 */
using Synaptrix;
using Microsoft.Extensions.DependencyInjection;
using Lorrenix.Application.Appointments.Commands.ArchiveAppointmentResource;
using ArchiveAppointmentResourceCommandHandler = Lorrenix.Application.Appointments.Commands.ArchiveAppointmentResource.ArchiveAppointmentResourceCommandHandler;
using Lorrenix.Application.Appointments.Commands.CreateAppointment;
using CreateAppointmentCommandHandler = Lorrenix.Application.Appointments.Commands.CreateAppointment.CreateAppointmentCommandHandler;
using Lorrenix.Application.Appointments.Commands.CreateAppointmentResource;
using CreateAppointmentResourceCommandHandler = Lorrenix.Application.Appointments.Commands.CreateAppointmentResource.CreateAppointmentResourceCommandHandler;
using Lorrenix.Application.Appointments.Commands.DeleteAppointment;
using DeleteAppointmentCommandHandler = Lorrenix.Application.Appointments.Commands.DeleteAppointment.DeleteAppointmentCommandHandler;
using Lorrenix.Application.Appointments.Commands.DeleteAppointmentFromGoogleCalendar;
using DeleteAppointmentFromGoogleCalendarCommandHandler = Lorrenix.Application.Appointments.Commands.DeleteAppointmentFromGoogleCalendar.DeleteAppointmentFromGoogleCalendarCommandHandler;
using Lorrenix.Application.Appointments.Commands.LinkResourceToOperator;
using LinkResourceToOperatorCommandHandler = Lorrenix.Application.Appointments.Commands.LinkResourceToOperator.LinkResourceToOperatorCommandHandler;
using Lorrenix.Application.Appointments.Commands.MarkConsentCollected;
using MarkConsentCollectedCommandHandler = Lorrenix.Application.Appointments.Commands.MarkConsentCollected.MarkConsentCollectedCommandHandler;
using Lorrenix.Application.Appointments.Commands.RecordAppointmentOutcome;
using RecordAppointmentOutcomeCommandHandler = Lorrenix.Application.Appointments.Commands.RecordAppointmentOutcome.RecordAppointmentOutcomeCommandHandler;
using Lorrenix.Application.Appointments.Commands.RescheduleAppointment;
using RescheduleAppointmentCommandHandler = Lorrenix.Application.Appointments.Commands.RescheduleAppointment.RescheduleAppointmentCommandHandler;
using Lorrenix.Application.Appointments.Commands.RestoreAppointmentResource;
using RestoreAppointmentResourceCommandHandler = Lorrenix.Application.Appointments.Commands.RestoreAppointmentResource.RestoreAppointmentResourceCommandHandler;
using Lorrenix.Application.Appointments.Commands.SyncAppointmentToGoogleCalendar;
using SyncAppointmentToGoogleCalendarCommandHandler = Lorrenix.Application.Appointments.Commands.SyncAppointmentToGoogleCalendar.SyncAppointmentToGoogleCalendarCommandHandler;
using Lorrenix.Application.Appointments.Commands.ToggleAppointmentRegularized;
using ToggleAppointmentRegularizedCommandHandler = Lorrenix.Application.Appointments.Commands.ToggleAppointmentRegularized.ToggleAppointmentRegularizedCommandHandler;
using Lorrenix.Application.Appointments.Commands.UnlinkResourceFromOperator;
using UnlinkResourceFromOperatorCommandHandler = Lorrenix.Application.Appointments.Commands.UnlinkResourceFromOperator.UnlinkResourceFromOperatorCommandHandler;
using Lorrenix.Application.Appointments.Commands.UpdateAppointment;
using UpdateAppointmentCommandHandler = Lorrenix.Application.Appointments.Commands.UpdateAppointment.UpdateAppointmentCommandHandler;
using Lorrenix.Application.Appointments.Commands.UpdateAppointmentResource;
using UpdateAppointmentResourceCommandHandler = Lorrenix.Application.Appointments.Commands.UpdateAppointmentResource.UpdateAppointmentResourceCommandHandler;
using Lorrenix.Application.Appointments.Commands.UpdateAppointmentsModuleSettings;
using UpdateAppointmentsModuleSettingsCommandHandler = Lorrenix.Application.Appointments.Commands.UpdateAppointmentsModuleSettings.UpdateAppointmentsModuleSettingsCommandHandler;
using Lorrenix.Application.Appointments.Queries.GetAllResources;
using GetAllResourcesQueryHandler = Lorrenix.Application.Appointments.Queries.GetAllResources.GetAllResourcesQueryHandler;
using Lorrenix.Application.Appointments.Queries.GetAppointmentById;
using GetAppointmentByIdQueryHandler = Lorrenix.Application.Appointments.Queries.GetAppointmentById.GetAppointmentByIdQueryHandler;
using Lorrenix.Application.Appointments.Queries.GetAppointmentGoogleCalendarSyncStatus;
using GetAppointmentGoogleCalendarSyncStatusQueryHandler = Lorrenix.Application.Appointments.Queries.GetAppointmentGoogleCalendarSyncStatus.GetAppointmentGoogleCalendarSyncStatusQueryHandler;
using Lorrenix.Application.Appointments.Queries.GetAppointmentsForCustomer;
using GetAppointmentsForCustomerQueryHandler = Lorrenix.Application.Appointments.Queries.GetAppointmentsForCustomer.GetAppointmentsForCustomerQueryHandler;
using Lorrenix.Application.Appointments.Queries.GetAppointmentsModuleSettings;
using GetAppointmentsModuleSettingsQueryHandler = Lorrenix.Application.Appointments.Queries.GetAppointmentsModuleSettings.GetAppointmentsModuleSettingsQueryHandler;
using Lorrenix.Application.Appointments.Queries.GetExternalGoogleCalendarEvents;
using GetExternalGoogleCalendarEventsQueryHandler = Lorrenix.Application.Appointments.Queries.GetExternalGoogleCalendarEvents.GetExternalGoogleCalendarEventsQueryHandler;
using Lorrenix.Application.Appointments.Queries.GetResourcesByType;
using GetResourcesByTypeQueryHandler = Lorrenix.Application.Appointments.Queries.GetResourcesByType.GetResourcesByTypeQueryHandler;
using Lorrenix.Application.Appointments.Queries.GetWeeklyPlanner;
using GetWeeklyPlannerQueryHandler = Lorrenix.Application.Appointments.Queries.GetWeeklyPlanner.GetWeeklyPlannerQueryHandler;
using Lorrenix.Application.Appointments.Queries.ResolveAppointmentDuration;
using ResolveAppointmentDurationQueryHandler = Lorrenix.Application.Appointments.Queries.ResolveAppointmentDuration.ResolveAppointmentDurationQueryHandler;
using Lorrenix.Application.Catalog.Categories.Commands.ArchiveCategory;
using ArchiveCategoryCommandHandler = Lorrenix.Application.Catalog.Categories.Commands.ArchiveCategory.ArchiveCategoryCommandHandler;
using Lorrenix.Application.Catalog.Categories.Commands.CreateCategory;
using CreateCategoryCommandHandler = Lorrenix.Application.Catalog.Categories.Commands.CreateCategory.CreateCategoryCommandHandler;
using Lorrenix.Application.Catalog.Categories.Commands.UpdateCategory;
using UpdateCategoryCommandHandler = Lorrenix.Application.Catalog.Categories.Commands.UpdateCategory.UpdateCategoryCommandHandler;
using Lorrenix.Application.Catalog.Categories.Queries.GetAllCategories;
using GetAllCategoriesQueryHandler = Lorrenix.Application.Catalog.Categories.Queries.GetAllCategories.GetAllCategoriesQueryHandler;
using Lorrenix.Application.Catalog.Products.Commands.ArchiveProduct;
using ArchiveProductCommandHandler = Lorrenix.Application.Catalog.Products.Commands.ArchiveProduct.ArchiveProductCommandHandler;
using Lorrenix.Application.Catalog.Products.Commands.CreateProduct;
using CreateProductCommandHandler = Lorrenix.Application.Catalog.Products.Commands.CreateProduct.CreateProductCommandHandler;
using Lorrenix.Application.Catalog.Products.Commands.UpdateProduct;
using UpdateProductCommandHandler = Lorrenix.Application.Catalog.Products.Commands.UpdateProduct.UpdateProductCommandHandler;
using Lorrenix.Application.Catalog.Products.Queries.GetProductsByCategory;
using GetProductsByCategoryQueryHandler = Lorrenix.Application.Catalog.Products.Queries.GetProductsByCategory.GetProductsByCategoryQueryHandler;
using Lorrenix.Application.Catalog.Products.Queries.SearchProducts;
using SearchProductsQueryHandler = Lorrenix.Application.Catalog.Products.Queries.SearchProducts.SearchProductsQueryHandler;
using Lorrenix.Application.Commercialista.Commands.GenerateMonthlyZip;
using GenerateMonthlyZipCommandHandler = Lorrenix.Application.Commercialista.Commands.GenerateMonthlyZip.GenerateMonthlyZipCommandHandler;
using Lorrenix.Application.Commercialista.Commands.SaveAccountantSettings;
using SaveAccountantSettingsCommandHandler = Lorrenix.Application.Commercialista.Commands.SaveAccountantSettings.SaveAccountantSettingsCommandHandler;
using Lorrenix.Application.Commercialista.Queries.GetAccountantSettings;
using GetAccountantSettingsQueryHandler = Lorrenix.Application.Commercialista.Queries.GetAccountantSettings.GetAccountantSettingsQueryHandler;
using Lorrenix.Application.Commercialista.Queries.GetMonthlyZipsStatus;
using GetMonthlyZipsStatusQueryHandler = Lorrenix.Application.Commercialista.Queries.GetMonthlyZipsStatus.GetMonthlyZipsStatusQueryHandler;
using Lorrenix.Application.Companies.Commands;
using AddBankAccountCommandHandler = Lorrenix.Application.Companies.Commands.AddBankAccountCommandHandler;
using AddCompanyContactCommandHandler = Lorrenix.Application.Companies.Commands.AddCompanyContactCommandHandler;
using GetNextDocumentNumberCommandHandler = Lorrenix.Application.Companies.Commands.GetNextDocumentNumberCommandHandler;
using RemoveBankAccountCommandHandler = Lorrenix.Application.Companies.Commands.RemoveBankAccountCommandHandler;
using RemoveCompanyContactCommandHandler = Lorrenix.Application.Companies.Commands.RemoveCompanyContactCommandHandler;
using SaveSupplierInfoCommandHandler = Lorrenix.Application.Companies.Commands.SaveSupplierInfoCommandHandler;
using SetDocumentCounterCommandHandler = Lorrenix.Application.Companies.Commands.SetDocumentCounterCommandHandler;
using Lorrenix.Application.Companies.Commands.SetSelectedCompany;
using SetSelectedCompanyCommandHandler = Lorrenix.Application.Companies.Commands.SetSelectedCompany.SetSelectedCompanyCommandHandler;
using UpdateCompanySettingsCommandHandler = Lorrenix.Application.Companies.Commands.UpdateCompanySettingsCommandHandler;
using Lorrenix.Application.Companies.Queries.GetAllCompanies;
using GetAllCompaniesQueryHandler = Lorrenix.Application.Companies.Queries.GetAllCompanies.GetAllCompaniesQueryHandler;
using Lorrenix.Application.Companies.Queries;
using GetCompanyQueryHandler = Lorrenix.Application.Companies.Queries.GetCompanyQueryHandler;
using GetDocumentCounterQueryHandler = Lorrenix.Application.Companies.Queries.GetDocumentCounterQueryHandler;
using Lorrenix.Application.Companies.Queries.GetSelectedCompanyId;
using GetSelectedCompanyIdQueryHandler = Lorrenix.Application.Companies.Queries.GetSelectedCompanyId.GetSelectedCompanyIdQueryHandler;
using Lorrenix.Application.Customers.Commands;
using AddAddressCommandHandler = Lorrenix.Application.Customers.Commands.AddAddressCommandHandler;
using AddContactCommandHandler = Lorrenix.Application.Customers.Commands.AddContactCommandHandler;
using CreateCompanyCustomerCommandHandler = Lorrenix.Application.Customers.Commands.CreateCompanyCustomerCommandHandler;
using CreatePersonCustomerCommandHandler = Lorrenix.Application.Customers.Commands.CreatePersonCustomerCommandHandler;
using DeleteCustomerCommandHandler = Lorrenix.Application.Customers.Commands.DeleteCustomerCommandHandler;
using RemoveAddressCommandHandler = Lorrenix.Application.Customers.Commands.RemoveAddressCommandHandler;
using RemoveContactCommandHandler = Lorrenix.Application.Customers.Commands.RemoveContactCommandHandler;
using UpdateCompanyNameCommandHandler = Lorrenix.Application.Customers.Commands.UpdateCompanyNameCommandHandler;
using UpdateCustomerBillingInfoCommandHandler = Lorrenix.Application.Customers.Commands.UpdateCustomerBillingInfoCommandHandler;
using UpdatePersonBirthInfoCommandHandler = Lorrenix.Application.Customers.Commands.UpdatePersonBirthInfoCommandHandler;
using UpdatePersonNameCommandHandler = Lorrenix.Application.Customers.Commands.UpdatePersonNameCommandHandler;
using Lorrenix.Application.Customers.Queries;
using GetAllCustomersQueryHandler = Lorrenix.Application.Customers.Queries.GetAllCustomersQueryHandler;
using GetCustomerByIdQueryHandler = Lorrenix.Application.Customers.Queries.GetCustomerByIdQueryHandler;
using Lorrenix.Application.Customers.Queries.SemanticSearchCustomers;
using SemanticSearchCustomersQueryHandler = Lorrenix.Application.Customers.Queries.SemanticSearchCustomers.SemanticSearchCustomersQueryHandler;
using Lorrenix.Application.DataMigration.FattureInCloud.Commands;
using ImportFromFattureInCloudCommandHandler = Lorrenix.Application.DataMigration.FattureInCloud.Commands.ImportFromFattureInCloudCommandHandler;
using Lorrenix.Application.Help.Queries.SearchHelp;
using SearchHelpQueryHandler = Lorrenix.Application.Help.Queries.SearchHelp.SearchHelpQueryHandler;
using Lorrenix.Application.Invoices.Commands;
using AcceptInvoiceCommandHandler = Lorrenix.Application.Invoices.Commands.AcceptInvoiceCommandHandler;
using AddInvoiceLineCommandHandler = Lorrenix.Application.Invoices.Commands.AddInvoiceLineCommandHandler;
using AddInvoicePaymentCommandHandler = Lorrenix.Application.Invoices.Commands.AddInvoicePaymentCommandHandler;
using AttachInvoiceXmlCommandHandler = Lorrenix.Application.Invoices.Commands.AttachInvoiceXmlCommandHandler;
using CancelInvoiceCommandHandler = Lorrenix.Application.Invoices.Commands.CancelInvoiceCommandHandler;
using CreateInvoiceCommandHandler = Lorrenix.Application.Invoices.Commands.CreateInvoiceCommandHandler;
using GenerateInvoiceXmlCommandHandler = Lorrenix.Application.Invoices.Commands.GenerateInvoiceXmlCommandHandler;
using LinkInvoiceCustomerIdCommandHandler = Lorrenix.Application.Invoices.Commands.LinkInvoiceCustomerIdCommandHandler;
using MarkInvoiceDeliveredCommandHandler = Lorrenix.Application.Invoices.Commands.MarkInvoiceDeliveredCommandHandler;
using MarkInvoiceReadyToSendCommandHandler = Lorrenix.Application.Invoices.Commands.MarkInvoiceReadyToSendCommandHandler;
using MarkInvoiceSentCommandHandler = Lorrenix.Application.Invoices.Commands.MarkInvoiceSentCommandHandler;
using RejectInvoiceCommandHandler = Lorrenix.Application.Invoices.Commands.RejectInvoiceCommandHandler;
using RemoveInvoiceLineCommandHandler = Lorrenix.Application.Invoices.Commands.RemoveInvoiceLineCommandHandler;
using RemoveInvoicePaymentCommandHandler = Lorrenix.Application.Invoices.Commands.RemoveInvoicePaymentCommandHandler;
using ReplaceInvoicePaymentsCommandHandler = Lorrenix.Application.Invoices.Commands.ReplaceInvoicePaymentsCommandHandler;
using ScaleInvoiceLinesCommandHandler = Lorrenix.Application.Invoices.Commands.ScaleInvoiceLinesCommandHandler;
using SendInvoiceCommandHandler = Lorrenix.Application.Invoices.Commands.SendInvoiceCommandHandler;
using SetInvoiceDescriptionCommandHandler = Lorrenix.Application.Invoices.Commands.SetInvoiceDescriptionCommandHandler;
using SetInvoicePartiesCommandHandler = Lorrenix.Application.Invoices.Commands.SetInvoicePartiesCommandHandler;
using SetInvoiceRivalsaCommandHandler = Lorrenix.Application.Invoices.Commands.SetInvoiceRivalsaCommandHandler;
using SetInvoiceStampCommandHandler = Lorrenix.Application.Invoices.Commands.SetInvoiceStampCommandHandler;
using SetInvoiceTemporaryCustomerCommandHandler = Lorrenix.Application.Invoices.Commands.SetInvoiceTemporaryCustomerCommandHandler;
using SetInvoiceWithholdingTaxCommandHandler = Lorrenix.Application.Invoices.Commands.SetInvoiceWithholdingTaxCommandHandler;
using UpdateInvoiceCustomerCommandHandler = Lorrenix.Application.Invoices.Commands.UpdateInvoiceCustomerCommandHandler;
using UpdateInvoiceIssueDateCommandHandler = Lorrenix.Application.Invoices.Commands.UpdateInvoiceIssueDateCommandHandler;
using UpdateInvoiceLineCommandHandler = Lorrenix.Application.Invoices.Commands.UpdateInvoiceLineCommandHandler;
using UpdateInvoiceNumberCommandHandler = Lorrenix.Application.Invoices.Commands.UpdateInvoiceNumberCommandHandler;
using ValidateInvoiceXmlCommandHandler = Lorrenix.Application.Invoices.Commands.ValidateInvoiceXmlCommandHandler;
using Lorrenix.Application.Invoices.Queries;
using GetAllInvoicesQueryHandler = Lorrenix.Application.Invoices.Queries.GetAllInvoicesQueryHandler;
using GetInvoiceByIdQueryHandler = Lorrenix.Application.Invoices.Queries.GetInvoiceByIdQueryHandler;
using GetInvoicesByCustomerQueryHandler = Lorrenix.Application.Invoices.Queries.GetInvoicesByCustomerQueryHandler;
using GetInvoicesByStatusQueryHandler = Lorrenix.Application.Invoices.Queries.GetInvoicesByStatusQueryHandler;
using GetInvoicesByYearQueryHandler = Lorrenix.Application.Invoices.Queries.GetInvoicesByYearQueryHandler;
using Lorrenix.Application.Invoices.Queries.SemanticSearchInvoices;
using SemanticSearchInvoicesQueryHandler = Lorrenix.Application.Invoices.Queries.SemanticSearchInvoices.SemanticSearchInvoicesQueryHandler;
using Lorrenix.Application.Operators.Commands.ActivateOperatorsModule;
using ActivateOperatorsModuleCommandHandler = Lorrenix.Application.Operators.Commands.ActivateOperatorsModule.ActivateOperatorsModuleCommandHandler;
using Lorrenix.Application.Operators.Commands.ArchiveOperator;
using ArchiveOperatorCommandHandler = Lorrenix.Application.Operators.Commands.ArchiveOperator.ArchiveOperatorCommandHandler;
using Lorrenix.Application.Operators.Commands.ChangeOperatorPin;
using ChangeOperatorPinCommandHandler = Lorrenix.Application.Operators.Commands.ChangeOperatorPin.ChangeOperatorPinCommandHandler;
using Lorrenix.Application.Operators.Commands.CreateOperator;
using CreateOperatorCommandHandler = Lorrenix.Application.Operators.Commands.CreateOperator.CreateOperatorCommandHandler;
using Lorrenix.Application.Operators.Commands.EnsureAdminCreated;
using EnsureAdminCreatedCommandHandler = Lorrenix.Application.Operators.Commands.EnsureAdminCreated.EnsureAdminCreatedCommandHandler;
using Lorrenix.Application.Operators.Commands.LoginOperator;
using LoginOperatorCommandHandler = Lorrenix.Application.Operators.Commands.LoginOperator.LoginOperatorCommandHandler;
using Lorrenix.Application.Operators.Commands.LogoutOperator;
using LogoutOperatorCommandHandler = Lorrenix.Application.Operators.Commands.LogoutOperator.LogoutOperatorCommandHandler;
using Lorrenix.Application.Operators.Commands.RestoreOperator;
using RestoreOperatorCommandHandler = Lorrenix.Application.Operators.Commands.RestoreOperator.RestoreOperatorCommandHandler;
using Lorrenix.Application.Operators.Commands.SetInactivityTimeout;
using SetInactivityTimeoutCommandHandler = Lorrenix.Application.Operators.Commands.SetInactivityTimeout.SetInactivityTimeoutCommandHandler;
using Lorrenix.Application.Operators.Queries.GetActiveOperators;
using GetActiveOperatorsQueryHandler = Lorrenix.Application.Operators.Queries.GetActiveOperators.GetActiveOperatorsQueryHandler;
using Lorrenix.Application.Operators.Queries.GetAllOperators;
using GetAllOperatorsQueryHandler = Lorrenix.Application.Operators.Queries.GetAllOperators.GetAllOperatorsQueryHandler;
using Lorrenix.Application.Operators.Queries.GetOperatorsModuleSettings;
using GetOperatorsModuleSettingsQueryHandler = Lorrenix.Application.Operators.Queries.GetOperatorsModuleSettings.GetOperatorsModuleSettingsQueryHandler;
using Lorrenix.Application.PatientFiles.Commands.CloseClinicalEpisode;
using CloseClinicalEpisodeCommandHandler = Lorrenix.Application.PatientFiles.Commands.CloseClinicalEpisode.CloseClinicalEpisodeCommandHandler;
using Lorrenix.Application.PatientFiles.Commands.ArchivePatientFile;
using ArchivePatientFileCommandHandler = Lorrenix.Application.PatientFiles.Commands.ArchivePatientFile.ArchivePatientFileCommandHandler;
using Lorrenix.Application.PatientFiles.Commands.ClosePatientFile;
using ClosePatientFileCommandHandler = Lorrenix.Application.PatientFiles.Commands.ClosePatientFile.ClosePatientFileCommandHandler;
using Lorrenix.Application.PatientFiles.Commands.CreateBodyChartCustomView;
using CreateBodyChartCustomViewCommandHandler = Lorrenix.Application.PatientFiles.Commands.CreateBodyChartCustomView.CreateBodyChartCustomViewCommandHandler;
using Lorrenix.Application.PatientFiles.Commands.DeleteBodyChartCustomView;
using DeleteBodyChartCustomViewCommandHandler = Lorrenix.Application.PatientFiles.Commands.DeleteBodyChartCustomView.DeleteBodyChartCustomViewCommandHandler;
using Lorrenix.Application.PatientFiles.Commands.ExportPatientFile;
using ExportPatientFileCommandHandler = Lorrenix.Application.PatientFiles.Commands.ExportPatientFile.ExportPatientFileCommandHandler;
using Lorrenix.Application.PatientFiles.Commands.ExportPatientFileAuditLog;
using ExportPatientFileAuditLogCommandHandler = Lorrenix.Application.PatientFiles.Commands.ExportPatientFileAuditLog.ExportPatientFileAuditLogCommandHandler;
using Lorrenix.Application.PatientFiles.Commands.OpenClinicalEpisode;
using OpenClinicalEpisodeCommandHandler = Lorrenix.Application.PatientFiles.Commands.OpenClinicalEpisode.OpenClinicalEpisodeCommandHandler;
using Lorrenix.Application.PatientFiles.Commands.OpenPatientFile;
using OpenPatientFileCommandHandler = Lorrenix.Application.PatientFiles.Commands.OpenPatientFile.OpenPatientFileCommandHandler;
using Lorrenix.Application.PatientFiles.Commands.UpdatePatientFile;
using UpdatePatientFileCommandHandler = Lorrenix.Application.PatientFiles.Commands.UpdatePatientFile.UpdatePatientFileCommandHandler;
using Lorrenix.Application.PatientFiles.Queries;
using Lorrenix.Application.PatientFiles.Queries.GetAllBodyChartCustomViews;
using GetAllBodyChartCustomViewsQueryHandler = Lorrenix.Application.PatientFiles.Queries.GetAllBodyChartCustomViews.GetAllBodyChartCustomViewsQueryHandler;
using Lorrenix.Application.PatientFiles.Queries.GetPatientFile;
using GetPatientFileByIdQueryHandler = Lorrenix.Application.PatientFiles.Queries.GetPatientFile.GetPatientFileByIdQueryHandler;
using Lorrenix.Application.PatientFiles.Queries.ListEpisodesForProfile;
using ListEpisodesForProfileQueryHandler = Lorrenix.Application.PatientFiles.Queries.ListEpisodesForProfile.ListEpisodesForProfileQueryHandler;
using Lorrenix.Application.PatientFiles.Queries.ListPatientFilesForCustomer;
using ListPatientFilesForCustomerQueryHandler = Lorrenix.Application.PatientFiles.Queries.ListPatientFilesForCustomer.ListPatientFilesForCustomerQueryHandler;
using Lorrenix.Application.PatientFiles.Queries.ListPatientFilesForOperator;
using ListPatientFilesForOperatorQueryHandler = Lorrenix.Application.PatientFiles.Queries.ListPatientFilesForOperator.ListPatientFilesForOperatorQueryHandler;
using Lorrenix.Application.Privacy.Commands.AddConsentItem;
using AddConsentItemCommandHandler = Lorrenix.Application.Privacy.Commands.AddConsentItem.AddConsentItemCommandHandler;
using Lorrenix.Application.Privacy.Commands.CheckPrivacySignatureStatus;
using CheckPrivacySignatureStatusCommandHandler = Lorrenix.Application.Privacy.Commands.CheckPrivacySignatureStatus.CheckPrivacySignatureStatusCommandHandler;
using Lorrenix.Application.Privacy.Commands.CompletePrivacySignature;
using CompletePrivacySignatureCommandHandler = Lorrenix.Application.Privacy.Commands.CompletePrivacySignature.CompletePrivacySignatureCommandHandler;
using Lorrenix.Application.Privacy.Commands.CreateDataSubjectRequest;
using CreateDataSubjectRequestCommandHandler = Lorrenix.Application.Privacy.Commands.CreateDataSubjectRequest.CreateDataSubjectRequestCommandHandler;
using Lorrenix.Application.Privacy.Commands.CreateTreatmentRecord;
using CreateTreatmentRecordCommandHandler = Lorrenix.Application.Privacy.Commands.CreateTreatmentRecord.CreateTreatmentRecordCommandHandler;
using Lorrenix.Application.Privacy.Commands.DeleteConsentItem;
using DeleteConsentItemCommandHandler = Lorrenix.Application.Privacy.Commands.DeleteConsentItem.DeleteConsentItemCommandHandler;
using Lorrenix.Application.Privacy.Commands.DeleteTreatmentRecord;
using DeleteTreatmentRecordCommandHandler = Lorrenix.Application.Privacy.Commands.DeleteTreatmentRecord.DeleteTreatmentRecordCommandHandler;
using Lorrenix.Application.Privacy.Commands.ExtendDataSubjectRequestDeadline;
using ExtendDataSubjectRequestDeadlineCommandHandler = Lorrenix.Application.Privacy.Commands.ExtendDataSubjectRequestDeadline.ExtendDataSubjectRequestDeadlineCommandHandler;
using Lorrenix.Application.Privacy.Commands.PseudonymizeCustomer;
using PseudonymizeCustomerCommandHandler = Lorrenix.Application.Privacy.Commands.PseudonymizeCustomer.PseudonymizeCustomerCommandHandler;
using Lorrenix.Application.Privacy.Commands.RecordCustomerConsent;
using RecordCustomerConsentCommandHandler = Lorrenix.Application.Privacy.Commands.RecordCustomerConsent.RecordCustomerConsentCommandHandler;
using Lorrenix.Application.Privacy.Commands.RequestPrivacySignature;
using RequestPrivacySignatureCommandHandler = Lorrenix.Application.Privacy.Commands.RequestPrivacySignature.RequestPrivacySignatureCommandHandler;
using Lorrenix.Application.Privacy.Commands.SetConsentItemActive;
using SetConsentItemActiveCommandHandler = Lorrenix.Application.Privacy.Commands.SetConsentItemActive.SetConsentItemActiveCommandHandler;
using Lorrenix.Application.Privacy.Commands.UpdateConsentItem;
using UpdateConsentItemCommandHandler = Lorrenix.Application.Privacy.Commands.UpdateConsentItem.UpdateConsentItemCommandHandler;
using Lorrenix.Application.Privacy.Commands.UpdateDataSubjectRequestStatus;
using UpdateDataSubjectRequestStatusCommandHandler = Lorrenix.Application.Privacy.Commands.UpdateDataSubjectRequestStatus.UpdateDataSubjectRequestStatusCommandHandler;
using Lorrenix.Application.Privacy.Commands.UpdatePrivacyNotice;
using UpdatePrivacyNoticeCommandHandler = Lorrenix.Application.Privacy.Commands.UpdatePrivacyNotice.UpdatePrivacyNoticeCommandHandler;
using Lorrenix.Application.Privacy.Commands.UpdateTreatmentRecord;
using UpdateTreatmentRecordCommandHandler = Lorrenix.Application.Privacy.Commands.UpdateTreatmentRecord.UpdateTreatmentRecordCommandHandler;
using Lorrenix.Application.Privacy.Commands.UploadScannedPrivacyDocument;
using UploadScannedPrivacyDocumentCommandHandler = Lorrenix.Application.Privacy.Commands.UploadScannedPrivacyDocument.UploadScannedPrivacyDocumentCommandHandler;
using Lorrenix.Application.Privacy.Queries.GetAllPrivacySignatureRequests;
using GetAllPrivacySignatureRequestsQueryHandler = Lorrenix.Application.Privacy.Queries.GetAllPrivacySignatureRequests.GetAllPrivacySignatureRequestsQueryHandler;
using Lorrenix.Application.Privacy.Queries.GetAuditEntries;
using GetAuditEntriesQueryHandler = Lorrenix.Application.Privacy.Queries.GetAuditEntries.GetAuditEntriesQueryHandler;
using Lorrenix.Application.Privacy.Queries.GetConsentDefinition;
using GetConsentDefinitionQueryHandler = Lorrenix.Application.Privacy.Queries.GetConsentDefinition.GetConsentDefinitionQueryHandler;
using Lorrenix.Application.Privacy.Queries.GetConsentHistory;
using GetConsentHistoryQueryHandler = Lorrenix.Application.Privacy.Queries.GetConsentHistory.GetConsentHistoryQueryHandler;
using Lorrenix.Application.Privacy.Queries.GetDataSubjectRequests;
using GetDataSubjectRequestsQueryHandler = Lorrenix.Application.Privacy.Queries.GetDataSubjectRequests.GetDataSubjectRequestsQueryHandler;
using Lorrenix.Application.Privacy.Queries.GetSignatureRequestsForCustomer;
using GetSignatureRequestsForCustomerQueryHandler = Lorrenix.Application.Privacy.Queries.GetSignatureRequestsForCustomer.GetSignatureRequestsForCustomerQueryHandler;
using Lorrenix.Application.Privacy.Queries.GetTreatmentRecords;
using GetTreatmentRecordsQueryHandler = Lorrenix.Application.Privacy.Queries.GetTreatmentRecords.GetTreatmentRecordsQueryHandler;
using Lorrenix.Application.PurchaseInvoices.Commands;
using AddPurchaseInvoiceLineCommandHandler = Lorrenix.Application.PurchaseInvoices.Commands.AddPurchaseInvoiceLineCommandHandler;
using CreatePurchaseInvoiceCommandHandler = Lorrenix.Application.PurchaseInvoices.Commands.CreatePurchaseInvoiceCommandHandler;
using DiscardPurchaseInvoiceCommandHandler = Lorrenix.Application.PurchaseInvoices.Commands.DiscardPurchaseInvoiceCommandHandler;
using ImportPurchaseInvoicesCommandHandler = Lorrenix.Application.PurchaseInvoices.Commands.ImportPurchaseInvoicesCommandHandler;
using MarkPurchaseInvoiceAsDueCommandHandler = Lorrenix.Application.PurchaseInvoices.Commands.MarkPurchaseInvoiceAsDueCommandHandler;
using MarkPurchaseInvoiceAsPaidCommandHandler = Lorrenix.Application.PurchaseInvoices.Commands.MarkPurchaseInvoiceAsPaidCommandHandler;
using RegisterPurchaseInvoiceCommandHandler = Lorrenix.Application.PurchaseInvoices.Commands.RegisterPurchaseInvoiceCommandHandler;
using RemovePurchaseInvoiceLineCommandHandler = Lorrenix.Application.PurchaseInvoices.Commands.RemovePurchaseInvoiceLineCommandHandler;
using SetCustomerIsSupplierCommandHandler = Lorrenix.Application.PurchaseInvoices.Commands.SetCustomerIsSupplierCommandHandler;
using Lorrenix.Application.PurchaseInvoices.Queries;
using GetPurchaseCostKpiQueryHandler = Lorrenix.Application.PurchaseInvoices.Queries.GetPurchaseCostKpiQueryHandler;
using GetPurchaseInvoiceDetailQueryHandler = Lorrenix.Application.PurchaseInvoices.Queries.GetPurchaseInvoiceDetailQueryHandler;
using GetPurchaseInvoicesQueryHandler = Lorrenix.Application.PurchaseInvoices.Queries.GetPurchaseInvoicesQueryHandler;
using Lorrenix.Application.RemoteAccess.Commands.DeleteRemoteClient;
using DeleteRemoteClientCommandHandler = Lorrenix.Application.RemoteAccess.Commands.DeleteRemoteClient.DeleteRemoteClientCommandHandler;
using Lorrenix.Application.RemoteAccess.Commands.DisableRemoteAccess;
using DisableRemoteAccessCommandHandler = Lorrenix.Application.RemoteAccess.Commands.DisableRemoteAccess.DisableRemoteAccessCommandHandler;
using Lorrenix.Application.RemoteAccess.Commands.EnableRemoteAccess;
using EnableRemoteAccessCommandHandler = Lorrenix.Application.RemoteAccess.Commands.EnableRemoteAccess.EnableRemoteAccessCommandHandler;
using Lorrenix.Application.RemoteAccess.Commands.RegisterRemoteClient;
using RegisterRemoteClientCommandHandler = Lorrenix.Application.RemoteAccess.Commands.RegisterRemoteClient.RegisterRemoteClientCommandHandler;
using Lorrenix.Application.RemoteAccess.Commands.RevokeRemoteClient;
using RevokeRemoteClientCommandHandler = Lorrenix.Application.RemoteAccess.Commands.RevokeRemoteClient.RevokeRemoteClientCommandHandler;
using Lorrenix.Application.RemoteAccess.Commands.StartLanPairing;
using StartLanPairingCommandHandler = Lorrenix.Application.RemoteAccess.Commands.StartLanPairing.StartLanPairingCommandHandler;
using Lorrenix.Application.RemoteAccess.Queries.GetRegisteredClients;
using GetRegisteredClientsQueryHandler = Lorrenix.Application.RemoteAccess.Queries.GetRegisteredClients.GetRegisteredClientsQueryHandler;
using Lorrenix.Application.RemoteAccess.Queries.GetRemoteAccessStatus;
using GetRemoteAccessStatusQueryHandler = Lorrenix.Application.RemoteAccess.Queries.GetRemoteAccessStatus.GetRemoteAccessStatusQueryHandler;
using Lorrenix.Application.Settings.Commands;
using SaveFatturaElettronicaApiSettingsCommandHandler = Lorrenix.Application.Settings.Commands.SaveFatturaElettronicaApiSettingsCommandHandler;
using Lorrenix.Application.Settings.GoogleCalendar.Commands.ConnectGoogleCalendar;
using ConnectGoogleCalendarCommandHandler = Lorrenix.Application.Settings.GoogleCalendar.Commands.ConnectGoogleCalendar.ConnectGoogleCalendarCommandHandler;
using Lorrenix.Application.Settings.GoogleCalendar.Commands.DisconnectGoogleCalendar;
using DisconnectGoogleCalendarCommandHandler = Lorrenix.Application.Settings.GoogleCalendar.Commands.DisconnectGoogleCalendar.DisconnectGoogleCalendarCommandHandler;
using Lorrenix.Application.Settings.GoogleCalendar.Commands.PollGoogleCalendarAuth;
using PollGoogleCalendarAuthCommandHandler = Lorrenix.Application.Settings.GoogleCalendar.Commands.PollGoogleCalendarAuth.PollGoogleCalendarAuthCommandHandler;
using Lorrenix.Application.Settings.GoogleCalendar.Commands.SelectGoogleCalendar;
using SelectGoogleCalendarCommandHandler = Lorrenix.Application.Settings.GoogleCalendar.Commands.SelectGoogleCalendar.SelectGoogleCalendarCommandHandler;
using Lorrenix.Application.Settings.GoogleCalendar.Commands.SetShowExternalEvents;
using SetShowExternalEventsCommandHandler = Lorrenix.Application.Settings.GoogleCalendar.Commands.SetShowExternalEvents.SetShowExternalEventsCommandHandler;
using Lorrenix.Application.Settings.GoogleCalendar.Queries.GetGoogleCalendarConnectionStatus;
using GetGoogleCalendarConnectionStatusQueryHandler = Lorrenix.Application.Settings.GoogleCalendar.Queries.GetGoogleCalendarConnectionStatus.GetGoogleCalendarConnectionStatusQueryHandler;
using Lorrenix.Application.Settings.GoogleCalendar.Queries.ListGoogleCalendars;
using ListGoogleCalendarsQueryHandler = Lorrenix.Application.Settings.GoogleCalendar.Queries.ListGoogleCalendars.ListGoogleCalendarsQueryHandler;
using Lorrenix.Application.Settings.Queries;
using GetFatturaElettronicaApiSettingsQueryHandler = Lorrenix.Application.Settings.Queries.GetFatturaElettronicaApiSettingsQueryHandler;
using Lorrenix.Application.TesseraSanitaria.Commands;
using InviaSpeseSanitarieCommandHandler = Lorrenix.Application.TesseraSanitaria.Commands.InviaSpeseSanitarieCommandHandler;
using Lorrenix.Application.TesseraSanitaria.Commands.RecoverStsSubmissions;
using RecoverStsSubmissionsCommandHandler = Lorrenix.Application.TesseraSanitaria.Commands.RecoverStsSubmissions.RecoverStsSubmissionsCommandHandler;
using Lorrenix.Application.TesseraSanitaria.Commands.SendStsSubmissions;
using SendStsSubmissionsCommandHandler = Lorrenix.Application.TesseraSanitaria.Commands.SendStsSubmissions.SendStsSubmissionsCommandHandler;
using Lorrenix.Application.TesseraSanitaria.Commands.SetStsSubmissionStatus;
using SetStsSubmissionStatusCommandHandler = Lorrenix.Application.TesseraSanitaria.Commands.SetStsSubmissionStatus.SetStsSubmissionStatusCommandHandler;
using Lorrenix.Application.TesseraSanitaria.Commands.UpdateTesseraSanitariaSettings;
using UpdateTesseraSanitariaSettingsCommandHandler = Lorrenix.Application.TesseraSanitaria.Commands.UpdateTesseraSanitariaSettings.UpdateTesseraSanitariaSettingsCommandHandler;
using Lorrenix.Application.TesseraSanitaria.Queries.GetStsSubmissions;
using GetStsSubmissionsQueryHandler = Lorrenix.Application.TesseraSanitaria.Queries.GetStsSubmissions.GetStsSubmissionsQueryHandler;
using Lorrenix.Application.TesseraSanitaria.Queries.GetTesseraSanitariaSettings;
using GetTesseraSanitariaSettingsQueryHandler = Lorrenix.Application.TesseraSanitaria.Queries.GetTesseraSanitariaSettings.GetTesseraSanitariaSettingsQueryHandler;

namespace Lorrenix.Application.Generated;

/// <summary>
/// Generated implementation of <see cref="IMediator"/> that links concrete
/// <see cref="IRequest"/> implementations to their handlers via a switch.
/// Avoids runtime reflection and makes all handler paths visible at compile time.
/// </summary>
public sealed partial class GeneratedMediator : IMediator
{
    /// <summary>
    /// Send is async, so any failure inside it is stored in the returned ValueTask and only
    /// surfaces when the caller awaits it, not at the call itself. That covers a missing
    /// registration, a handler exception and the throw in the default branch. The result is a
    /// ValueTask, which should be awaited only once. An omitted cancellationToken is the default
    /// token, which never signals. Send never checks the token itself before dispatching; it only
    /// hands it to the handler.
    /// </summary>
    public async ValueTask Send(IRequest request, CancellationToken cancellationToken = default)
    {
        // The switch matches on the runtime type of request and takes the first case whose type
        // pattern fits. A class derived from a listed type is therefore caught by that listed case
        // unless its own case comes earlier. The compiler rejects any case that an earlier case
        // already covers, so every listed type stays reachable. A type pattern never matches null,
        // so a null request skips every case and lands in default.
        switch (request)
        {
            // Each case resolves its handler by the concrete handler class, not by an interface.
            // That class must be registered under its own type, or GetRequiredService throws
            // InvalidOperationException before Handle runs. The handler name is bound by the using
            // alias at the top of the file to one full name. Alias lookup comes ahead of types
            // brought in by namespace imports, so the name cannot become ambiguous if two imported
            // namespaces hold a type with the same simple name.
            case ArchiveAppointmentResourceCommand req:
                // Handle receives req already typed as the concrete command, so the call binds at
                // compile time to that handler's method for this exact type, with no cast or
                // runtime lookup. The name req is reused in every section, which C# allows because
                // a variable declared in a case label is scoped to its own switch section.
                await _sp.GetRequiredService<ArchiveAppointmentResourceCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                // return ends Send once the handler's work completes. C# forbids one switch
                // section from running into the next, so each section must end in return, break or
                // throw. Here return has the same effect as break because no code follows the
                // switch.
                return;
            // A handler's exception is rethrown by the await as the original exception, not
            // wrapped. Callers of Send therefore catch the same exception type the handler threw,
            // in this case and every other.
            case CreateAppointmentCommand req:
                // ConfigureAwait(false) lets the rest of Send resume on any thread instead of the
                // captured synchronization context. This is harmless because the only step after
                // the await is return. It also removes one continuation that would otherwise have
                // to run on a context a blocked caller may be holding.
                await _sp.GetRequiredService<CreateAppointmentCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case CreateAppointmentResourceCommand req:
                await _sp.GetRequiredService<CreateAppointmentResourceCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case DeleteAppointmentCommand req:
                await _sp.GetRequiredService<DeleteAppointmentCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case DeleteAppointmentFromGoogleCalendarCommand req:
                await _sp.GetRequiredService<DeleteAppointmentFromGoogleCalendarCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case LinkResourceToOperatorCommand req:
                await _sp.GetRequiredService<LinkResourceToOperatorCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case MarkConsentCollectedCommand req:
                await _sp.GetRequiredService<MarkConsentCollectedCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case RecordAppointmentOutcomeCommand req:
                await _sp.GetRequiredService<RecordAppointmentOutcomeCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case RescheduleAppointmentCommand req:
                await _sp.GetRequiredService<RescheduleAppointmentCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case RestoreAppointmentResourceCommand req:
                await _sp.GetRequiredService<RestoreAppointmentResourceCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case SyncAppointmentToGoogleCalendarCommand req:
                await _sp.GetRequiredService<SyncAppointmentToGoogleCalendarCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case ToggleAppointmentRegularizedCommand req:
                await _sp.GetRequiredService<ToggleAppointmentRegularizedCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case UnlinkResourceFromOperatorCommand req:
                await _sp.GetRequiredService<UnlinkResourceFromOperatorCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case UpdateAppointmentCommand req:
                await _sp.GetRequiredService<UpdateAppointmentCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case UpdateAppointmentResourceCommand req:
                await _sp.GetRequiredService<UpdateAppointmentResourceCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case UpdateAppointmentsModuleSettingsCommand req:
                await _sp.GetRequiredService<UpdateAppointmentsModuleSettingsCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            // Queries follow the same void path. Send awaits Handle but has nothing to return, so
            // any result the query handler produces is dropped after the await. A caller that
            // needs the data cannot get it from Send.
            case GetAllResourcesQuery req:
                // GetRequiredService runs again on every Send, and Send keeps no reference to the
                // handler afterwards. Whether each call gets a fresh handler or a shared one
                // therefore depends only on the lifetime the handler was registered with. With a
                // shared registration, the same object can serve several concurrent Send calls at
                // once.
                await _sp.GetRequiredService<GetAllResourcesQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetAppointmentByIdQuery req:
                await _sp.GetRequiredService<GetAppointmentByIdQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetAppointmentGoogleCalendarSyncStatusQuery req:
                await _sp.GetRequiredService<GetAppointmentGoogleCalendarSyncStatusQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetAppointmentsForCustomerQuery req:
                await _sp.GetRequiredService<GetAppointmentsForCustomerQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetAppointmentsModuleSettingsQuery req:
                await _sp.GetRequiredService<GetAppointmentsModuleSettingsQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetExternalGoogleCalendarEventsQuery req:
                await _sp.GetRequiredService<GetExternalGoogleCalendarEventsQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetResourcesByTypeQuery req:
                await _sp.GetRequiredService<GetResourcesByTypeQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetWeeklyPlannerQuery req:
                await _sp.GetRequiredService<GetWeeklyPlannerQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case ResolveAppointmentDurationQuery req:
                await _sp.GetRequiredService<ResolveAppointmentDurationQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            // Catalog requests start here. Moving a case up or down does not change which handler
            // runs, as long as no listed request type derives from another, because each runtime
            // type then matches exactly one case. If one ever does, the more derived case must sit
            // above its base, or the compiler reports it as unreachable.
            case ArchiveCategoryCommand req:
                await _sp.GetRequiredService<ArchiveCategoryCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case CreateCategoryCommand req:
                await _sp.GetRequiredService<CreateCategoryCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case UpdateCategoryCommand req:
                await _sp.GetRequiredService<UpdateCategoryCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetAllCategoriesQuery req:
                await _sp.GetRequiredService<GetAllCategoriesQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case ArchiveProductCommand req:
                await _sp.GetRequiredService<ArchiveProductCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case CreateProductCommand req:
                await _sp.GetRequiredService<CreateProductCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case UpdateProductCommand req:
                await _sp.GetRequiredService<UpdateProductCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetProductsByCategoryQuery req:
                await _sp.GetRequiredService<GetProductsByCategoryQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case SearchProductsQuery req:
                await _sp.GetRequiredService<SearchProductsQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            // The namespace imports bring in only the request types; the handler names still come
            // from their own alias lines. Renaming or moving a handler class therefore means
            // editing its alias line as well as the case that names it.
            case GenerateMonthlyZipCommand req:
                await _sp.GetRequiredService<GenerateMonthlyZipCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case SaveAccountantSettingsCommand req:
                await _sp.GetRequiredService<SaveAccountantSettingsCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetAccountantSettingsQuery req:
                await _sp.GetRequiredService<GetAccountantSettingsQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetMonthlyZipsStatusQuery req:
                await _sp.GetRequiredService<GetMonthlyZipsStatusQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            // Most Companies commands share the single Companies.Commands import.
            // SetSelectedCompanyCommand comes from its own sub-namespace with a separate import.
            // Each handler's alias names its full path either way, so the two layouts sit side by
            // side without a clash.
            case AddBankAccountCommand req:
                await _sp.GetRequiredService<AddBankAccountCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case AddCompanyContactCommand req:
                await _sp.GetRequiredService<AddCompanyContactCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetNextDocumentNumberCommand req:
                await _sp.GetRequiredService<GetNextDocumentNumberCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case RemoveBankAccountCommand req:
                await _sp.GetRequiredService<RemoveBankAccountCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case RemoveCompanyContactCommand req:
                await _sp.GetRequiredService<RemoveCompanyContactCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case SaveSupplierInfoCommand req:
                await _sp.GetRequiredService<SaveSupplierInfoCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case SetDocumentCounterCommand req:
                await _sp.GetRequiredService<SetDocumentCounterCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case SetSelectedCompanyCommand req:
                await _sp.GetRequiredService<SetSelectedCompanyCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case UpdateCompanySettingsCommand req:
                await _sp.GetRequiredService<UpdateCompanySettingsCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            // GetAllCompaniesQuery comes from the GetAllCompanies sub-namespace, while
            // GetCompanyQuery and GetDocumentCounterQuery below come from the shared
            // Companies.Queries import.
            case GetAllCompaniesQuery req:
                await _sp.GetRequiredService<GetAllCompaniesQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetCompanyQuery req:
                await _sp.GetRequiredService<GetCompanyQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetDocumentCounterQuery req:
                await _sp.GetRequiredService<GetDocumentCounterQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetSelectedCompanyIdQuery req:
                await _sp.GetRequiredService<GetSelectedCompanyIdQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            // Every case in the switch names a different handler class, and the customer commands
            // are no exception. A handler that fails to resolve therefore breaks only its own
            // request type, and every other case keeps dispatching.
            case AddAddressCommand req:
                await _sp.GetRequiredService<AddAddressCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case AddContactCommand req:
                await _sp.GetRequiredService<AddContactCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case CreateCompanyCustomerCommand req:
                await _sp.GetRequiredService<CreateCompanyCustomerCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case CreatePersonCustomerCommand req:
                await _sp.GetRequiredService<CreatePersonCustomerCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case DeleteCustomerCommand req:
                await _sp.GetRequiredService<DeleteCustomerCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case RemoveAddressCommand req:
                await _sp.GetRequiredService<RemoveAddressCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case RemoveContactCommand req:
                await _sp.GetRequiredService<RemoveContactCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case UpdateCompanyNameCommand req:
                await _sp.GetRequiredService<UpdateCompanyNameCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case UpdateCustomerBillingInfoCommand req:
                await _sp.GetRequiredService<UpdateCustomerBillingInfoCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case UpdatePersonBirthInfoCommand req:
                await _sp.GetRequiredService<UpdatePersonBirthInfoCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case UpdatePersonNameCommand req:
                await _sp.GetRequiredService<UpdatePersonNameCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetAllCustomersQuery req:
                await _sp.GetRequiredService<GetAllCustomersQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetCustomerByIdQuery req:
                await _sp.GetRequiredService<GetCustomerByIdQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case SemanticSearchCustomersQuery req:
                await _sp.GetRequiredService<SemanticSearchCustomersQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            // ImportFromFattureInCloudCommand and SearchHelpQuery each sit alone in their own
            // namespace. Both follow the same single resolve-and-await, so the caller's await
            // lasts until the handler finishes or stops because it observed the cancellation
            // token.
            case ImportFromFattureInCloudCommand req:
                await _sp.GetRequiredService<ImportFromFattureInCloudCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case SearchHelpQuery req:
                await _sp.GetRequiredService<SearchHelpQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            // Invoice commands form the longest run of cases. Send adds no step of its own between
            // a case and its handler, such as validation or logging. Whatever checks a request
            // needs therefore happen inside its handler or before the call.
            case AcceptInvoiceCommand req:
                await _sp.GetRequiredService<AcceptInvoiceCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case AddInvoiceLineCommand req:
                await _sp.GetRequiredService<AddInvoiceLineCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case AddInvoicePaymentCommand req:
                await _sp.GetRequiredService<AddInvoicePaymentCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case AttachInvoiceXmlCommand req:
                await _sp.GetRequiredService<AttachInvoiceXmlCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case CancelInvoiceCommand req:
                await _sp.GetRequiredService<CancelInvoiceCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case CreateInvoiceCommand req:
                await _sp.GetRequiredService<CreateInvoiceCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GenerateInvoiceXmlCommand req:
                await _sp.GetRequiredService<GenerateInvoiceXmlCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case LinkInvoiceCustomerIdCommand req:
                await _sp.GetRequiredService<LinkInvoiceCustomerIdCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case MarkInvoiceDeliveredCommand req:
                await _sp.GetRequiredService<MarkInvoiceDeliveredCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case MarkInvoiceReadyToSendCommand req:
                await _sp.GetRequiredService<MarkInvoiceReadyToSendCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case MarkInvoiceSentCommand req:
                await _sp.GetRequiredService<MarkInvoiceSentCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case RejectInvoiceCommand req:
                await _sp.GetRequiredService<RejectInvoiceCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case RemoveInvoiceLineCommand req:
                await _sp.GetRequiredService<RemoveInvoiceLineCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case RemoveInvoicePaymentCommand req:
                await _sp.GetRequiredService<RemoveInvoicePaymentCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case ReplaceInvoicePaymentsCommand req:
                await _sp.GetRequiredService<ReplaceInvoicePaymentsCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case ScaleInvoiceLinesCommand req:
                await _sp.GetRequiredService<ScaleInvoiceLinesCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case SendInvoiceCommand req:
                await _sp.GetRequiredService<SendInvoiceCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case SetInvoiceDescriptionCommand req:
                await _sp.GetRequiredService<SetInvoiceDescriptionCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case SetInvoicePartiesCommand req:
                await _sp.GetRequiredService<SetInvoicePartiesCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case SetInvoiceRivalsaCommand req:
                await _sp.GetRequiredService<SetInvoiceRivalsaCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case SetInvoiceStampCommand req:
                await _sp.GetRequiredService<SetInvoiceStampCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case SetInvoiceTemporaryCustomerCommand req:
                await _sp.GetRequiredService<SetInvoiceTemporaryCustomerCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case SetInvoiceWithholdingTaxCommand req:
                await _sp.GetRequiredService<SetInvoiceWithholdingTaxCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case UpdateInvoiceCustomerCommand req:
                await _sp.GetRequiredService<UpdateInvoiceCustomerCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case UpdateInvoiceIssueDateCommand req:
                await _sp.GetRequiredService<UpdateInvoiceIssueDateCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case UpdateInvoiceLineCommand req:
                await _sp.GetRequiredService<UpdateInvoiceLineCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case UpdateInvoiceNumberCommand req:
                await _sp.GetRequiredService<UpdateInvoiceNumberCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case ValidateInvoiceXmlCommand req:
                await _sp.GetRequiredService<ValidateInvoiceXmlCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            // Invoice queries by id, customer, status and year each have their own request type
            // and handler. A case matches on the type only and never reads the request's values.
            // Any further filter therefore needs a new request type and a new case here, not a new
            // value on an existing request.
            case GetAllInvoicesQuery req:
                await _sp.GetRequiredService<GetAllInvoicesQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetInvoiceByIdQuery req:
                await _sp.GetRequiredService<GetInvoiceByIdQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetInvoicesByCustomerQuery req:
                await _sp.GetRequiredService<GetInvoicesByCustomerQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetInvoicesByStatusQuery req:
                await _sp.GetRequiredService<GetInvoicesByStatusQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetInvoicesByYearQuery req:
                await _sp.GetRequiredService<GetInvoicesByYearQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case SemanticSearchInvoicesQuery req:
                await _sp.GetRequiredService<SemanticSearchInvoicesQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            // Operator requests, including login, logout and PIN changes, pass through like any
            // other command. Send keeps no per-call state and reads nothing but the request's
            // type, so the outcome of one Send never changes how the next one is routed.
            case ActivateOperatorsModuleCommand req:
                await _sp.GetRequiredService<ActivateOperatorsModuleCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case ArchiveOperatorCommand req:
                await _sp.GetRequiredService<ArchiveOperatorCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case ChangeOperatorPinCommand req:
                await _sp.GetRequiredService<ChangeOperatorPinCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case CreateOperatorCommand req:
                await _sp.GetRequiredService<CreateOperatorCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case EnsureAdminCreatedCommand req:
                await _sp.GetRequiredService<EnsureAdminCreatedCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case LoginOperatorCommand req:
                await _sp.GetRequiredService<LoginOperatorCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case LogoutOperatorCommand req:
                await _sp.GetRequiredService<LogoutOperatorCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case RestoreOperatorCommand req:
                await _sp.GetRequiredService<RestoreOperatorCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case SetInactivityTimeoutCommand req:
                await _sp.GetRequiredService<SetInactivityTimeoutCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetActiveOperatorsQuery req:
                await _sp.GetRequiredService<GetActiveOperatorsQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetAllOperatorsQuery req:
                await _sp.GetRequiredService<GetAllOperatorsQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetOperatorsModuleSettingsQuery req:
                await _sp.GetRequiredService<GetOperatorsModuleSettingsQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            // The using directives list CloseClinicalEpisode before ArchivePatientFile, while the
            // cases list them the other way round. Using order has no effect in C#, and case order
            // only matters if one request type derives from another.
            case ArchivePatientFileCommand req:
                await _sp.GetRequiredService<ArchivePatientFileCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case CloseClinicalEpisodeCommand req:
                await _sp.GetRequiredService<CloseClinicalEpisodeCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case ClosePatientFileCommand req:
                await _sp.GetRequiredService<ClosePatientFileCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case CreateBodyChartCustomViewCommand req:
                await _sp.GetRequiredService<CreateBodyChartCustomViewCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case DeleteBodyChartCustomViewCommand req:
                await _sp.GetRequiredService<DeleteBodyChartCustomViewCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case ExportPatientFileCommand req:
                await _sp.GetRequiredService<ExportPatientFileCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case ExportPatientFileAuditLogCommand req:
                await _sp.GetRequiredService<ExportPatientFileAuditLogCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case OpenClinicalEpisodeCommand req:
                await _sp.GetRequiredService<OpenClinicalEpisodeCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case OpenPatientFileCommand req:
                await _sp.GetRequiredService<OpenPatientFileCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case UpdatePatientFileCommand req:
                await _sp.GetRequiredService<UpdatePatientFileCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetAllBodyChartCustomViewsQuery req:
                await _sp.GetRequiredService<GetAllBodyChartCustomViewsQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            // GetPatientFileByIdQuery and its handler sit in a namespace named GetPatientFile, not
            // GetPatientFileById. A search by namespace path needs the shorter name.
            case GetPatientFileByIdQuery req:
                await _sp.GetRequiredService<GetPatientFileByIdQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case ListEpisodesForProfileQuery req:
                await _sp.GetRequiredService<ListEpisodesForProfileQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case ListPatientFilesForCustomerQuery req:
                await _sp.GetRequiredService<ListPatientFilesForCustomerQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case ListPatientFilesForOperatorQuery req:
                await _sp.GetRequiredService<ListPatientFilesForOperatorQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            // Privacy requests each live in a namespace named after the request, with one import
            // and one alias per request. Invoices differ: one namespace holds all their commands,
            // and one holds all their queries.
            case AddConsentItemCommand req:
                await _sp.GetRequiredService<AddConsentItemCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case CheckPrivacySignatureStatusCommand req:
                await _sp.GetRequiredService<CheckPrivacySignatureStatusCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case CompletePrivacySignatureCommand req:
                await _sp.GetRequiredService<CompletePrivacySignatureCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case CreateDataSubjectRequestCommand req:
                await _sp.GetRequiredService<CreateDataSubjectRequestCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case CreateTreatmentRecordCommand req:
                await _sp.GetRequiredService<CreateTreatmentRecordCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case DeleteConsentItemCommand req:
                await _sp.GetRequiredService<DeleteConsentItemCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case DeleteTreatmentRecordCommand req:
                await _sp.GetRequiredService<DeleteTreatmentRecordCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case ExtendDataSubjectRequestDeadlineCommand req:
                await _sp.GetRequiredService<ExtendDataSubjectRequestDeadlineCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            // Send never undoes or compensates for anything. If the token is cancelled or the
            // handler throws partway through, whatever the handler already changed stays changed,
            // and only the handler's exception reaches the caller.
            case PseudonymizeCustomerCommand req:
                await _sp.GetRequiredService<PseudonymizeCustomerCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case RecordCustomerConsentCommand req:
                await _sp.GetRequiredService<RecordCustomerConsentCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case RequestPrivacySignatureCommand req:
                await _sp.GetRequiredService<RequestPrivacySignatureCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case SetConsentItemActiveCommand req:
                await _sp.GetRequiredService<SetConsentItemActiveCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case UpdateConsentItemCommand req:
                await _sp.GetRequiredService<UpdateConsentItemCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case UpdateDataSubjectRequestStatusCommand req:
                await _sp.GetRequiredService<UpdateDataSubjectRequestStatusCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case UpdatePrivacyNoticeCommand req:
                await _sp.GetRequiredService<UpdatePrivacyNoticeCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case UpdateTreatmentRecordCommand req:
                await _sp.GetRequiredService<UpdateTreatmentRecordCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case UploadScannedPrivacyDocumentCommand req:
                await _sp.GetRequiredService<UploadScannedPrivacyDocumentCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetAllPrivacySignatureRequestsQuery req:
                await _sp.GetRequiredService<GetAllPrivacySignatureRequestsQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetAuditEntriesQuery req:
                await _sp.GetRequiredService<GetAuditEntriesQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetConsentDefinitionQuery req:
                await _sp.GetRequiredService<GetConsentDefinitionQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetConsentHistoryQuery req:
                await _sp.GetRequiredService<GetConsentHistoryQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetDataSubjectRequestsQuery req:
                await _sp.GetRequiredService<GetDataSubjectRequestsQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetSignatureRequestsForCustomerQuery req:
                await _sp.GetRequiredService<GetSignatureRequestsForCustomerQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetTreatmentRecordsQuery req:
                await _sp.GetRequiredService<GetTreatmentRecordsQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            // Purchase invoice requests come from one Commands import and one Queries import, with
            // each handler pinned by its own alias, in the same layout as sales invoices.
            case AddPurchaseInvoiceLineCommand req:
                await _sp.GetRequiredService<AddPurchaseInvoiceLineCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case CreatePurchaseInvoiceCommand req:
                await _sp.GetRequiredService<CreatePurchaseInvoiceCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case DiscardPurchaseInvoiceCommand req:
                await _sp.GetRequiredService<DiscardPurchaseInvoiceCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case ImportPurchaseInvoicesCommand req:
                await _sp.GetRequiredService<ImportPurchaseInvoicesCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case MarkPurchaseInvoiceAsDueCommand req:
                await _sp.GetRequiredService<MarkPurchaseInvoiceAsDueCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case MarkPurchaseInvoiceAsPaidCommand req:
                await _sp.GetRequiredService<MarkPurchaseInvoiceAsPaidCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case RegisterPurchaseInvoiceCommand req:
                await _sp.GetRequiredService<RegisterPurchaseInvoiceCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case RemovePurchaseInvoiceLineCommand req:
                await _sp.GetRequiredService<RemovePurchaseInvoiceLineCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case SetCustomerIsSupplierCommand req:
                await _sp.GetRequiredService<SetCustomerIsSupplierCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetPurchaseCostKpiQuery req:
                await _sp.GetRequiredService<GetPurchaseCostKpiQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetPurchaseInvoiceDetailQuery req:
                await _sp.GetRequiredService<GetPurchaseInvoiceDetailQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetPurchaseInvoicesQuery req:
                await _sp.GetRequiredService<GetPurchaseInvoicesQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            // Send adds no timeout of its own, so a remote access call here lasts as long as its
            // handler's Handle does. Only the caller's token can end it early, and only if the
            // handler observes that token.
            case DeleteRemoteClientCommand req:
                await _sp.GetRequiredService<DeleteRemoteClientCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case DisableRemoteAccessCommand req:
                await _sp.GetRequiredService<DisableRemoteAccessCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case EnableRemoteAccessCommand req:
                await _sp.GetRequiredService<EnableRemoteAccessCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case RegisterRemoteClientCommand req:
                await _sp.GetRequiredService<RegisterRemoteClientCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case RevokeRemoteClientCommand req:
                await _sp.GetRequiredService<RevokeRemoteClientCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case StartLanPairingCommand req:
                await _sp.GetRequiredService<StartLanPairingCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetRegisteredClientsQuery req:
                await _sp.GetRequiredService<GetRegisteredClientsQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetRemoteAccessStatusQuery req:
                await _sp.GetRequiredService<GetRemoteAccessStatusQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            // SaveFatturaElettronicaApiSettingsCommand comes from Settings.Commands, while the
            // Google Calendar requests below come from separate Settings.GoogleCalendar
            // namespaces. Each has its own alias, so the shared Settings prefix causes no name
            // clash.
            case SaveFatturaElettronicaApiSettingsCommand req:
                await _sp.GetRequiredService<SaveFatturaElettronicaApiSettingsCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case ConnectGoogleCalendarCommand req:
                await _sp.GetRequiredService<ConnectGoogleCalendarCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case DisconnectGoogleCalendarCommand req:
                await _sp.GetRequiredService<DisconnectGoogleCalendarCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            // Send runs the handler once per call and never retries or loops. Any repeated
            // checking is driven by whoever calls Send again.
            case PollGoogleCalendarAuthCommand req:
                await _sp.GetRequiredService<PollGoogleCalendarAuthCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case SelectGoogleCalendarCommand req:
                await _sp.GetRequiredService<SelectGoogleCalendarCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case SetShowExternalEventsCommand req:
                await _sp.GetRequiredService<SetShowExternalEventsCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetGoogleCalendarConnectionStatusQuery req:
                await _sp.GetRequiredService<GetGoogleCalendarConnectionStatusQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case ListGoogleCalendarsQuery req:
                await _sp.GetRequiredService<ListGoogleCalendarsQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetFatturaElettronicaApiSettingsQuery req:
                await _sp.GetRequiredService<GetFatturaElettronicaApiSettingsQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            // InviaSpeseSanitarieCommand comes from the parent TesseraSanitaria.Commands
            // namespace. The submission commands after it each sit in a sub-namespace of their
            // own.
            case InviaSpeseSanitarieCommand req:
                await _sp.GetRequiredService<InviaSpeseSanitarieCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case RecoverStsSubmissionsCommand req:
                await _sp.GetRequiredService<RecoverStsSubmissionsCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case SendStsSubmissionsCommand req:
                await _sp.GetRequiredService<SendStsSubmissionsCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case SetStsSubmissionStatusCommand req:
                await _sp.GetRequiredService<SetStsSubmissionStatusCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case UpdateTesseraSanitariaSettingsCommand req:
                await _sp.GetRequiredService<UpdateTesseraSanitariaSettingsCommandHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetStsSubmissionsQuery req:
                await _sp.GetRequiredService<GetStsSubmissionsQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            case GetTesseraSanitariaSettingsQuery req:
                await _sp.GetRequiredService<GetTesseraSanitariaSettingsQueryHandler>().Handle(req, cancellationToken).ConfigureAwait(false);
                return;
            // default catches any request whose runtime type has no case above, such as a request
            // type added without a matching case here. It also catches a null request, because
            // type patterns never match null.
            default:
                // The message uses the type's full name. For example, a class Foo in namespace A.B
                // reads "No handler registered for A.B.Foo", and a class Inner nested in Outer
                // shows as A.B.Outer+Inner. For a null request, request.GetType() throws
                // NullReferenceException before this exception is built. This message only appears
                // for a type with no case; a case whose handler is not registered fails earlier,
                // inside GetRequiredService. Since Send is async, every one of these exceptions
                // ends up in the faulted ValueTask.
                throw new InvalidOperationException($"No handler registered for {request.GetType().FullName}");
        }
    }
}
