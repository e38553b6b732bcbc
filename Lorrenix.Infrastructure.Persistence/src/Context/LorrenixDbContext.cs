/*
 * Defines the embedded document store's schema on top of BLite by subclassing DocumentDbContext.
 * Each stored document type gets a typed collection property. OnModelCreating registers id
 * converters, single-field indexes, age-based retention rules on a DateTime field, and
 * 384-dimension cosine vector indexes. InitializeCollections fills every property with a new
 * mapper instance, and Set<TId, T> resolves a collection from its exact key and document type for
 * generic callers. OpenTypedSession builds a nested session whose collections all share one
 * BLiteSession, so commit, transaction and rollback act on writes made through any of them
 * together. Adding a document type means updating the property list, InitializeCollections, Set,
 * and the session's property list and constructor.
 */
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Catalog;
using Lorrenix.Domain.Operators;
using Lorrenix.Domain.Privacy.Audit;
using Lorrenix.Domain.Privacy.DataSubjectRequests;
using Lorrenix.Domain.Privacy.TreatmentRecords;
using Lorrenix.Domain.Privacy.Consents;
using Lorrenix.Domain.Appointments;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.PurchaseInvoices;
using Lorrenix.Infrastructure.Persistence.Documents;
using BLite.Core;
using BLite.Core.Collections;
using BLite.Core.Encryption;
using BLite.Core.KeyValue;
using BLite.Core.Metadata;
using BLite.Core.Storage;

namespace Lorrenix.Infrastructure.Persistence.Context;

/// <summary>
/// The class is not partial, so _disposed, CreateCollection, CreateSessionCollection and
/// OpenSession, which this class uses but does not declare, come from DocumentDbContext. The nested
/// session class reaches them through the context instance it is given.
/// </summary>
public class LorrenixDbContext : DocumentDbContext
{
    /// <summary>
    /// The null! initializer only silences the nullable warning. The property holds null until
    /// InitializeCollections assigns it, so code that reads it earlier gets null. Its CustomerId
    /// key is paired with CustomerIdConverter in OnModelCreating.
    /// </summary>
    public DocumentCollection<CustomerId, CustomerDocument> Customers { get; set; } = null!;
    /// <summary>
    /// Keyed by InvoiceId, which OnModelCreating pairs with InvoiceIdConverter. The Invoices
    /// property is assigned in InitializeCollections like every other collection here.
    /// </summary>
    public DocumentCollection<InvoiceId, InvoiceDocument> Invoices { get; set; } = null!;

    /// <summary>
    /// Keyed by a plain string rather than a typed id, so OnModelCreating registers no converter
    /// for it. None of the string-keyed collections in this class gets a converter, an index or a
    /// retention rule there.
    /// </summary>
    public DocumentCollection<string, ModuleSettingsDocument> ModuleSettings { get; set; } = null!;
    public DocumentCollection<CategoryId, CategoryDocument> Categories { get; set; } = null!;
    public DocumentCollection<ProductId, ProductDocument> Products { get; set; } = null!;
    public DocumentCollection<PurchaseInvoiceId, PurchaseInvoiceDocument> PurchaseInvoices { get; set; } = null!;
    public DocumentCollection<OperatorId, OperatorDocument> Operators { get; set; } = null!;
    /// <summary>
    /// A separate settings collection from ModuleSettings, with its own document type. Set keeps
    /// the two apart only by that document type, since both use string keys.
    /// </summary>
    public DocumentCollection<string, OperatorsModuleSettingsDocument> OperatorsModuleSettings { get; set; } = null!;

    /// <summary>
    /// Audit entries carry the shortest retention window configured in OnModelCreating (720 days,
    /// against 1825 or 3650 for the others).
    /// </summary>
    public DocumentCollection<AuditEntryId, AuditEntryDocument> AuditEntries { get; set; } = null!;
    public DocumentCollection<DataSubjectRequestId, DataSubjectRequestDocument> DataSubjectRequests { get; set; } = null!;
    public DocumentCollection<TreatmentRecordId, TreatmentRecordDocument> TreatmentRecords { get; set; } = null!;
    public DocumentCollection<ConsentDefinitionId, ConsentDefinitionDocument> ConsentDefinitions { get; set; } = null!;
    /// <summary>
    /// Consent records have a retention rule and indexes, while the ConsentDefinitions collection
    /// above only gets its id converter.
    /// </summary>
    public DocumentCollection<ConsentRecordId, ConsentRecordDocument> ConsentRecords { get; set; } = null!;

    /// <summary>
    /// Appointments, appointment resources and remote clients all use Guid keys with no converter.
    /// Set therefore tells these three apart only by their document type.
    /// </summary>
    public DocumentCollection<Guid, AppointmentDocument> Appointments { get; set; } = null!;
    public DocumentCollection<Guid, AppointmentResourceDocument> AppointmentResources { get; set; } = null!;
    public DocumentCollection<string, AppointmentsModuleSettingsDocument> AppointmentsModuleSettings { get; set; } = null!;

