/*
 * Runs the request handler first and then, only for requests that implement IAuditableRequest and
 * whose response is not an ErrorOr error, asks the request to resolve an audit target from that
 * response and records it through IAuditService. A null target skips recording. Any exception from
 * target resolution or recording is logged as a warning and the original response is still
 * returned, so auditing never changes what the caller receives.
 */
using ErrorOr;
using Microsoft.Extensions.Logging;
using Synaptrix;

namespace Lorrenix.Application.Privacy;

public sealed class AuditPipelineBehavior<TRequest, TResponse>
    : IPipelineBehavior<TRequest, TResponse>
    where TRequest : IRequest<TResponse>
{
    private readonly IAuditService _audit;
    private readonly ILogger<AuditPipelineBehavior<TRequest, TResponse>> _logger;

    public AuditPipelineBehavior(
        IAuditService audit,
        ILogger<AuditPipelineBehavior<TRequest, TResponse>> logger)
    {
        _audit = audit;
        _logger = logger;
    }

    public async ValueTask<TResponse> Handle(
        TRequest request,
        RequestHandlerDelegate<TResponse> next,
        CancellationToken cancellationToken)
    {
        // The handler always runs first, because the audit checks below need its response.
        TResponse response = await next(cancellationToken);

        if (request is not IAuditableRequest<TResponse> auditable)
            return response;

        // Failed ErrorOr responses are returned without auditing, while responses that are not
        // ErrorOr go on to auditing.
        if (response is IErrorOr { IsError: true })
            return response;

        try
        {
            AuditTarget? target = auditable.ResolveTarget(response);
            if (target is { } t)
            {
                // Best-effort: la registrazione non deve mai propagare eccezioni alla
                // pipeline. RecordAsync gestisce già internamente i propri errori (log + swallow).
                await _audit.RecordAsync(
                    auditable.Action,
                    t.CustomerId,
                    t.CustomerDisplayName,
                    t.RelatedEntityId,
                    t.RelatedEntityType,
                    t.Notes,
                    cancellationToken);
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex,
                "Errore nell'estrazione del target di audit per {RequestType}: {Message}",
                typeof(TRequest).Name,
                ex.Message);
        }

        return response;
    }
}
