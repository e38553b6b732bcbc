/*
 * Registers the persistence services. It builds a single master database context, whose
 * constructor is chosen by the encryption and multi-process options. A single company context
 * manager wraps the caller's factory, and the stores shown here read the selected company's
 * database from it on every access. Most repositories and stores are transient, while the hashers,
 * token encryptor, module registry, embedding queue and the factory itself are singletons. All
 * registrations use factories or type mappings that run at resolve time, so the order of the calls
 * does not matter to resolution.
 */
using System;
using BLite.Core.Encryption;
using BLite.Core.Storage;
using Microsoft.Extensions.DependencyInjection;
using Lorrenix.Application.Appointments;
using Lorrenix.Application.Commercialista;
using Lorrenix.Application.Companies;
using Lorrenix.Application.Embedding;
using Lorrenix.Application.Modules;
using Lorrenix.Application.Operators;
using Lorrenix.Application.RemoteAccess;
using Lorrenix.Application.Settings.GoogleCalendar;
using Lorrenix.Application.TesseraSanitaria;
using Lorrenix.Domain.Appointments;
using Lorrenix.Domain.Appointments.GoogleCalendar;
using Lorrenix.Domain.Catalog;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Operators;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.Privacy.Audit;
using Lorrenix.Domain.Privacy.Consents;
using Lorrenix.Domain.Privacy.DataSubjectRequests;
using Lorrenix.Domain.Privacy.ESignature;
using Lorrenix.Domain.Privacy.TreatmentRecords;
using Lorrenix.Domain.PurchaseInvoices;
using Lorrenix.Domain.RemoteAccess;
using Lorrenix.Infrastructure.Persistence.Appointments;
using Lorrenix.Infrastructure.Persistence.Commercialista;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Infrastructure.Persistence.Embedding;
using Lorrenix.Infrastructure.Persistence.GoogleCalendar;
using Lorrenix.Infrastructure.Persistence.Modules;
using Lorrenix.Infrastructure.Persistence.Operators;
using Lorrenix.Infrastructure.Persistence.RemoteAccess;
using Lorrenix.Infrastructure.Persistence.Repositories;
using Lorrenix.Infrastructure.Persistence.Security;
using Lorrenix.Infrastructure.Persistence.TesseraSanitaria;

namespace Lorrenix.Infrastructure.Persistence;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddLorrenixPersistence(
        this IServiceCollection services,
        string masterDatabasePath,
        Func<CompanyId, LorrenixDbContext> companyContextFactory,
        CryptoOptions? masterCrypto = null,
        bool multiProcess = false)
    {
        // Page file options exist only for multi-process access; otherwise config stays null and
        // the default constructors are used.
        PageFileConfig? config = multiProcess
            ? new PageFileConfig { AllowMultiProcessAccess = true }
            : null;

        // Encryption takes precedence and passes config along even when it is null; for example,
        // multiProcess true with no crypto takes the second branch, and neither option takes the
        // third.
        if (masterCrypto is not null)
        {
            services.AddSingleton<LorrenixMasterDbContext>(_ =>
                new LorrenixMasterDbContext(masterDatabasePath, masterCrypto, config));
        }
        else if (config is PageFileConfig cfg)
        {
            services.AddSingleton<LorrenixMasterDbContext>(_ =>
                new LorrenixMasterDbContext(masterDatabasePath, cfg));
        }
        else
        {
            services.AddSingleton<LorrenixMasterDbContext>(_ =>
                new LorrenixMasterDbContext(masterDatabasePath));
        }

        // Singleton so every transient store resolves the same manager and therefore sees the same
        // selected company.
        services.AddSingleton<ICompanyContextManager>(_ =>
            new CompanyContextManager(companyContextFactory));
        // The switch service needs the module registry, which itself only needs the manager, so
        // both resolve without a cycle.
        services.AddSingleton<ICompanySwitchService>(sp =>
            new CompanyContextSwitchService(
                sp.GetRequiredService<ICompanyContextManager>(),
                sp.GetRequiredService<IModuleRegistry>()));

        // Transient: each resolution creates a new instance and holds no company selection of its
        // own.
        services.AddTransient<ICompanyRepository, CompanyRepository>();
        services.AddTransient<ICompanyPreferenceRepository, CompanyPreferenceRepository>();
        services.AddTransient<ICustomerRepository, CustomerRepository>();
        services.AddTransient<IInvoiceRepository, InvoiceRepository>();
        services.AddTransient<IPurchaseInvoiceRepository, PurchaseInvoiceRepository>();
        services.AddTransient<ICategoryRepository, CategoryRepository>();
        services.AddTransient<IProductRepository, ProductRepository>();
        services.AddTransient<IOperatorRepository, OperatorRepository>();
        services.AddTransient<IAuditEntryRepository, AuditEntryRepository>();
        services.AddTransient<IDataSubjectRequestRepository, DataSubjectRequestRepository>();
        services.AddTransient<ITreatmentRecordRepository, TreatmentRecordRepository>();
        services.AddTransient<IConsentDefinitionRepository, ConsentDefinitionRepository>();
        services.AddTransient<IConsentRecordRepository, ConsentRecordRepository>();
        services.AddTransient<IPrivacySignatureRequestRepository, PrivacySignatureRequestRepository>();
        services.AddTransient<IAppointmentRepository, AppointmentRepository>();
        services.AddTransient<IAppointmentResourceRepository, AppointmentResourceRepository>();
        services.AddTransient<IAppointmentsModuleSettingsStore, AppointmentsModuleSettingsStore>();
        services.AddTransient<IPatientClinicalProfileRepository, PatientClinicalProfileRepository>();
        services.AddTransient<IClinicalEpisodeRepository, ClinicalEpisodeRepository>();
        services.AddTransient<IBodyChartCustomViewRepository, BodyChartCustomViewRepository>();
        services.AddTransient<IRemoteClientRepository, RemoteClientRepository>();
        services.AddTransient<IRemoteAccessSettingsStore, RemoteAccessSettingsStore>();
        // Singleton so the PBKDF2 key derivation in its constructor runs once per container.
        services.AddSingleton<ITokenEncryptor, AesGcmTokenEncryptor>();
        services.AddTransient<IGoogleCalendarSettingsStore, GoogleCalendarSettingsStore>();
        services.AddTransient<IGoogleCalendarEventMappingRepository, GoogleCalendarEventMappingRepository>();
        services.AddTransient<ITesseraSanitariaSettingsStore, TesseraSanitariaSettingsStore>();
        services.AddTransient<IStsSubmissionQueue, StsSubmissionQueue>();
        services.AddTransient<IAccountantSettingsStore, AccountantSettingsStore>();
        services.AddTransient<ICommercialZipService, CommercialZipService>();
        services.AddSingleton<IPinHasher, PinHasher>();
        services.AddSingleton<ITokenHasher, TokenHasher>();
        services.AddTransient<IOperatorsModuleSettingsStore, OperatorsModuleSettingsStore>();
        services.AddSingleton<IModuleRegistry>(sp =>
            new ModuleRegistry(sp.GetRequiredService<ICompanyContextManager>()));
        services.AddSingleton<IEmbeddingQueue, EmbeddingQueueService>();
        // Exposes the same factory given to the manager, so consumers can open a context for a
        // specific company directly.
        services.AddSingleton<Func<CompanyId, LorrenixDbContext>>(_ => companyContextFactory);

        return services;
    }
}