    // Cartella clinica
    public DocumentCollection<PatientClinicalProfileId, PatientClinicalProfileDocument> PatientClinicalProfiles { get; set; } = null!;
    /// <summary>
    /// Clinical episodes are indexed by PatientClinicalProfileId, which links each episode document
    /// to a profile in the PatientClinicalProfiles collection.
    /// </summary>
    public DocumentCollection<ClinicalEpisodeId, ClinicalEpisodeDocument> ClinicalEpisodes { get; set; } = null!;
    /// <summary>
    /// Keyed by string, like the settings collections, so it gets no model configuration in
    /// OnModelCreating.
    /// </summary>
    public DocumentCollection<string, BodyChartCustomViewDocument> BodyChartCustomViews { get; set; } = null!;
    public DocumentCollection<string, PrivacySignatureRequestDocument> PrivacySignatureRequests { get; set; } = null!;

    /// <summary>
    /// Guid-keyed. OnModelCreating adds only an IsRevoked index for this type.
    /// </summary>
    public DocumentCollection<Guid, RemoteClientDocument> RemoteClients { get; set; } = null!;
    public DocumentCollection<string, RemoteAccessSettingsDocument> RemoteAccessSettings { get; set; } = null!;

    // Google Calendar
    public DocumentCollection<string, GoogleCalendarEventMappingDocument> GoogleCalendarEventMappings { get; set; } = null!;
    public DocumentCollection<string, GoogleCalendarSettingsDocument> GoogleCalendarSettings { get; set; } = null!;
    public DocumentCollection<string, TesseraSanitariaSettingsDocument> TesseraSanitariaSettings { get; set; } = null!;
    /// <summary>
    /// String-keyed like the surrounding settings collections, with no index or retention rule
    /// configured.
    /// </summary>
    public DocumentCollection<string, StsSubmissionDocument> StsSubmissions { get; set; } = null!;

    // Accountant settings
    public DocumentCollection<string, AccountantSettingsDocument> AccountantSettings { get; set; } = null!;

    /// <summary>
    /// Opens the store at path with the base class defaults. No CryptoOptions are passed on this
    /// path.
    /// </summary>
    public LorrenixDbContext(string path) : base(path) { }
    /// <summary>
    /// Passes a caller-supplied PageFileConfig to the base constructor unchanged. No CryptoOptions
    /// are passed here either.
    /// </summary>
    public LorrenixDbContext(string path, PageFileConfig config) : base(path, config) { }

    /// <summary>
    /// The CryptoOptions go to the base constructor with an explicit null as its third argument.
    /// config defaults to null, so callers may omit it and leave page configuration to the base
    /// class.
    /// </summary>
    public LorrenixDbContext(string path, CryptoOptions crypto, PageFileConfig? config = null) : base(path, crypto, null, config) { }

    /// <summary>
    /// Each entity block first pairs a typed id property with its converter, then declares an
    /// optional retention policy and indexes; all vector indexes come at the end. Calling
    /// modelBuilder.Entity&lt;T&gt;() again for the same T adds to that type's configuration, which
    /// is how the vector indexes reach types configured earlier.
    /// </summary>
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Registers CustomerIdConverter as the translator between the CustomerId Id property and
        // its stored key form. The same pattern repeats for every strongly typed id below, while
        // Guid and string keys get none.
        modelBuilder.Entity<CustomerDocument>().Property<CustomerId>(x => x.Id).HasConversion<CustomerIdConverter>();
        // The retention rule is tied to CreatedAt with a maximum age of 3650 days, which is ten
        // 365-day years. A customer whose CreatedAt lies 3651 days before the current time has
        // passed that limit; one 3649 days old has not.
        modelBuilder.Entity<CustomerDocument>().HasRetentionPolicy(rp =>
        {
            rp.OnField<DateTime>(c => c.CreatedAt).MaxAge(TimeSpan.FromDays(3650));
        });
        // Each HasIndex call registers one single-field index. Customers end up indexed on Type,
        // FiscalCode, VatNumber, CompanyName and IsSupplier separately, not as a combined key.
        modelBuilder.Entity<CustomerDocument>()
            .HasIndex(x => x.Type);
        modelBuilder.Entity<CustomerDocument>()
            .HasIndex(x => x.FiscalCode);
        modelBuilder.Entity<CustomerDocument>()
            .HasIndex(x => x.VatNumber);
        modelBuilder.Entity<CustomerDocument>()
            .HasIndex(x => x.CompanyName);
        modelBuilder.Entity<CustomerDocument>()
            .HasIndex(x => x.IsSupplier);

        // Invoices use the same 3650-day limit on CreatedAt as customers. An invoice created 3650
        // days ago is exactly at the limit.
        modelBuilder.Entity<InvoiceDocument>().Property<InvoiceId>(x => x.Id).HasConversion<InvoiceIdConverter>();
        modelBuilder.Entity<InvoiceDocument>().HasRetentionPolicy(rp =>
        {
            rp.OnField<DateTime>(i => i.CreatedAt).MaxAge(TimeSpan.FromDays(3650));
        });
        // Invoices are indexed separately on Status, CustomerId and IssueDate. A lookup by
        // customer and date can use at most one of these single-field indexes per field.
        modelBuilder.Entity<InvoiceDocument>()
            .HasIndex(x => x.Status);
        modelBuilder.Entity<InvoiceDocument>()
            .HasIndex(x => x.CustomerId);
        modelBuilder.Entity<InvoiceDocument>()
            .HasIndex(x => x.IssueDate);

