/*
 * Gives persistence tests a real, encrypted data folder and a container over it. OpenAsync
 * registers the mediator, the generated handlers, AddLorrenixPersistence with a master database
 * and a per-company database factory, and the services those handlers need. It then saves and
 * selects the host's company, licenses every module and switches on the requested ones. Keys
 * derive from UserKey unless another is passed, so reopening with the same host reads earlier
 * data, while a different key makes opening fail. Tests dispose each provider before opening the
 * next one over the same files.
 */
using System.Security.Cryptography;
using BLite.Core.Encryption;
using Lorrenix.Application;
using Lorrenix.Application.Appointments;
using Lorrenix.Application.Companies.Commands.SetSelectedCompany;
using Lorrenix.Application.Modules;
using Lorrenix.Application.Operators;
using Lorrenix.Application.Privacy;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Modules;
using Lorrenix.Infrastructure.Persistence;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Context;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using NSubstitute;
using Synaptrix;

namespace Lorrenix.Tests.Persistence;

/// <summary>
/// One user's data folder (master database + one database per company), opened the way
/// App.BuildPostLoginServices composes it: AddLorrenixPersistence with encrypted files, the
/// mediator, audit, consent and backup. Each Open builds a new container; disposing it closes the files.
/// </summary>
internal sealed class PersistenceHost : IDisposable
{
    /// <summary>
    /// One temporary folder per host, so a second host for the same company behaves like another
    /// installation.
    /// </summary>
    public string Dir { get; } = Directory.CreateTempSubdirectory("lorrenix-persistence-").FullName;
    public CompanyId CompanyId { get; }
    /// <summary>
    /// 32 random bytes per host; Crypto derives every database key from it.
    /// </summary>
    public byte[] UserKey { get; } = RandomNumberGenerator.GetBytes(32);

    /// <summary>Registrations of another part under test, added before the container is built.</summary>
    public Action<IServiceCollection>? Register { get; init; }

    /// <summary>
    /// Passing a company id lets a second host open the same company, as the backup import test
    /// does.
    /// </summary>
    public PersistenceHost(CompanyId? companyId = null) => CompanyId = companyId ?? CompanyId.New();

    public async Task<ServiceProvider> OpenAsync(byte[]? userKey = null, params LorrenixModule[] enable)
    {
        var key = userKey ?? UserKey;
        // Each company gets its own file under companies/<id>/lorrenix.db. Its key mixes in ':'
        // plus the id, so no two companies share a key.
        Func<CompanyId, LorrenixDbContext> companyContextFactory = id => new LorrenixDbContext(
            Path.Combine(Dir, "companies", id.Value.ToString(), "lorrenix.db"), Crypto(key, ":" + id.Value));

        var sc = new ServiceCollection();
        sc.AddSynaptrixCoreServices();
        Lorrenix.Infrastructure.Persistence.Generated.SynaptrixGeneratedRegistrations.AddSynaptrixHandlers(sc);
        // The master database uses the empty salt, and the files are opened with multiProcess set
        // to false.
        sc.AddLorrenixPersistence(
            masterDatabasePath: Path.Combine(Dir, "lorrenix-master.db"),
            companyContextFactory: companyContextFactory,
            masterCrypto: Crypto(key, ""),
            multiProcess: false);
        sc.AddSingleton(typeof(ILogger<>), typeof(NullLogger<>));
        // Given the same company factory and key derivation that the repositories use, so the
        // backup service opens company files in the same way.
        sc.AddSingleton<IBackupService>(sp => new BackupService(
            sp.GetRequiredService<LorrenixMasterDbContext>(),
            sp.GetRequiredService<ICompanyContextManager>(),
            companyContextFactory,
            "test-user"));
        sc.AddSingleton<ICurrentOperatorContext, CurrentOperatorContext>();
        sc.AddSingleton<IAuditService, AuditService>();
        sc.AddSingleton<IConsentService, ConsentService>();
        sc.AddTransient<IAppointmentDurationResolver, AppointmentDurationResolver>();
        // External-sync notifications go to a substitute, so appointment changes reach nothing
        // outside the process.
        sc.AddSingleton(Substitute.For<IAppointmentExternalSyncNotifier>());
        // Runs after every default registration. With Microsoft DI, the last registration of a
        // service type wins when one instance is resolved, so a test's entries replace the
        // defaults.
        Register?.Invoke(sc);
        var sp = sc.BuildServiceProvider();

        // As after sign-in: the company record synced into the master database, then selected.
        var companies = sp.GetRequiredService<ICompanyRepository>();
        // The master record survives reopening the same folder, so it is saved only on the first
        // open.
        if (!await companies.ExistsAsync(CompanyId))
            await companies.SaveAsync(Company.Create(CompanyId));
        // Selecting the company is required for company-scoped commands; a failed selection stops
        // the test here.
        var selected = await sp.GetRequiredService<ISender>().Send(new SetSelectedCompanyCommand(CompanyId.ToString()));
        Assert.False(selected.IsError);

        var modules = sp.GetRequiredService<IModuleRegistry>();
        modules.SetLicensedModules(Enum.GetNames<LorrenixModule>());
        foreach (var module in enable)
            Assert.False((await modules.SetEnabledAsync(module, true)).IsError);
        return sp;
    }

    /// <summary>
    /// The key is SHA-256 over the user key, a fixed label and the salt, with an empty salt for the
    /// master database and ':' plus the id for each company. The options then name PBKDF2-SHA256
    /// with 1,000 iterations.
    /// </summary>
    private static CryptoOptions Crypto(byte[] userKey, string salt) =>
        new(SHA256.HashData([.. userKey, .. "lorrenix-db-v1"u8, .. System.Text.Encoding.UTF8.GetBytes(salt)]),
            KdfAlgorithm.Pbkdf2Sha256, KdfIterations: 1_000);

    public void Dispose()
    {
        // An IOException during deletion, for instance a file still open, is swallowed so it
        // doesn't fail the test.
        try { Directory.Delete(Dir, recursive: true); } catch (IOException) { }
    }
}
