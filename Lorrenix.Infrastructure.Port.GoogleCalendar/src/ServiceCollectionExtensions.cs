/*
 * Wires the Google Calendar port into dependency injection. The device-flow service and the
 * calendar client get typed HttpClients, while token refresh and sync notification are registered
 * as singletons.
 */
using Microsoft.Extensions.DependencyInjection;
using Lorrenix.Application.Appointments;
using Lorrenix.Application.Settings.GoogleCalendar;
using Lorrenix.Domain.Appointments.GoogleCalendar;

namespace Lorrenix.Infrastructure.Port.GoogleCalendar;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddGoogleCalendarPort(
        this IServiceCollection services,
        Action<GoogleOAuthOptions>? configure = null)
    {
        if (configure is not null)
            services.Configure(configure);

        services.AddHttpClient<IGoogleDeviceAuthFlow, GoogleDeviceAuthFlowService>();
        services.AddHttpClient<IGoogleCalendarClient, GoogleCalendarApiClient>();
        // The singleton lifetime means every caller resolved from the container shares one
        // TokenRefreshService and its lock.
        services.AddSingleton<ITokenRefreshService, TokenRefreshService>();
        services.AddSingleton<IAppointmentExternalSyncNotifier, AppointmentExternalSyncNotifier>();

        return services;
    }
}