        // Categories get only a converter and an IsArchived index, with no retention rule.
        modelBuilder.Entity<CategoryDocument>().Property<CategoryId>(x => x.Id).HasConversion<CategoryIdConverter>();
        modelBuilder.Entity<CategoryDocument>()
            .HasIndex(x => x.IsArchived);

        // Products are indexed on CategoryId, IsArchived and InternalCode, with no retention rule.
        // CategoryId links each product to a document in the Categories collection.
        modelBuilder.Entity<ProductDocument>().Property<ProductId>(x => x.Id).HasConversion<ProductIdConverter>();
        modelBuilder.Entity<ProductDocument>()
            .HasIndex(x => x.CategoryId);
        modelBuilder.Entity<ProductDocument>()
            .HasIndex(x => x.IsArchived);
        modelBuilder.Entity<ProductDocument>()
            .HasIndex(x => x.InternalCode);

        // Purchase invoices share the 3650-day CreatedAt limit with sales invoices. Their indexes
        // cover CompanyId, Status and SupplierDocumentNumber.
        modelBuilder.Entity<PurchaseInvoiceDocument>().Property<PurchaseInvoiceId>(x => x.Id).HasConversion<PurchaseInvoiceIdConverter>();
        modelBuilder.Entity<PurchaseInvoiceDocument>().HasRetentionPolicy(rp =>
        {
            rp.OnField<DateTime>(x => x.CreatedAt).MaxAge(TimeSpan.FromDays(3650));
        });
        modelBuilder.Entity<PurchaseInvoiceDocument>()
            .HasIndex(x => x.CompanyId);
        modelBuilder.Entity<PurchaseInvoiceDocument>()
            .HasIndex(x => x.Status);
        modelBuilder.Entity<PurchaseInvoiceDocument>()
            .HasIndex(x => x.SupplierDocumentNumber);

        // Operators get flag indexes on IsAdmin and IsArchived and no retention rule.
        modelBuilder.Entity<OperatorDocument>().Property<OperatorId>(x => x.Id).HasConversion<OperatorIdConverter>();
        modelBuilder.Entity<OperatorDocument>().HasIndex(x => x.IsAdmin);
        modelBuilder.Entity<OperatorDocument>().HasIndex(x => x.IsArchived);

        modelBuilder.Entity<AuditEntryDocument>().Property<AuditEntryId>(x => x.Id).HasConversion<AuditEntryIdConverter>();
        // OccurredAt drives both the 720-day retention rule and an index. 720 / 365 is about 1.97,
        // so audit entries fall just short of two years of retention, the shortest window here.
        modelBuilder.Entity<AuditEntryDocument>().HasRetentionPolicy(rp =>
        {
            rp.OnField<DateTime>(x => x.OccurredAt).MaxAge(TimeSpan.FromDays(720));
        });
        // Audit entries can be looked up by time, customer, operator and action through four
        // independent indexes.
        modelBuilder.Entity<AuditEntryDocument>()
            .HasIndex(x => x.OccurredAt);
        modelBuilder.Entity<AuditEntryDocument>()
            .HasIndex(x => x.CustomerId);
        modelBuilder.Entity<AuditEntryDocument>()
            .HasIndex(x => x.OperatorId);
        modelBuilder.Entity<AuditEntryDocument>()
            .HasIndex(x => x.Action);

        modelBuilder.Entity<DataSubjectRequestDocument>().Property<DataSubjectRequestId>(x => x.Id).HasConversion<DataSubjectRequestIdConverter>();
        // Requests are aged from ReceivedOn with a limit of 1825 days, which is five 365-day years
        // (5 × 365 = 1825).
        modelBuilder.Entity<DataSubjectRequestDocument>().HasRetentionPolicy(rp =>
        {
            rp.OnField<DateTime>(x => x.ReceivedOn).MaxAge(TimeSpan.FromDays(1825));
        });
        modelBuilder.Entity<DataSubjectRequestDocument>()
            .HasIndex(x => x.CustomerId);
        modelBuilder.Entity<DataSubjectRequestDocument>()
            .HasIndex(x => x.Status);
        // ResponseDeadline is indexed next to CustomerId and Status, so requests can be found by
        // their deadline without a full scan.
        modelBuilder.Entity<DataSubjectRequestDocument>()
            .HasIndex(x => x.ResponseDeadline);

        modelBuilder.Entity<TreatmentRecordDocument>().Property<TreatmentRecordId>(x => x.Id).HasConversion<TreatmentRecordIdConverter>();
        // Treatment records get a converter and a single index on IsSystemDefined, with no
        // retention rule.
        modelBuilder.Entity<TreatmentRecordDocument>()
            .HasIndex(x => x.IsSystemDefined);

        // Consent definitions get only their id converter, with no index and no retention rule.
        // The consent record configuration follows on the next lines.
        modelBuilder.Entity<ConsentDefinitionDocument>().Property<ConsentDefinitionId>(x => x.Id).HasConversion<ConsentDefinitionIdConverter>();
        modelBuilder.Entity<ConsentRecordDocument>().Property<ConsentRecordId>(x => x.Id).HasConversion<ConsentRecordIdConverter>();
        // Consent records are aged from CollectedAt over 1825 days, the same five-year figure as
        // data subject requests. CollectedAt is also indexed on its own.
        modelBuilder.Entity<ConsentRecordDocument>().HasRetentionPolicy(rp =>
        {
            rp.OnField<DateTime>(x => x.CollectedAt).MaxAge(TimeSpan.FromDays(1825));
        });
        modelBuilder.Entity<ConsentRecordDocument>()
            .HasIndex(x => x.CustomerId);
        modelBuilder.Entity<ConsentRecordDocument>()
            .HasIndex(x => x.CollectedAt);

