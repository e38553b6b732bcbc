/*
 * Request types opt in by implementing IRequiresClinicalConsent. All other requests go to next
 * untouched, as do gated requests that arrive while DataPrivacy or PatientFiles is disabled and
 * gated requests that name no patient. For the remaining gated requests the consent service
 * decides. A refusal is logged and becomes a Forbidden result without the handler running.
 * TResponse is only known generically, so the error result is built by reflection through
 * ErrorOrFactory.
 */
using System.Reflection;
using ErrorOr;
using Microsoft.Extensions.Logging;
using Lorrenix.Application.Modules;
using Lorrenix.Application.Privacy;
using Lorrenix.Domain.Modules;
using Lorrenix.Domain.Privacy;
using Synaptrix;

namespace Lorrenix.Application.PatientFiles.Behaviors;

/// <summary>
/// Gate consenso ClinicalFile per i command della cartella clinica.
/// Chiude la richiesta con <c>ErrorOr.Forbidden</c> se il paziente
/// non ha un consenso ClinicalFile concesso.
/// </summary>
public sealed class RequireClinicalConsentBehavior<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse>
    where TRequest : IRequest<TResponse>
{
    private readonly IConsentService _consent;
    private readonly IModuleRegistry _modules;
    private readonly ILogger<RequireClinicalConsentBehavior<TRequest, TResponse>> _logger;

    public RequireClinicalConsentBehavior(
        IConsentService consent,
        IModuleRegistry modules,
        ILogger<RequireClinicalConsentBehavior<TRequest, TResponse>> logger)
    {
        _consent = consent;
        _modules = modules;
        _logger = logger;
    }

    public async ValueTask<TResponse> Handle(
        TRequest request, RequestHandlerDelegate<TResponse> next, CancellationToken cancellationToken)
    {
        if (request is not IRequiresClinicalConsent gated)
        {
            return await next(cancellationToken);
        }

        // Con modulo consenso spento il gate non si applica; con cartella spenta
        // nemmeno.
        if (!_modules.IsEnabled(LorrenixModule.DataPrivacy)
            || !_modules.IsEnabled(LorrenixModule.PatientFiles))
        {
            return await next(cancellationToken);
        }

        var customerId = gated.GetPatientCustomerId();
        // A null id means there is no patient to check, so the request is let through rather than
        // blocked.
        if (customerId is null)
        {
            return await next(cancellationToken);
        }

        var hasConsent = await _consent.HasGrantedAsync(
            customerId, ConsentTreatmentCategory.ClinicalFile, cancellationToken);
        if (hasConsent)
        {
            return await next(cancellationToken);
        }

        // Only the request type name and the customer id are logged. After that the request
        // short-circuits: next is never called, so neither the handler nor any later behavior
        // runs.
        _logger.LogWarning(
            "Request {RequestType} bloccato: consenso ClinicalFile mancante per {CustomerId}",
            typeof(TRequest).Name, customerId);

        return BuildErrorResponse(Error.Forbidden(
            "PatientFile.MissingConsent",
            "Operazione non consentita: il paziente non ha concesso il consenso al trattamento clinico."));
    }

    /// <summary>
    /// TResponse deve essere ErrorOr&lt;T&gt; per ogni IRequiresClinicalConsent
    /// (invariante del comportamento): il factory-dispatch via reflection è
    /// confinato qui.
    /// </summary>
    private static TResponse BuildErrorResponse(Error error)
    {
        var responseType = typeof(TResponse);
        // Only a response type that is ErrorOr<T> can carry the error. Any other TResponse makes
        // this method throw instead of returning.
        if (!responseType.IsGenericType ||
            responseType.GetGenericTypeDefinition() != typeof(ErrorOr<>))
        {
            throw new InvalidOperationException(
                $"IRequiresClinicalConsent richiede TResponse = ErrorOr<T>; trovato {responseType.Name}.");
        }

        var valueType = responseType.GetGenericArguments()[0];
        // The generic helper is closed over T at run time. For example, ErrorOr<Updated> calls
        // ErrorOrFactory.From<Updated>, and that boxed result is cast back to TResponse.
        var fromMethod = typeof(ErrorOrFactory).GetMethod(nameof(ErrorOrFactory.From), BindingFlags.Static | BindingFlags.Public)!
            .MakeGenericMethod(valueType);

        return (TResponse)fromMethod.Invoke(null, [new List<Error> { error }])!;
    }
}

internal static class ErrorOrFactory
{
    public static ErrorOr<T> From<T>(List<Error> errors) => ErrorOr<T>.From(errors);
}
