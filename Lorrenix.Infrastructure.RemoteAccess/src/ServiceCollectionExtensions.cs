/*
 * Registers the remote access layer in the dependency injection container: the authenticator, the
 * network core, one shared session store, the message handlers, and the host, NAT and pairing
 * services. All of them are singletons, so every handler that takes a LiteSessionStore receives
 * the same instance and sees the same operator sessions. Order matters in two places: the
 * authenticator is removed and re-added, and the no-op interests provider is tried, before the
 * network core is added.
 */
using EntglDb.Network;
using EntglDb.Network.Security;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Lorrenix.Application.RemoteAccess;
using Lorrenix.Infrastructure.RemoteAccess.Handlers;

namespace Lorrenix.Infrastructure.RemoteAccess;

/// <summary>
/// Extension methods per registrare i servizi di Remote Access nel container DI.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registra tutti i servizi necessari per Remote Access:
    /// - IRemoteApiHost → RemoteApiHost
    /// - IAuthenticator → LorrenixAuthenticator
    /// - ILocalInterestsProvider → NoOpLocalInterestsProvider (pull-on-miss puro)
    /// - INetworkMessageHandler → handler applicativi
    /// </summary>
    public static IServiceCollection AddRemoteAccess(this IServiceCollection services)
    {
        // Registered as its own concrete type, which is also passed as the type argument of
        // AddEntglDbNetwork below.
        services.AddSingleton<LorrenixRemoteNodeConfigProvider>();

        // Sostituisce l'Authenticator del Core con il nostro per Remote Access
        services.RemoveAll<IAuthenticator>();
        // RemoveAll drops every IAuthenticator registered before this call, so at this point
        // LorrenixAuthenticator is the only one; registrations added after this line are not
        // affected by it.
        services.AddSingleton<IAuthenticator, LorrenixAuthenticator>();

        // Pull-on-miss puro: nessuna collection dichiarata come interessante.
        // TryAdd → non sovrascrive un'eventuale registrazione precedente.
        services.TryAddSingleton<ILocalInterestsProvider, NoOpLocalInterestsProvider>();

        // Aggiunge i servizi del Core EntglDb Network Layer
        services.AddEntglDbNetwork<LorrenixRemoteNodeConfigProvider>();

        // Registra il session store e i message handler
        services.AddSingleton<LiteSessionStore>();
        // Each AddSingleton adds a separate descriptor under the same interface, so resolving
        // IEnumerable<INetworkMessageHandler> yields all of them in registration order, while
        // resolving a single INetworkMessageHandler yields only the last one. Each handler
        // declares its request code through MessageType, for example 114 for product search and
        // 122 for the regularized toggle; this method does not check the codes for duplicates.
        services.AddSingleton<INetworkMessageHandler, AuthTokenMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, PingMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, OperatorsListMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, OperatorAuthMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, AppointmentsListMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, AppointmentDetailMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, RecordOutcomeMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, ConsentFormsListMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, RecordConsentMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, CustomerSearchMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, PatientFileSummaryMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, ClinicalEpisodesListMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, AddClinicalNoteMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, UpdatePatientFieldMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, GetAllCustomersMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, ListPatientFilesForCustomerMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, GetPatientFileByIdMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, UpdatePatientFileMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, OpenPatientFileMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, ListEpisodesForProfileMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, OpenClinicalEpisodeMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, GetConsentHistoryMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, GetAllBodyChartCustomViewsMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, GetWeeklyPlannerMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, GetAllResourcesMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, CreateAppointmentMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, UpdateAppointmentMessageHandler>();
        // Its constructor needs ISender as well as the shared LiteSessionStore; ISender is not
        // added by this method, so it has to be registered elsewhere for resolution to succeed.
        services.AddSingleton<INetworkMessageHandler, SearchProductsMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, RescheduleAppointmentMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, RecordAppointmentOutcomeMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, MarkConsentCollectedMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, ToggleAppointmentRegularizedMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, GetConsentDefinitionMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, RecordCustomerConsentMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, GetCustomerByIdMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, UpdatePersonNameMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, UpdateCompanyNameMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, UpdateCustomerBillingInfoMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, GetSignatureRequestsForCustomerMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, GetCompanyMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, GetSignatureCreditsMessageHandler>();
        services.AddSingleton<INetworkMessageHandler, RequestPrivacySignatureMessageHandler>();

        // Registra l'host API Remote
        services.AddSingleton<IRemoteApiHost, RemoteApiHost>();

        // Registra il gestore port mapping NAT
        services.AddSingleton<INatPortManager, NatPortManager>();
        // Registered only under IRemoteAccessLifecycleHost here, so it is resolved through that
        // interface.
        services.AddSingleton<IRemoteAccessLifecycleHost, RemoteAccessHostedService>();
        services.AddSingleton<ILanPairingServer, LanPairingServer>();

        // Returns the same collection so further registrations can be chained.
        return services;
    }

    /// <summary>
    /// Non dichiara alcuna collection come interessante: il dispatch GET fa pull-on-miss puro.
    /// </summary>
    private sealed class NoOpLocalInterestsProvider : ILocalInterestsProvider
    {
        /// <summary>
        /// Always yields an empty sequence, so no collection is ever declared interesting.
        /// </summary>
        public IEnumerable<string> InterestedCollection => Array.Empty<string>();
    }
}