        // AppointmentDocument
        modelBuilder.Entity<AppointmentDocument>()
            .HasIndex(x => x.StartTicks);
        // Together with the StartTicks index above, each end of an appointment's span is indexed
        // separately. Appointments have Guid keys, so this block registers no converter.
        modelBuilder.Entity<AppointmentDocument>()
            .HasIndex(x => x.EndTicks);
        // The subject customer and the billing customer are indexed as two distinct fields, since
        // an appointment can reference two different customers.
        modelBuilder.Entity<AppointmentDocument>()
            .HasIndex(x => x.SubjectLinkedCustomerId);
        modelBuilder.Entity<AppointmentDocument>()
            .HasIndex(x => x.BillingCustomerId);
        // Outcome is indexed so appointments can be filtered by it.
        modelBuilder.Entity<AppointmentDocument>()
            .HasIndex(x => x.Outcome);

        // AppointmentResourceDocument
        modelBuilder.Entity<AppointmentResourceDocument>()
            .HasIndex(x => x.Type);
        // Resources are indexed by Type and IsArchived. Their vector index is declared further
        // down with the other vector indexes.
        modelBuilder.Entity<AppointmentResourceDocument>()
            .HasIndex(x => x.IsArchived);

        // PatientClinicalProfileDocument
        modelBuilder.Entity<PatientClinicalProfileDocument>().Property<PatientClinicalProfileId>(x => x.Id).HasConversion<PatientClinicalProfileIdConverter>();
        // Clinical profiles are aged from OpenedAt, not CreatedAt, over 3650 days.
        modelBuilder.Entity<PatientClinicalProfileDocument>().HasRetentionPolicy(rp =>
        {
            rp.OnField<DateTime>(x => x.OpenedAt).MaxAge(TimeSpan.FromDays(3650));
        });
        // Profiles can be found by patient customer, owning operator, Profile value and Status
        // through four separate indexes.
        modelBuilder.Entity<PatientClinicalProfileDocument>()
            .HasIndex(x => x.PatientCustomerId);
        modelBuilder.Entity<PatientClinicalProfileDocument>()
            .HasIndex(x => x.OwnerOperatorId);
        modelBuilder.Entity<PatientClinicalProfileDocument>()
            .HasIndex(x => x.Profile);
        modelBuilder.Entity<PatientClinicalProfileDocument>()
            .HasIndex(x => x.Status);

        // ClinicalEpisodeDocument
        modelBuilder.Entity<ClinicalEpisodeDocument>().Property<ClinicalEpisodeId>(x => x.Id).HasConversion<ClinicalEpisodeIdConverter>();
        // Episodes use the same 3650-day limit on their own OpenedAt field, so an episode's age is
        // counted independently of its profile's.
        modelBuilder.Entity<ClinicalEpisodeDocument>().HasRetentionPolicy(rp =>
        {
            rp.OnField<DateTime>(x => x.OpenedAt).MaxAge(TimeSpan.FromDays(3650));
        });
        // PatientClinicalProfileId and OriginAppointmentId are indexed, linking episodes to
        // profiles and to the appointment they came from.
        modelBuilder.Entity<ClinicalEpisodeDocument>()
            .HasIndex(x => x.PatientClinicalProfileId);
        modelBuilder.Entity<ClinicalEpisodeDocument>()
            .HasIndex(x => x.Status);
        modelBuilder.Entity<ClinicalEpisodeDocument>()
            .HasIndex(x => x.OriginAppointmentId);

        // RemoteClientDocument
        modelBuilder.Entity<RemoteClientDocument>()
            .HasIndex(x => x.IsRevoked);

        // The vector index covers Embedding with 384 dimensions and cosine similarity. Cosine
        // compares direction only: (1, 0) and (2, 0) score as identical, while (1, 0) and (0, 1)
        // score as orthogonal. The dimension count is fixed here, so whatever fills Embedding must
        // produce vectors of that length.
        modelBuilder.Entity<CustomerDocument>()
            .HasVectorIndex(
                x => x.Embedding,
                dimensions: 384,
                metric: BLite.Core.Indexing.VectorMetric.Cosine,
                name: "idx_customer_embedding");

        // Same shape as the customer vector index, over the invoice Embedding field. The name
        // string is what tells the indexes apart.
        modelBuilder.Entity<InvoiceDocument>()
            .HasVectorIndex(
                x => x.Embedding,
                dimensions: 384,
                metric: BLite.Core.Indexing.VectorMetric.Cosine,
                name: "idx_invoice_embedding");

        // Purchase invoices get their own 384-dimension cosine index under a separate name.
        modelBuilder.Entity<PurchaseInvoiceDocument>()
            .HasVectorIndex(
                x => x.Embedding,
                dimensions: 384,
                metric: BLite.Core.Indexing.VectorMetric.Cosine,
                name: "idx_purchase_invoice_embedding");

        // Products get their own 384-dimension cosine index under a separate name.
        modelBuilder.Entity<ProductDocument>()
            .HasVectorIndex(
                x => x.Embedding,
                dimensions: 384,
                metric: BLite.Core.Indexing.VectorMetric.Cosine,
                name: "idx_product_embedding");

