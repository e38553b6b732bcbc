/*
 * Boots the Avalonia app and moves the user from account login to the main window. Startup
 * configures Serilog and builds a small pre-login service provider. A successful login builds a
 * second, per-user provider with an encrypted master database and per-company databases, then
 * syncs the license; the result decides between the license wall and the main app. The main app
 * first restores a selected company, then shows an operator login when the Operators module is
 * enabled, with an inactivity watchdog and an operator-cleared handler that return to it. Logout
 * stops the background hosts, disposes the per-user provider and shows the login window again.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Avalonia.Input;
using Lorrenix.Infrastructure.Presentation.ViewModels;
using Lorrenix.Infrastructure.Presentation.ViewModels.Login;
using Lorrenix.Infrastructure.Presentation.ViewModels.License;
using Lorrenix.Infrastructure.Presentation.ViewModels.Operators;
using Lorrenix.Infrastructure.Presentation.Views;
using Lorrenix.Infrastructure.Presentation.Views.Login;
using Lorrenix.Infrastructure.Presentation.Views.License;
using Lorrenix.Services;
using Lorrenix.Licensing.MachineId;
using Lorrenix.Licensing.Storage;
using Lorrenix.Licensing.Model;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Serilog;
using Synaptrix;
using Lifter.Avalonia;
using Lorrenix.Licensing;
using BLite.Core.Encryption;
using System.Security.Cryptography;
using Lorrenix.Infrastructure.Persistence;
using Lorrenix.Infrastructure.Invoice.Xml.Services;
using Lorrenix.Infrastructure.Invoice.Xml.Templates;
using Lorrenix.Infrastructure.Invoice.Folder;
using Lorrenix.Infrastructure.Help;
using Lorrenix.Infrastructure.RemoteAccess;
using Lorrenix.Infrastructure.Port.GoogleCalendar;
using Lorrenix.Infrastructure.Port.FattureInCloud;
using Lorrenix.Infrastructure.Port.FatturaElettronicaApi;
using Lorrenix.Infrastructure.TesseraSanitaria;
using Lorrenix.Domain.Companies;
using Lorrenix.Application.Invoices.Pdf;
using Lorrenix.Application.Invoices.Services;
using Lorrenix.Application.PatientFiles.Pdf;
using Lorrenix.Generated;

namespace Lorrenix;

/// <summary>
/// Holds two service providers. The pre-login one lives for the whole process, while the post-login
/// one is rebuilt on every login and disposed on logout, so nothing resolved from it should be kept
/// across sessions.
/// </summary>
public class App : Avalonia.Application
{
    /// <summary>
    /// Built once at startup. Its TokenSession is the instance handed to every post-login provider,
    /// so the same session object is cleared on logout and filled again by the next login.
    /// </summary>
    private IServiceProvider? _preLoginServices;
    /// <summary>
    /// Null until a login succeeds, and null again after logout. Every method that uses _services!
    /// assumes a login has already completed.
    /// </summary>
    private IServiceProvider? _services;
    /// <summary>
    /// Set only by OpenMainWindow. SyncCompaniesAsync uses it to refresh the company list when the
    /// main window already exists, and logout clears it.
    /// </summary>
    private MainViewModel? _mainViewModel;

    /// <summary>
    /// Hook per registrare servizi specifici per la piattaforma.
    /// </summary>
    public static Action<IServiceCollection>? PlatformExtraServices { get; set; }


    public override void Initialize()
    {
        // Loads the XAML paired with this class, such as resources and styles, before any window
        // is created.
        AvaloniaXamlLoader.Load(this);
    }

    public override void OnFrameworkInitializationCompleted()
    {
        // Logging is configured first so that everything built afterwards, including the
        // AddSerilog loggers of both providers, writes to the file sink.
        ConfigureSerilog();
        _preLoginServices = BuildPreLoginServices();

        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            // Flushes any buffered log events when the desktop app exits.
            desktop.Exit += (_, _) => Log.CloseAndFlush();

            // On desktop no main window is set here. ShowLoginWindow sets it, and the rest of the
            // flow is driven by the events it wires.
            ShowLoginWindow(desktop);
        }
        else if (ApplicationLifetime is IActivityApplicationLifetime activity)
        {
            // Android: single-Activity lifecycle
            var vm = _services!.GetRequiredService<MainViewModel>();
            // The factory returns a new MainView bound to the same view model each time it is
            // called.
            activity.MainViewFactory = () =>
            {
                var view = new MainView { DataContext = vm };

                return view;
            };
        }
        else if (ApplicationLifetime is ISingleViewApplicationLifetime singleView)
        {
            var vm = _services!.GetRequiredService<MainViewModel>();
            singleView.MainView = new MainView { DataContext = vm };
        }

        base.OnFrameworkInitializationCompleted();
    }

    private void ShowLoginWindow(IClassicDesktopStyleApplicationLifetime desktop)
    {
        // LoginViewModel is registered as transient, so each call, including the one after logout,
        // gets a fresh view model with a fresh LoginSucceeded subscription.
        var loginVm = _preLoginServices!.GetRequiredService<LoginViewModel>();

        // The steps run in a fixed order: drop any previous per-user provider, build a new one
        // from the session, sync the license, then feed the licensed modules to the registry
        // before any module check reads it.
        loginVm.LoginSucceeded += async () =>
        {
            // Dispose tenant-specific services
            (_services as IDisposable)?.Dispose();
            _services = null;
            _mainViewModel = null;

            var session       = _preLoginServices!.GetRequiredService<TokenSession>();
            var machineIdProv = _preLoginServices!.GetRequiredService<IMachineIdProvider>();
            // The TokenSession singleton filled during login is passed in and registered in the
            // new provider, so authenticated HTTP calls made there use its token.
            _services = BuildPostLoginServices(session, machineIdProv);

            var licenseService = _services.GetRequiredService<ILicenseService>();
            var status = await licenseService.SyncAsync();

            var moduleRegistry = _services.GetRequiredService<Application.Modules.IModuleRegistry>();
            // This must run before OpenMainApp, which asks the registry whether Operators is
            // enabled.
            moduleRegistry.SetLicensedModules(licenseService.AllowedModules);

            // Only Valid opens the main app. Every other verification result goes to the license
            // wall.
            if (status == Lorrenix.Licensing.Model.LicenseVerificationResult.Valid)
            {
                // Sync aziende dal server → locale, poi apri MainWindow con dati già aggiornati
                await SyncCompaniesAsync();
                // Companies are synced first so that RestoreCompanyContextAsync can choose from
                // the updated local list.
                await OpenMainApp(desktop);
                // Fire-and-forget: module usage is reported without delaying startup, and the
                // method catches its own errors.
                _ = ReportModuleUsageAsync(licenseService, moduleRegistry);
                // The four background hosts are started only on this path. HandleLogoutAsync stops
                // the same four.
                _services.GetRequiredService<SdiStatusPollingHost>().Start();
                _services.GetRequiredService<Application.RemoteAccess.IRemoteAccessLifecycleHost>().Start();
                _services.GetRequiredService<GoogleCalendarSyncPollingHost>().Start();
                _services.GetRequiredService<EmbeddingBackgroundService>().Start();
            }
            else
            {
                // The wall receives the license service and the status, so it can show the result
                // and retry activation.
                OpenLicenseWall(desktop, licenseService, status);
            }
        };

        var loginWindow = new LoginWindow { DataContext = loginVm };
        // Closing the login window shuts the app down only while no login has succeeded. After a
        // login the session is authenticated, so the window swap that closes it leaves the app
        // running.
        loginWindow.Closed += (_, _) =>
        {
            // If not authenticated, shut down the app
            if (!_preLoginServices!.GetRequiredService<TokenSession>().IsAuthenticated)
                desktop.Shutdown();
        };

        var previousWindow = desktop.MainWindow;
        desktop.MainWindow = loginWindow;
        // On first start there is no previous window, and the desktop lifetime shows MainWindow by
        // itself when it starts. After logout the old main window still exists, so the login
        // window is shown explicitly and the old one is closed.
        if (previousWindow != null) { loginWindow.Show(); previousWindow.Close(); }

        // Auto-login: se ha un token valido, tenta il refresh in background
        if (loginVm.ShouldAutoLogin)
            Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() => loginVm.TryAutoLoginAsync());
    }

    /// <summary>
    /// Clears the tokens, then stops each host in its own try block so that one failure does not
    /// skip the rest. The provider is disposed only after that.
    /// </summary>
    private async Task HandleLogoutAsync(IClassicDesktopStyleApplicationLifetime desktop)
    {
        // 1. Clear session tokens
        _preLoginServices!.GetRequiredService<TokenSession>().Clear();

        // 2. Dispose tenant-specific services
        if (_services is not null)
        {
            // GetService is used rather than GetRequiredService, so a host that is not registered
            // yields null and the ?? falls back to a completed task.
            try { await (_services.GetService<SdiStatusPollingHost>()?.StopAsync() ?? Task.CompletedTask); }
            catch (Exception ex) { Serilog.Log.Warning(ex, "Errore arresto SdiStatusPollingHost in logout."); }
            try { var h = _services.GetService<Application.RemoteAccess.IRemoteAccessLifecycleHost>(); if (h is not null) await h.StopAsync(); }
            catch (Exception ex) { Serilog.Log.Warning(ex, "Errore arresto RemoteAccessLifecycleHost in logout."); }
            try { await (_services.GetService<GoogleCalendarSyncPollingHost>()?.StopAsync() ?? Task.CompletedTask); }
            catch (Exception ex) { Serilog.Log.Warning(ex, "Errore arresto GoogleCalendarSyncPollingHost in logout."); }
            try { var e = _services.GetService<EmbeddingBackgroundService>(); if (e is not null) await e.StopAsync(); }
            catch (Exception ex) { Serilog.Log.Warning(ex, "Errore arresto EmbeddingBackgroundService in logout."); }
        }
        // Async disposal is preferred when the provider supports it, so singletons that only
        // implement IAsyncDisposable are released as well.
        if (_services is IAsyncDisposable asyncDispose) await asyncDispose.DisposeAsync();
        else if (_services is IDisposable syncDispose) syncDispose.Dispose();
        _services = null;
        _mainViewModel = null;

        // 3. Show login window again
        ShowLoginWindow(desktop);
    }

    /// <summary>
    /// Shows the wall with the verification result. The main app opens only after the wall's view
    /// model raises LicenseActivated.
    /// </summary>
    private void OpenLicenseWall(
        IClassicDesktopStyleApplicationLifetime desktop,
        ILicenseService licenseService,
        LicenseVerificationResult status)
    {
        var wallVm = new LicenseWallViewModel(licenseService, status);

        var wallWindow = new LicenseWallWindow { DataContext = wallVm };

        var previousWindow = desktop.MainWindow;

        // Companies are synced and the main app is opened before the wall is closed, so the
        // desktop always has a main window during the change.
        wallVm.LicenseActivated += async () =>
        {
            await SyncCompaniesAsync();
            await OpenMainApp(desktop);
            wallWindow.Close();
        };

        desktop.MainWindow = wallWindow;
        wallWindow.Show();
        // Closing the login window here does not shut the app down, because the session is already
        // authenticated.
        previousWindow?.Close();
    }

    private async Task OpenMainApp(IClassicDesktopStyleApplicationLifetime desktop)
    {
        // Restore the operator's last-used company before evaluating module state.
        // This ensures CompanyModuleSettingsRepository has the correct CompanyId set,
        // so the Authentication module check reads the right company's DB.
        await RestoreCompanyContextAsync();

        var moduleRegistry = _services!.GetRequiredService<Application.Modules.IModuleRegistry>();

        // With Operators enabled, the operator login comes before the main window. Otherwise the
        // main window opens directly.
        if (moduleRegistry.IsEnabled(Lorrenix.Domain.Modules.LorrenixModule.Operators))
            OpenOperatorLoginWindow(desktop);
        else
            OpenMainWindow(desktop);
    }

    /// <summary>
    /// Never throws. A failure is logged and the module check goes on with whatever company context
    /// was already set.
    /// </summary>
    private async Task RestoreCompanyContextAsync()
    {
        try
        {
            var sender = _services!.GetRequiredService<Synaptrix.ISender>();
            var savedResult = await sender.Send(
                new Lorrenix.Application.Companies.Queries.GetSelectedCompanyId.GetSelectedCompanyIdQuery());

            // An error result is treated the same as having no saved selection.
            var companyId = savedResult.IsError ? null : savedResult.Value;

            if (companyId is null)
            {
                // No saved selection — fall back to first available company
                var listResult = await sender.Send(
                    new Lorrenix.Application.Companies.Queries.GetAllCompanies.GetAllCompaniesQuery());
                // With no companies at all, nothing is selected and the method returns early.
                if (listResult.IsError || listResult.Value.Count == 0) return;
                // The fallback takes the first item in the order the query returns.
                companyId = listResult.Value[0].Id;
            }

            // The selection is sent even when it came from the saved value, so it is applied again
            // in the newly built provider.
            await sender.Send(
                new Lorrenix.Application.Companies.Commands.SetSelectedCompany.SetSelectedCompanyCommand(companyId));
        }
        catch (Exception ex)
        {
            Serilog.Log.Warning(ex, "Impossibile ripristinare il contesto azienda prima del check dei moduli.");
        }
    }

    /// <summary>
    /// Reached from OpenMainApp, after an operator login and after a PIN change. Each call resolves
    /// a new transient MainViewModel, subscribes to its logout and swaps the window.
    /// </summary>
    private void OpenMainWindow(IClassicDesktopStyleApplicationLifetime desktop)
    {
        _mainViewModel = _services!.GetRequiredService<MainViewModel>();
        // The task is discarded, so HandleLogoutAsync runs detached from the event raiser.
        _mainViewModel.LogoutRequested += () => _ = HandleLogoutAsync(desktop);
        var mainWindow = new MainWindow { DataContext = _mainViewModel };

        var previousWindow = desktop.MainWindow;
        desktop.MainWindow = mainWindow;
        mainWindow.Show();
        previousWindow?.Close();

        var moduleRegistry = _services!.GetRequiredService<Application.Modules.IModuleRegistry>();
        // Without the Operators module there is no operator session. The watchdog and auto-logout
        // are not set up; the window only waits for the module to be turned on.
        if (!moduleRegistry.IsEnabled(Lorrenix.Domain.Modules.LorrenixModule.Operators))
        {
            // Il modulo è stato abilitato a runtime: mostra il login operatore
            void OnModuleChanged(Lorrenix.Domain.Modules.LorrenixModule module)
            {
                if (module != Lorrenix.Domain.Modules.LorrenixModule.Operators) return;
                // The event carries only the module, so the enabled state is read from the
                // registry. A change that disables Operators is ignored.
                if (!moduleRegistry.IsEnabled(Lorrenix.Domain.Modules.LorrenixModule.Operators)) return;
                moduleRegistry.ModuleStateChanged -= OnModuleChanged;
                Avalonia.Threading.Dispatcher.UIThread.Post(
                    () => OpenOperatorLoginWindow(desktop));
            }
            moduleRegistry.ModuleStateChanged += OnModuleChanged;
            return;
        }

        var currentOperator = _services!.GetRequiredService<Application.Operators.ICurrentOperatorContext>();
        var watchdog = _services!.GetRequiredService<Application.Operators.IInactivityWatchdog>();

        // Tunnel routing means the window sees pointer and key input on its way down to the
        // target, so any move, click or key press anywhere in the window counts as activity.
        mainWindow.AddHandler(
            Avalonia.Input.InputElement.PointerMovedEvent,
            (_, __) => watchdog.RegisterActivity(),
            Avalonia.Interactivity.RoutingStrategies.Tunnel,
            handledEventsToo: false);
        mainWindow.AddHandler(
            Avalonia.Input.InputElement.PointerPressedEvent,
            (_, __) => watchdog.RegisterActivity(),
            Avalonia.Interactivity.RoutingStrategies.Tunnel,
            handledEventsToo: false);
        mainWindow.AddHandler(
            Avalonia.Input.InputElement.KeyDownEvent,
            (_, __) => watchdog.RegisterActivity(),
            Avalonia.Interactivity.RoutingStrategies.Tunnel,
            handledEventsToo: false);

        // Auto-logout: quando l'operatore viene cancellato, mostra il login
        Action<Lorrenix.Application.Operators.DTOs.OperatorDto?>? handler = null;
        // The handler variable is declared first and assigned here so that the lambda can
        // unsubscribe itself by reference.
        handler = op =>
        {
            // Only a null operator triggers the switch. Changing to another operator keeps the
            // current window.
            if (op is not null) return;
            currentOperator.OperatorChanged -= handler;
            // The watchdog is stopped before the switch so it cannot fire again while the operator
            // login is shown.
            watchdog.Stop();
            Avalonia.Threading.Dispatcher.UIThread.Post(
                () => OpenOperatorLoginWindow(desktop));
        };
        currentOperator.OperatorChanged += handler;
        // Any close of this window, including the swap to an operator login or to the login window
        // on logout, removes the subscription and stops the watchdog. A later OpenMainWindow
        // therefore starts with a single handler.
        mainWindow.Closed += (_, _) =>
        {
            currentOperator.OperatorChanged -= handler;
            watchdog.Stop();
        };

        // Not awaited: the window is usable while the timeout setting loads.
        _ = StartInactivityWatchdogAsync(watchdog);
    }

    /// <summary>
    /// The watchdog starts only if the settings load without error and contain a timeout. Without a
    /// timeout, or on any exception, it stays stopped. Post makes Start run on the UI thread
    /// wherever the await resumed.
    /// </summary>
    private async Task StartInactivityWatchdogAsync(Application.Operators.IInactivityWatchdog watchdog)
    {
        try
        {
            var sender = _services!.GetRequiredService<Synaptrix.ISender>();
            var result = await sender.Send(
                new Lorrenix.Application.Operators.Queries.GetOperatorsModuleSettings.GetOperatorsModuleSettingsQuery());

            if (!result.IsError && result.Value.InactivityTimeout is { } timeout)
                Avalonia.Threading.Dispatcher.UIThread.Post(
                    () => watchdog.Start(timeout));
        }
        catch { /* watchdog stays disabled */ }
    }

    /// <summary>
    /// The view model is created directly rather than resolved, with the sender as its only
    /// dependency. A successful login opens the main window. An operator who must change the PIN
    /// goes to the PIN window, which opens the main window in turn.
    /// </summary>
    private void OpenOperatorLoginWindow(IClassicDesktopStyleApplicationLifetime desktop)
    {
        var sender  = _services!.GetRequiredService<Synaptrix.ISender>();
        var vm      = new OperatorLoginViewModel(sender);

        vm.LoginSucceeded += _ => OpenMainWindow(desktop);

        vm.ChangePinRequired += (op, currPin) => OpenChangePinWindow(desktop, op, currPin);

        var window = new Lorrenix.Infrastructure.Presentation.Views.Operators.OperatorLoginWindow { DataContext = vm };

        var previousWindow = desktop.MainWindow;
        desktop.MainWindow = window;
        window.Show();
        previousWindow?.Close();

        // Operators are loaded after the window is shown, and the task is not awaited.
        _ = vm.LoadAsync();
    }

    /// <summary>
    /// The current PIN is passed on to ChangePinViewModel. Its PinChanged event opens the main
    /// window, just as an operator login does.
    /// </summary>
    private void OpenChangePinWindow(
        IClassicDesktopStyleApplicationLifetime desktop,
        Lorrenix.Application.Operators.DTOs.OperatorDto op,
        string currentPin)
    {
        var sender = _services!.GetRequiredService<Synaptrix.ISender>();
        var vm     = new ChangePinViewModel(sender, op, currentPin);

        vm.PinChanged += _ => OpenMainWindow(desktop);

        var window = new Lorrenix.Infrastructure.Presentation.Views.Operators.ChangePinWindow { DataContext = vm };

        var previousWindow = desktop.MainWindow;
        desktop.MainWindow = window;
        window.Show();
        previousWindow?.Close();
    }

    /// <summary>
    /// Syncs the license again and logs the resulting status. Any exception is logged as a warning
    /// rather than rethrown.
    /// </summary>
    private async Task SyncLicenseInBackgroundAsync()
    {
        try
        {
            var license = _services!.GetRequiredService<ILicenseService>();
            await license.SyncAsync();
            Log.Information("Stato licenza: {Status}", license.CurrentStatus);
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Sincronizzazione licenza non riuscita");
        }
    }

    /// <summary>
    /// Reports only when the license service is the concrete AppLicenseService. Any other
    /// implementation makes this a no-op.
    /// </summary>
    private static async Task ReportModuleUsageAsync(
        ILicenseService licenseService,
        Lorrenix.Application.Modules.IModuleRegistry moduleRegistry)
    {
        try
        {
            if (licenseService is not AppLicenseService appLicenseService) return;

            // Sends the enum names of every module the registry reports as enabled; for example,
            // an enabled Operators module is sent as "Operators".
            var moduleCodes = moduleRegistry.GetAll()
                .Where(m => m.IsEnabled)
                .Select(m => m.Descriptor.Module.ToString())
                .ToArray();

            await appLicenseService.ReportModuleUsageAsync(moduleCodes);
        }
        catch { /* fire-and-forget: non blocca l'avvio */ }
    }

    /// <summary>
    /// In the usual flow this runs before the main window exists, so the refresh branch applies
    /// only once a MainViewModel has been built. On failure it logs, and the app goes on with the
    /// local company data.
    /// </summary>
    private async Task SyncCompaniesAsync()
    {
        try
        {
            var syncService = _services!.GetRequiredService<ICompanySyncService>();
            await syncService.SyncAsync();
            Log.Information("Sync aziende completato.");

            // Aggiorna la lista aziende nel MainViewModel se già costruito
            if (_mainViewModel is not null)
                await _mainViewModel.RefreshAfterSyncAsync();
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Sincronizzazione aziende non riuscita");
        }
    }

    /// <summary>
    /// Provider DI minimo prima del login: contiene solo login + licenza.
    /// </summary>
    private static IServiceProvider BuildPreLoginServices()
    {
        // Holds only what the login screen needs: the token session, the license server client,
        // the machine id and the login preferences.
        var sc = new ServiceCollection();

        sc.AddLogging(b => b.AddSerilog());
        sc.AddSingleton<TokenSession>();
        sc.AddSingleton<LicenseServerSettings>();
        sc.AddSingleton<LicenseServerClient>();
        // IAuthService resolves to the same LicenseServerClient singleton, so login and license
        // calls share one client instance.
        sc.AddSingleton<Lorrenix.Infrastructure.Presentation.Services.IAuthService>
            (sp => sp.GetRequiredService<LicenseServerClient>());
        sc.AddSingleton<IMachineIdProvider, MachineIdProvider>();
        sc.AddSingleton<Lorrenix.Infrastructure.Presentation.Services.ILoginPreferencesStore, JsonLoginPreferencesStore>();
        sc.AddTransient<LoginViewModel>();

        return sc.BuildServiceProvider();
    }

    /// <summary>
    /// Provider DI completo post-login, inizializzato con la chiave DB derivata dall'identità utente.
    /// </summary>
    internal static IServiceProvider BuildPostLoginServices(TokenSession session, IMachineIdProvider machineIdProvider)
    {
        var sc = new ServiceCollection();

        sc.AddSynaptrixCoreServices();
        sc.AddSynaptrixHandlers();

        // The user id falls back to the email. With neither one, building fails, because every
        // path and key below depends on it.
        var userId = session.UserId ?? session.UserEmail
            ?? throw new InvalidOperationException("Impossibile determinare l'identità utente dopo il login: né sub né email sono presenti nella sessione.");
        // The machine id is read once and is reused for the master key, the company keys and the
        // backup factory.
        var machineId = machineIdProvider.GetMachineId();

        // Resolving this path also creates the user's directory.
        var masterPath = GetUserMasterDatabasePath(userId);

        // Chiave DB: derivata da userId + machineId fisico del device.
        // Cross-device differenti → chiave differente → DB illeggibile senza re-import.
        var dbKey      = DeriveDbKey(userId, machineId);

        // DB legacy: se esiste ancora il vecchio lorrenix.db, lo rinomina.
        // Il nuovo path è lorrenix-master.db.
        var legacyPathCheck = GetUserLegacyDatabasePath(userId);
        // The legacy file is renamed only once. If a backup already exists, the legacy file is
        // left where it is. For example, .../lorrenix.db becomes .../lorrenix-legacy.db.bak.
        if (System.IO.File.Exists(legacyPathCheck))
        {
            // Rinomina a -legacy.db.bak per evitare conflitto d'uso
            var legacyBackup = legacyPathCheck.Replace(".db", "-legacy.db.bak");
            if (!System.IO.File.Exists(legacyBackup))
            {
                // A failed rename is only logged, and startup continues.
                try { System.IO.File.Move(legacyPathCheck, legacyBackup); }
                catch (Exception ex) { Serilog.Log.Warning(ex, "Impossibile rinominare il DB legacy."); }
            }
        }

        // Registra Master DB (eager) + Company DB (factory)
        sc.AddLorrenixPersistence(
            masterDatabasePath:    masterPath,
            companyContextFactory: companyId => new Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext(
                GetCompanyDatabasePath(userId, companyId.Value.ToString()),
                DeriveCompanyDbKey(userId, machineId, companyId.Value.ToString())),
            masterCrypto:          dbKey,
            multiProcess:          false);

        // AppInfoService is built with the master database path.
        sc.AddSingleton<Lorrenix.Infrastructure.Presentation.Services.IAppInfoService>(
            new Lorrenix.Infrastructure.Presentation.Services.AppInfoService(masterPath));

        // Registra DialogService Avalonia
        sc.AddAvaloniaDialogService();

        // Registra il servizio di generazione XML
        sc.AddSingleton<IInvoiceXmlService, InvoiceXmlService>();
        sc.AddTransient<Lorrenix.Application.Invoices.Services.IInvoiceXmlGeneratorService, Lorrenix.Infrastructure.Invoice.Xml.Services.InvoiceXmlGeneratorService>();
        sc.AddSingleton<Lorrenix.Application.Invoices.Services.IInvoiceXmlValidationService,
                        Lorrenix.Infrastructure.Invoice.Xml.Services.InvoiceXmlValidationService>();

        // Registra il servizio HTML della fattura
        sc.AddSingleton<Lorrenix.Application.Invoices.Services.IFatturaHtmlService,
                        Lorrenix.Infrastructure.Invoice.Xml.Services.FatturaHtmlService>();

        // Registra il servizio PDF della fattura e il template di default
        sc.AddSingleton<IFatturaPdfTemplate, DefaultFatturaPdfTemplate>();
        sc.AddSingleton<Lorrenix.Application.Invoices.Services.IFatturaPdfService,
                        Lorrenix.Infrastructure.Invoice.Xml.Services.FatturaPdfService>();

        // Preview interna PDF
        sc.AddSingleton<Lorrenix.Infrastructure.Presentation.Services.IFatturaPreviewService,
                        Lorrenix.Infrastructure.Presentation.Services.AvaloniaFatturaPreviewService>();

        // Registra il servizio PDF della cartella paziente
        sc.AddSingleton<IPatientRecordExportService, PatientRecordExportService>();

        // Registra il logger (Serilog)
        sc.AddLogging(builder => builder.AddSerilog(dispose: true));

        // Registra il provider per salvare la configurazione della cartella di fatturazione elettronica.
        sc.AddSingleton<IStorageProviderAccessor, AvaloniaStorageProviderAccessor>();

        // Cartella condivisa: bookmark della cartella salvato su file
        sc.AddFolderInvoiceSender(_ => new Services.FileFolderBookmarkStore());

        // Invio fatture via server FatturaLorrenix
        sc.AddSingleton<Services.FatturaLorrenixInvoiceSender>(sp =>
        {
            // Each sender gets its own HttpClient over an AuthenticatedHttpHandler, with the
            // license server URL as its base address, so every request carries the session token.
            var lic = sp.GetRequiredService<LicenseServerSettings>();
            return new Services.FatturaLorrenixInvoiceSender(
                new HttpClient(sp.GetRequiredService<Services.AuthenticatedHttpHandler>())
                { BaseAddress = new Uri(lic.ServerUrl) },
                sp.GetRequiredService<ILogger<Services.FatturaLorrenixInvoiceSender>>());
        });
        // IInvoiceSender resolves to the same singleton sender registered just above.
        sc.AddSingleton<Application.Invoices.Services.IInvoiceSender>(
            sp => sp.GetRequiredService<Services.FatturaLorrenixInvoiceSender>());

        // Importer fatture di acquisto via server FatturaLorrenix
        sc.AddSingleton<Application.PurchaseInvoices.IPurchaseInvoiceImporter>(sp =>
        {
            // The importer is built like the sender, with its own authenticated HttpClient, plus
            // the company repository and the XML service.
            var lic = sp.GetRequiredService<LicenseServerSettings>();
            return new Services.FatturaLorrenixPurchaseInvoiceImporter(
                new HttpClient(sp.GetRequiredService<Services.AuthenticatedHttpHandler>())
                { BaseAddress = new Uri(lic.ServerUrl) },
                sp.GetRequiredService<Lorrenix.Domain.Companies.ICompanyRepository>(),
                sp.GetRequiredService<IInvoiceXmlService>(),
                sp.GetRequiredService<ILogger<Services.FatturaLorrenixPurchaseInvoiceImporter>>());
        });

        // Impostazioni API fattura elettronica
        var apiSettingsStore = new Lorrenix.Services.JsonFatturaElettronicaApiSettingsStore();
        // The store instance created here is the one registered, and it is also read just below.
        sc.AddSingleton<Lorrenix.Application.Settings.IFatturaElettronicaApiSettingsStore>(apiSettingsStore);

        // Invio/ricezione fatture via FatturaElettronicaApi, dalle impostazioni API salvate
        // (URL base sostituibile con LORRENIX_FES_BASE_URL); senza URL il canale non è registrato.
        var apiSettings = apiSettingsStore.GetSettings();
        // The environment variable wins over the saved URL. Credentials always come from the saved
        // settings and are empty when none are saved. For example, with no variable and no saved
        // URL the API channel is not registered.
        var fesBaseUrl  = Environment.GetEnvironmentVariable("LORRENIX_FES_BASE_URL") ?? apiSettings?.BaseUrl;
        if (!string.IsNullOrWhiteSpace(fesBaseUrl))
            sc.AddFatturaElettronicaApi(opts =>
            {
                opts.BaseUrl  = fesBaseUrl;
                opts.Username = apiSettings?.Username ?? string.Empty;
                opts.Password = apiSettings?.Password ?? string.Empty;
            });

        // Registra TokenSession pre-popolato col token di login
        sc.AddSingleton(session);

        // Licensing and Core HttpClient
        sc.AddSingleton<LicenseServerSettings>();
        // These repeat the pre-login registrations inside this provider, so it has its own
        // LicenseServerClient bound to the shared session.
        sc.AddSingleton<LicenseServerClient>();
        sc.AddSingleton<Lorrenix.Infrastructure.Presentation.Services.IAuthService>
            (sp => sp.GetRequiredService<LicenseServerClient>());
        // Handler HTTP autenticato: inietta il Bearer token JWT in ogni richiesta verso il server.
        sc.AddTransient<Services.AuthenticatedHttpHandler>(sp =>
        {
            // The handler is transient, so each HttpClient built above gets its own instance.
            // Token refresh is delegated to the client's TryRefreshAsync.
            var session = sp.GetRequiredService<Services.TokenSession>();
            var licClient = sp.GetRequiredService<Services.LicenseServerClient>();
            return new Services.AuthenticatedHttpHandler(session, licClient.TryRefreshAsync);
        });
        sc.AddSingleton<IMachineIdProvider>(machineIdProvider);
        sc.AddSingleton<IMachineIdProvider>(sp => machineIdProvider);
        // The license file sits next to the master database, in the user's directory.
        sc.AddSingleton<ILicenseStore>(sp =>
            new FileLicenseStore(Path.Combine(Path.GetDirectoryName(masterPath)!, "license.json")));
        // AppLicenseService is the concrete type that ReportModuleUsageAsync checks for.
        sc.AddSingleton<ILicenseService, AppLicenseService>();

        // Aziende: sync server → DB locale per query offline
        sc.AddSingleton<Services.ICompanySyncService, CompanySyncService>();

        // Crediti fatture
        sc.AddSingleton<Lorrenix.Infrastructure.Presentation.Services.IInvoiceCreditsProvider, Services.LicenseServerCreditsProvider>();

        // Crediti firma
        sc.AddSingleton<Lorrenix.Infrastructure.Presentation.Services.ISignatureCreditsProvider, Services.LicenseServerSignatureCreditsProvider>();
        // The delegate is bound to the GetCreditsAsync method of the signature credits provider
        // singleton.
        sc.AddSingleton<Lorrenix.Infrastructure.RemoteAccess.LiteSignatureCreditsDelegate>(sp =>
        {
            var creditsProvider = sp.GetRequiredService<Lorrenix.Infrastructure.Presentation.Services.ISignatureCreditsProvider>();
            return creditsProvider.GetCreditsAsync;
        });

        // Consenso privacy: generazione PDF e client firma sul server.
        sc.AddSingleton<Lorrenix.Application.Privacy.IPrivacyPolicyPdfGenerator, Lorrenix.Infrastructure.Invoice.Xml.Services.PrivacyPolicyPdfService>();
        sc.AddSingleton<Lorrenix.Application.Privacy.ESignature.IPrivacySignatureServerClient, Lorrenix.Services.LorrenixServerPrivacySignatureClient>();

        // Supporto
        sc.AddSingleton<Services.SupportServerClient>();
        sc.AddSingleton<Lorrenix.Infrastructure.Presentation.ViewModels.Support.ISupportServerClient>(
            sp => sp.GetRequiredService<Services.SupportServerClient>());

        // SDI: sincronizzazione e polling dello stato delle fatture.
        sc.AddSingleton<Services.SdiStatusSyncService>();
        sc.AddSingleton<Services.SdiStatusPollingHost>();
        sc.AddSingleton<Services.EmbeddingBackgroundService>();

        // Backup
        sc.AddSingleton<Application.IBackupService>(sp => new Infrastructure.Persistence.BackupService(
            sp.GetRequiredService<Infrastructure.Persistence.Context.LorrenixMasterDbContext>(),
            sp.GetRequiredService<Infrastructure.Persistence.Companies.ICompanyContextManager>(),
            companyId => new Infrastructure.Persistence.Context.LorrenixDbContext(
                GetCompanyDatabasePath(userId, companyId.Value.ToString()),
                DeriveCompanyDbKey(userId, machineId, companyId.Value.ToString())),
            userId));

        // Guida: asset file-based (help.blite + model.onnx + vocab.txt).
        var helpAssetsDir = EnsureHelpAssets();
        // EnsureHelpAssets runs while the provider is being built, so the assets are copied before
        // search is registered. The paths point to the user's copy, not to the app folder.
        sc.AddHelpSearch(
            blitePath:     Path.Combine(helpAssetsDir, "help.blite"),
            modelOnnxPath: Path.Combine(helpAssetsDir, "model.onnx"),
            vocabTxtPath:  Path.Combine(helpAssetsDir, "vocab.txt"));

        // Operatore corrente e watchdog di inattività
        sc.AddSingleton<Application.Operators.ICurrentOperatorContext, Application.Operators.CurrentOperatorContext>();
        sc.AddSingleton<Application.Operators.IInactivityWatchdog, Infrastructure.Presentation.Services.InactivityWatchdog>();
        sc.AddSingleton<Application.Modules.IModuleActivationInterceptor, Lorrenix.Services.ModuleActivationInterceptor>();
        sc.AddSingleton<Application.Operators.IOperatorDialogService, Services.OperatorDialogService>();

        // Audit + Consents
        sc.AddSingleton<Application.Privacy.IAuditService>(sp => new Application.Privacy.AuditService(
            sp.GetRequiredService<Domain.Privacy.Audit.IAuditEntryRepository>(),
            sp.GetRequiredService<Domain.Customers.ICustomerRepository>(),
            sp.GetRequiredService<Application.Operators.ICurrentOperatorContext>(),
            sp.GetRequiredService<Application.Modules.IModuleRegistry>(),
            sp.GetRequiredService<Microsoft.Extensions.Logging.ILogger<Application.Privacy.AuditService>>()));
        sc.AddSingleton<Application.Privacy.IConsentService>(sp => new Application.Privacy.ConsentService(
            sp.GetRequiredService<Domain.Privacy.Consents.IConsentDefinitionRepository>(),
            sp.GetRequiredService<Domain.Privacy.Consents.IConsentRecordRepository>(),
            sp.GetRequiredService<Application.Modules.IModuleRegistry>()));

        // Durate appuntamenti
        sc.AddTransient<Application.Appointments.IAppointmentDurationResolver, Application.Appointments.AppointmentDurationResolver>();

        // Accesso remoto al dispositivo
        sc.AddRemoteAccess();
        sc.AddSingleton<Application.RemoteAccess.ISignalingServiceClient, Services.SignalingServiceClient>();
        sc.AddSingleton<Application.RemoteAccess.ISignalingTokenProvider, Services.TokenSessionSignalingProvider>();

        // Google Calendar: sincronizzazione tra Appointments e Google Calendar
        // Override via env vars LORRENIX_GOOGLE_CLIENT_ID / LORRENIX_GOOGLE_CLIENT_SECRET.
        sc.AddGoogleCalendarPort(opts =>
        {
            // Each environment variable overrides its own field only, so one can be set without
            // the other.
            opts.ClientId     = Environment.GetEnvironmentVariable("LORRENIX_GOOGLE_CLIENT_ID")
                                ?? "YOUR_GOOGLE_CLIENT_ID";
            opts.ClientSecret = Environment.GetEnvironmentVariable("LORRENIX_GOOGLE_CLIENT_SECRET")
                                ?? "YOUR_GOOGLE_CLIENT_SECRET";
        });
        sc.AddSingleton<Services.GoogleCalendarSyncPollingHost>();

        // Tessera Sanitaria
        sc.AddTesseraSanitaria();

        // Purchase invoice import ports
        sc.AddFattureInCloudImporter();
        sc.AddSingleton<Application.PurchaseInvoices.PurchaseInvoiceImportOptions>();

        // ViewModels
        sc.AddTransient<MainViewModel>();

        // Runs after every other registration, just before the provider is built.
        PlatformExtraServices?.Invoke(sc);

        return sc.BuildServiceProvider();
    }

    /// <summary>
    /// Directory utente (condivisa fra master e company DB).
    /// </summary>
    private static string GetUserBaseDir(string userId)
    {
        var safeUserId = new string(userId.Where(c => char.IsLetterOrDigit(c) || c == '-').ToArray());
        var base_      = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "Lorrenix", "users", safeUserId);
        // CreateDirectory does nothing when the folder already exists, so every path helper can
        // call this freely.
        Directory.CreateDirectory(base_);
        return base_;
    }

    private static string GetUserMasterDatabasePath(string userId) =>
        Path.Combine(GetUserBaseDir(userId), "lorrenix-master.db");

    private static string GetUserLegacyDatabasePath(string userId) =>
        Path.Combine(GetUserBaseDir(userId), "lorrenix.db");

    private static string GetCompanyDatabasePath(string userId, string companyId)
    {
        // The company folder is named after the company id and is created on demand.
        var dir = Path.Combine(GetUserBaseDir(userId), "companies", companyId);
        Directory.CreateDirectory(dir);
        return Path.Combine(dir, "lorrenix.db");
    }

    // Kept for backward compat — no longer used by BuildPostLoginServices
    [Obsolete("Usa GetUserMasterDatabasePath / GetCompanyDatabasePath.")]
    private static string GetUserDatabasePath(string userId)
    {
        var safeUserId = new string(userId.Where(c => char.IsLetterOrDigit(c) || c == '-').ToArray());
        var userDir    = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "Lorrenix", "users", safeUserId);
        Directory.CreateDirectory(userDir);
        return Path.Combine(userDir, "lorrenix.db");
    }

    /// <summary>
    /// Deriva la chiave di crittografia del master DB da userId e machineId.
    /// Salt = "lorrenix-db-v1:" + machineId.
    /// </summary>
    private static CryptoOptions DeriveDbKey(string userId, string machineId)
    {
        var salt = System.Text.Encoding.UTF8.GetBytes("lorrenix-db-v1:" + machineId);
        // PBKDF2-SHA256 stretches the UTF-8 user id into 32 bytes, which is a 256-bit key. The
        // result depends only on the user id and the machine id, so the same key is derived on
        // every login and nothing has to be stored.
        var key  = Rfc2898DeriveBytes.Pbkdf2(
            password:   System.Text.Encoding.UTF8.GetBytes(userId),
            salt:       salt,
            iterations: 200_000,
            hashAlgorithm: HashAlgorithmName.SHA256,
            outputLength: 32);
        return new CryptoOptions(key, KdfAlgorithm.Pbkdf2Sha256, KdfIterations: 600_000);
    }

    /// <summary>
    /// Deriva la chiave per il DB di una company: il salt aggiunge companyId.
    /// Cross-tenant: un user non può decifrare il DB di un altro user (chiave
    /// diversa perché userId è diverso).
    /// </summary>
    private static CryptoOptions DeriveCompanyDbKey(string userId, string machineId, string companyId)
    {
        // The salt appends ":" and the company id to the master salt. With machine id "M1" and
        // company "42" it is "lorrenix-db-v1:M1:42". Every company of the same user on the same
        // machine therefore gets its own key.
        var salt = System.Text.Encoding.UTF8.GetBytes("lorrenix-db-v1:" + machineId + ":" + companyId);
        // Same derivation as the master key; only the salt differs.
        var key  = Rfc2898DeriveBytes.Pbkdf2(
            password:   System.Text.Encoding.UTF8.GetBytes(userId),
            salt:       salt,
            iterations: 200_000,
            hashAlgorithm: HashAlgorithmName.SHA256,
            outputLength: 32);
        return new CryptoOptions(key, KdfAlgorithm.Pbkdf2Sha256, KdfIterations: 600_000);
    }

    private static void ConfigureSerilog()
    {
        var logsDir = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "Lorrenix", "logs");
        Directory.CreateDirectory(logsDir);

        // Writes Debug level and above to a daily rolling file named log- plus the date, keeping
        // the seven most recent files.
        Log.Logger = new LoggerConfiguration()
            .MinimumLevel.Debug()
            .Enrich.FromLogContext()
            .WriteTo.File(
                path:             Path.Combine(logsDir, "log-.txt"),
                rollingInterval:  RollingInterval.Day,
                retainedFileCountLimit: 7,
                outputTemplate:   "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {SourceContext} {Message:lj}{NewLine}{Exception}")
            .CreateLogger();

        Log.Information("Lorrenix avviato. Log salvati in: {LogsDir}", logsDir);
    }


    /// <summary>
    /// Copia gli asset della guida (help.blite, model.onnx, vocab.txt) dalla cartella
    /// output dell'app alla directory utente solo se mancanti o di dimensione diversa.
    /// </summary>
    private static string EnsureHelpAssets()
    {
        // The source is the help folder beside the app binaries. The target folder under the
        // user's application data is created even when nothing is copied, and its path is returned
        // either way.
        var sourceDir = Path.Combine(AppContext.BaseDirectory, "help");
        var targetDir = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "Lorrenix", "help");
        Directory.CreateDirectory(targetDir);

        if (!Directory.Exists(sourceDir))
        {
            Serilog.Log.Warning("Asset guida non trovati nell'output app: {SourceDir}. La guida non sarà disponibile.", sourceDir);
            return targetDir;
        }

        foreach (var file in new[] { "help.blite", "model.onnx", "vocab.txt" })
        {
            var src = Path.Combine(sourceDir, file);
            var dst = Path.Combine(targetDir, file);
            // A missing source file is skipped, which leaves any earlier copy in place.
            if (!File.Exists(src)) continue;

            // Copy se mancante o size diversa (gestisce upgrade/replace)
            if (!File.Exists(dst) || new FileInfo(src).Length != new FileInfo(dst).Length)
            {
                try
                {
                    File.Copy(src, dst, overwrite: true);
                    Serilog.Log.Debug("Asset guida copiato: {File}", file);
                }
                catch (Exception ex)
                {
                    // A failed copy is logged, and the loop moves on to the next file.
                    Serilog.Log.Warning(ex, "Impossibile copiare asset guida {File}", file);
                }
            }
        }

        return targetDir;
    }
}