        // AppointmentResourceDocument
        modelBuilder.Entity<AppointmentResourceDocument>()
            .HasVectorIndex(
                x => x.Embedding,
                dimensions: 384,
                metric: BLite.Core.Indexing.VectorMetric.Cosine,
                name: "idx_resource_embedding");

        // AppointmentDocument
        modelBuilder.Entity<AppointmentDocument>()
            .HasVectorIndex(
                x => x.Embedding,
                dimensions: 384,
                metric: BLite.Core.Indexing.VectorMetric.Cosine,
                name: "idx_appointment_embedding");
    }

    /// <summary>
    /// Assigns every context collection property by calling CreateCollection with a new mapper for
    /// that document type. The mapper's key and document types must agree with the generic
    /// arguments, since the result is stored straight into the typed property. A property left out
    /// here stays null, and Set would then return null for its pair rather than throw.
    /// </summary>
    protected override void InitializeCollections()
    {
        // The mapper classes are nested inside LorrenixDbContext_LorrenixDbContext_Mappers, and
        // each is also constructed again for every session in LorrenixDbContextSession's
        // constructor.
        Customers = CreateCollection<CustomerId, CustomerDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_CustomerDocumentMapper());
        Invoices = CreateCollection<InvoiceId, InvoiceDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_InvoiceDocumentMapper());
        Categories = CreateCollection<CategoryId, CategoryDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_CategoryDocumentMapper());
        Products = CreateCollection<ProductId, ProductDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_ProductDocumentMapper());
        PurchaseInvoices = CreateCollection<PurchaseInvoiceId, PurchaseInvoiceDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_PurchaseInvoiceDocumentMapper());
        Operators = CreateCollection<OperatorId, OperatorDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_OperatorDocumentMapper());
        AuditEntries = CreateCollection<AuditEntryId, AuditEntryDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_AuditEntryDocumentMapper());
        DataSubjectRequests = CreateCollection<DataSubjectRequestId, DataSubjectRequestDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_DataSubjectRequestDocumentMapper());
        TreatmentRecords = CreateCollection<TreatmentRecordId, TreatmentRecordDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_TreatmentRecordDocumentMapper());
        ConsentDefinitions = CreateCollection<ConsentDefinitionId, ConsentDefinitionDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_ConsentDefinitionDocumentMapper());
        ConsentRecords = CreateCollection<ConsentRecordId, ConsentRecordDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_ConsentRecordDocumentMapper());
        Appointments = CreateCollection<Guid, AppointmentDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_AppointmentDocumentMapper());
        AppointmentResources = CreateCollection<Guid, AppointmentResourceDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_AppointmentResourceDocumentMapper());
        PatientClinicalProfiles = CreateCollection<PatientClinicalProfileId, PatientClinicalProfileDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_PatientClinicalProfileDocumentMapper());
        ClinicalEpisodes = CreateCollection<ClinicalEpisodeId, ClinicalEpisodeDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_ClinicalEpisodeDocumentMapper());
        RemoteClients = CreateCollection<Guid, RemoteClientDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_RemoteClientDocumentMapper());

        // The string-keyed collections are assigned after the typed-key ones. They use the same
        // CreateCollection call with their own mappers.
        ModuleSettings = CreateCollection<string, ModuleSettingsDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_ModuleSettingsDocumentMapper());
        OperatorsModuleSettings = CreateCollection<string, OperatorsModuleSettingsDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_OperatorsModuleSettingsDocumentMapper());
        AppointmentsModuleSettings = CreateCollection<string, AppointmentsModuleSettingsDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_AppointmentsModuleSettingsDocumentMapper());
        BodyChartCustomViews = CreateCollection<string, BodyChartCustomViewDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_BodyChartCustomViewDocumentMapper());
        PrivacySignatureRequests = CreateCollection<string, PrivacySignatureRequestDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_PrivacySignatureRequestDocumentMapper());

        RemoteAccessSettings = CreateCollection<string, RemoteAccessSettingsDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_RemoteAccessSettingsDocumentMapper());

        // Assigned like the other string-keyed collections. Each needs a matching branch in Set to
        // be reachable through it.
        GoogleCalendarEventMappings = CreateCollection<string, GoogleCalendarEventMappingDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_GoogleCalendarEventMappingDocumentMapper());
        GoogleCalendarSettings = CreateCollection<string, GoogleCalendarSettingsDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_GoogleCalendarSettingsDocumentMapper());
        TesseraSanitariaSettings = CreateCollection<string, TesseraSanitariaSettingsDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_TesseraSanitariaSettingsDocumentMapper());
        StsSubmissions = CreateCollection<string, StsSubmissionDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_StsSubmissionDocumentMapper());
        AccountantSettings = CreateCollection<string, AccountantSettingsDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_AccountantSettingsDocumentMapper());
    }

    /// <summary>Returns the collection registered for the exact (TId, T) pair. Throws if no collection is registered for that combination.</summary>
    public override IDocumentCollection<TId, T> Set<TId, T>()
    {
        // Every check is an exact typeof comparison, so a derived document type or a different key
        // type never matches. Each pair appears once, so order only affects how many comparisons
        // run. The cast through object is required because the compiler cannot convert a concrete
        // DocumentCollection to IDocumentCollection<TId, T> for open type parameters. For example,
        // Set<CustomerId, CustomerDocument>() returns Customers.
        if (typeof(TId) == typeof(CustomerId) && typeof(T) == typeof(CustomerDocument))
            return (IDocumentCollection<TId, T>)(object)Customers;
        if (typeof(TId) == typeof(InvoiceId) && typeof(T) == typeof(InvoiceDocument))
            return (IDocumentCollection<TId, T>)(object)Invoices;
        if (typeof(TId) == typeof(CategoryId) && typeof(T) == typeof(CategoryDocument))
            return (IDocumentCollection<TId, T>)(object)Categories;
        if (typeof(TId) == typeof(ProductId) && typeof(T) == typeof(ProductDocument))
            return (IDocumentCollection<TId, T>)(object)Products;
        if (typeof(TId) == typeof(PurchaseInvoiceId) && typeof(T) == typeof(PurchaseInvoiceDocument))
            return (IDocumentCollection<TId, T>)(object)PurchaseInvoices;
        if (typeof(TId) == typeof(OperatorId) && typeof(T) == typeof(OperatorDocument))
            return (IDocumentCollection<TId, T>)(object)Operators;
        if (typeof(TId) == typeof(AuditEntryId) && typeof(T) == typeof(AuditEntryDocument))
            return (IDocumentCollection<TId, T>)(object)AuditEntries;
        if (typeof(TId) == typeof(DataSubjectRequestId) && typeof(T) == typeof(DataSubjectRequestDocument))
            return (IDocumentCollection<TId, T>)(object)DataSubjectRequests;
        if (typeof(TId) == typeof(TreatmentRecordId) && typeof(T) == typeof(TreatmentRecordDocument))
            return (IDocumentCollection<TId, T>)(object)TreatmentRecords;
        if (typeof(TId) == typeof(ConsentDefinitionId) && typeof(T) == typeof(ConsentDefinitionDocument))
            return (IDocumentCollection<TId, T>)(object)ConsentDefinitions;
        if (typeof(TId) == typeof(ConsentRecordId) && typeof(T) == typeof(ConsentRecordDocument))
            return (IDocumentCollection<TId, T>)(object)ConsentRecords;
        // Guid is the key for three pairs, so only the document type check separates them.
        // Set<Guid, AppointmentResourceDocument>() fails this test and matches the next one.
        if (typeof(TId) == typeof(Guid) && typeof(T) == typeof(AppointmentDocument))
            return (IDocumentCollection<TId, T>)(object)Appointments;
        if (typeof(TId) == typeof(Guid) && typeof(T) == typeof(AppointmentResourceDocument))
            return (IDocumentCollection<TId, T>)(object)AppointmentResources;
        if (typeof(TId) == typeof(PatientClinicalProfileId) && typeof(T) == typeof(PatientClinicalProfileDocument))
            return (IDocumentCollection<TId, T>)(object)PatientClinicalProfiles;
        if (typeof(TId) == typeof(ClinicalEpisodeId) && typeof(T) == typeof(ClinicalEpisodeDocument))
            return (IDocumentCollection<TId, T>)(object)ClinicalEpisodes;
        // The last Guid-keyed pair. Set<Guid, CustomerDocument>() fails all three Guid branches
        // because its key type does not match the first check, so it reaches the throw.
        if (typeof(TId) == typeof(Guid) && typeof(T) == typeof(RemoteClientDocument))
            return (IDocumentCollection<TId, T>)(object)RemoteClients;
        // Every remaining branch has a string key. Set<string, ModuleSettingsDocument>() returns
        // here, while Set<string, CustomerDocument>() falls through every check.
        if (typeof(TId) == typeof(string) && typeof(T) == typeof(ModuleSettingsDocument))
            return (IDocumentCollection<TId, T>)(object)ModuleSettings;
        if (typeof(TId) == typeof(string) && typeof(T) == typeof(OperatorsModuleSettingsDocument))
            return (IDocumentCollection<TId, T>)(object)OperatorsModuleSettings;
        if (typeof(TId) == typeof(string) && typeof(T) == typeof(AppointmentsModuleSettingsDocument))
            return (IDocumentCollection<TId, T>)(object)AppointmentsModuleSettings;
        if (typeof(TId) == typeof(string) && typeof(T) == typeof(BodyChartCustomViewDocument))
            return (IDocumentCollection<TId, T>)(object)BodyChartCustomViews;
        if (typeof(TId) == typeof(string) && typeof(T) == typeof(PrivacySignatureRequestDocument))
            return (IDocumentCollection<TId, T>)(object)PrivacySignatureRequests;
        if (typeof(TId) == typeof(string) && typeof(T) == typeof(RemoteAccessSettingsDocument))
            return (IDocumentCollection<TId, T>)(object)RemoteAccessSettings;
        // The Google Calendar mappings and settings are distinct document types, so each needs its
        // own branch despite the shared string key.
        if (typeof(TId) == typeof(string) && typeof(T) == typeof(GoogleCalendarEventMappingDocument))
            return (IDocumentCollection<TId, T>)(object)GoogleCalendarEventMappings;
        if (typeof(TId) == typeof(string) && typeof(T) == typeof(GoogleCalendarSettingsDocument))
            return (IDocumentCollection<TId, T>)(object)GoogleCalendarSettings;
        if (typeof(TId) == typeof(string) && typeof(T) == typeof(TesseraSanitariaSettingsDocument))
            return (IDocumentCollection<TId, T>)(object)TesseraSanitariaSettings;
        if (typeof(TId) == typeof(string) && typeof(T) == typeof(StsSubmissionDocument))
            return (IDocumentCollection<TId, T>)(object)StsSubmissions;
        if (typeof(TId) == typeof(string) && typeof(T) == typeof(AccountantSettingsDocument))
            return (IDocumentCollection<TId, T>)(object)AccountantSettings;
        // Reached for any pair not listed above. The message names both short type names; for
        // example, Set<Guid, CustomerDocument>() reports entity 'CustomerDocument' with key
        // 'Guid'.
        throw new InvalidOperationException($"No collection registered for entity type '{typeof(T).Name}' with key type '{typeof(TId).Name}'.");
    }

    /// <summary>
    /// Throws ObjectDisposedException, named after the runtime type, if the context is already
    /// disposed. Otherwise it returns a new session. The caller owns the returned object and
    /// disposes it, which disposes its BLiteSession.
    /// </summary>
    public LorrenixDbContextSession OpenTypedSession()
    {
        if (_disposed)
            throw new ObjectDisposedException(GetType().Name);
        return new(this);
    }

    /// <summary>
    /// A typed view over one BLiteSession. Every property is a collection bound to that session, so
    /// pending changes made through any of them are committed or rolled back together. The
    /// properties are get-only and set once in the constructor, unlike the context's settable
    /// properties.
    /// </summary>
    public sealed class LorrenixDbContextSession : IDisposable
    {
        /// <summary>
        /// The single session behind all the collections below. SaveChanges, SaveChangesAsync,
        /// BeginTransaction, Rollback and Dispose all delegate to it directly.
        /// </summary>
        private readonly BLiteSession _session;

        public IDocumentCollection<CustomerId, CustomerDocument> Customers { get; }
        public IDocumentCollection<InvoiceId, InvoiceDocument> Invoices { get; }
        public IDocumentCollection<CategoryId, CategoryDocument> Categories { get; }
        public IDocumentCollection<ProductId, ProductDocument> Products { get; }
        public IDocumentCollection<PurchaseInvoiceId, PurchaseInvoiceDocument> PurchaseInvoices { get; }
        public IDocumentCollection<OperatorId, OperatorDocument> Operators { get; }
        public IDocumentCollection<AuditEntryId, AuditEntryDocument> AuditEntries { get; }
        public IDocumentCollection<DataSubjectRequestId, DataSubjectRequestDocument> DataSubjectRequests { get; }
        public IDocumentCollection<TreatmentRecordId, TreatmentRecordDocument> TreatmentRecords { get; }
        public IDocumentCollection<ConsentDefinitionId, ConsentDefinitionDocument> ConsentDefinitions { get; }
        public IDocumentCollection<ConsentRecordId, ConsentRecordDocument> ConsentRecords { get; }
        public IDocumentCollection<Guid, AppointmentDocument> Appointments { get; }
        public IDocumentCollection<Guid, AppointmentResourceDocument> AppointmentResources { get; }
        public IDocumentCollection<PatientClinicalProfileId, PatientClinicalProfileDocument> PatientClinicalProfiles { get; }
        public IDocumentCollection<ClinicalEpisodeId, ClinicalEpisodeDocument> ClinicalEpisodes { get; }
        public IDocumentCollection<Guid, RemoteClientDocument> RemoteClients { get; }
        public IDocumentCollection<string, ModuleSettingsDocument> ModuleSettings { get; }
        public IDocumentCollection<string, OperatorsModuleSettingsDocument> OperatorsModuleSettings { get; }
        public IDocumentCollection<string, AppointmentsModuleSettingsDocument> AppointmentsModuleSettings { get; }
        public IDocumentCollection<string, BodyChartCustomViewDocument> BodyChartCustomViews { get; }
        public IDocumentCollection<string, PrivacySignatureRequestDocument> PrivacySignatureRequests { get; }
        public IDocumentCollection<string, RemoteAccessSettingsDocument> RemoteAccessSettings { get; }

        // Google Calendar
        public IDocumentCollection<string, GoogleCalendarEventMappingDocument> GoogleCalendarEventMappings { get; }
        public IDocumentCollection<string, GoogleCalendarSettingsDocument> GoogleCalendarSettings { get; }
        public IDocumentCollection<string, TesseraSanitariaSettingsDocument> TesseraSanitariaSettings { get; }
        public IDocumentCollection<string, StsSubmissionDocument> StsSubmissions { get; }
        public IDocumentCollection<string, AccountantSettingsDocument> AccountantSettings { get; }

        /// <summary>
        /// Internal, so code outside this assembly can only get a session through OpenTypedSession
        /// and its disposal check. The session is opened first because every
        /// CreateSessionCollection call below takes it as an argument. Each collection gets its own
        /// new mapper, not the context's.
        /// </summary>
        internal LorrenixDbContextSession(LorrenixDbContext ctx)
        {
            _session = ctx.OpenSession();
            // Same key, document and mapper pairing as in InitializeCollections, plus the shared
            // session argument. A mismatch in either place breaks only that path.
            Customers = ctx.CreateSessionCollection<CustomerId, CustomerDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_CustomerDocumentMapper(), _session);
            Invoices = ctx.CreateSessionCollection<InvoiceId, InvoiceDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_InvoiceDocumentMapper(), _session);
            Categories = ctx.CreateSessionCollection<CategoryId, CategoryDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_CategoryDocumentMapper(), _session);
            Products = ctx.CreateSessionCollection<ProductId, ProductDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_ProductDocumentMapper(), _session);
            PurchaseInvoices = ctx.CreateSessionCollection<PurchaseInvoiceId, PurchaseInvoiceDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_PurchaseInvoiceDocumentMapper(), _session);
            Operators = ctx.CreateSessionCollection<OperatorId, OperatorDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_OperatorDocumentMapper(), _session);
            AuditEntries = ctx.CreateSessionCollection<AuditEntryId, AuditEntryDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_AuditEntryDocumentMapper(), _session);
            DataSubjectRequests = ctx.CreateSessionCollection<DataSubjectRequestId, DataSubjectRequestDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_DataSubjectRequestDocumentMapper(), _session);
            TreatmentRecords = ctx.CreateSessionCollection<TreatmentRecordId, TreatmentRecordDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_TreatmentRecordDocumentMapper(), _session);
            ConsentDefinitions = ctx.CreateSessionCollection<ConsentDefinitionId, ConsentDefinitionDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_ConsentDefinitionDocumentMapper(), _session);
            ConsentRecords = ctx.CreateSessionCollection<ConsentRecordId, ConsentRecordDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_ConsentRecordDocumentMapper(), _session);
            Appointments = ctx.CreateSessionCollection<Guid, AppointmentDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_AppointmentDocumentMapper(), _session);
            AppointmentResources = ctx.CreateSessionCollection<Guid, AppointmentResourceDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_AppointmentResourceDocumentMapper(), _session);
            PatientClinicalProfiles = ctx.CreateSessionCollection<PatientClinicalProfileId, PatientClinicalProfileDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_PatientClinicalProfileDocumentMapper(), _session);
            ClinicalEpisodes = ctx.CreateSessionCollection<ClinicalEpisodeId, ClinicalEpisodeDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_ClinicalEpisodeDocumentMapper(), _session);
            RemoteClients = ctx.CreateSessionCollection<Guid, RemoteClientDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_RemoteClientDocumentMapper(), _session);
            // The string-keyed session collections are created in the same order as the context's
            // own string-keyed properties.
            ModuleSettings = ctx.CreateSessionCollection<string, ModuleSettingsDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_ModuleSettingsDocumentMapper(), _session);
            OperatorsModuleSettings = ctx.CreateSessionCollection<string, OperatorsModuleSettingsDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_OperatorsModuleSettingsDocumentMapper(), _session);
            AppointmentsModuleSettings = ctx.CreateSessionCollection<string, AppointmentsModuleSettingsDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_AppointmentsModuleSettingsDocumentMapper(), _session);
            BodyChartCustomViews = ctx.CreateSessionCollection<string, BodyChartCustomViewDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_BodyChartCustomViewDocumentMapper(), _session);
            PrivacySignatureRequests = ctx.CreateSessionCollection<string, PrivacySignatureRequestDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_PrivacySignatureRequestDocumentMapper(), _session);
            RemoteAccessSettings = ctx.CreateSessionCollection<string, RemoteAccessSettingsDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_RemoteAccessSettingsDocumentMapper(), _session);
            GoogleCalendarEventMappings = ctx.CreateSessionCollection<string, GoogleCalendarEventMappingDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_GoogleCalendarEventMappingDocumentMapper(), _session);
            GoogleCalendarSettings = ctx.CreateSessionCollection<string, GoogleCalendarSettingsDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_GoogleCalendarSettingsDocumentMapper(), _session);
            TesseraSanitariaSettings = ctx.CreateSessionCollection<string, TesseraSanitariaSettingsDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_TesseraSanitariaSettingsDocumentMapper(), _session);
            StsSubmissions = ctx.CreateSessionCollection<string, StsSubmissionDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_StsSubmissionDocumentMapper(), _session);
            AccountantSettings = ctx.CreateSessionCollection<string, AccountantSettingsDocument>(new LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_AccountantSettingsDocumentMapper(), _session);
        }

        /// <summary>
        /// Commits by blocking the calling thread until CommitAsync completes. GetResult rethrows a
        /// commit failure as its original exception, not wrapped in an AggregateException.
        /// </summary>
        public void SaveChanges() => _session.CommitAsync().GetAwaiter().GetResult();

        /// <summary>
        /// Returns the commit's ValueTask unchanged and passes the token on to CommitAsync. A
        /// ValueTask should be awaited only once.
        /// </summary>
        public ValueTask SaveChangesAsync(CancellationToken ct = default) => _session.CommitAsync(ct);

        /// <summary>
        /// Starts an explicit transaction on the shared session and returns it to the caller.
        /// </summary>
        public BLite.Core.Transactions.ITransaction BeginTransaction() => _session.BeginTransaction();
        /// <summary>
        /// Discards the session's uncommitted changes, including writes made through every
        /// collection of this object.
        /// </summary>
        public void Rollback() => _session.Rollback();

        /// <summary>
        /// Disposes only the session. The context that created it stays open, so OpenTypedSession
        /// can be called on it again.
        /// </summary>
        public void Dispose() => _session.Dispose();
    }
}
