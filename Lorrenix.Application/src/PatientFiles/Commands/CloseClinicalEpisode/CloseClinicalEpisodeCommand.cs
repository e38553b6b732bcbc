using ErrorOr;
using Lorrenix.Application.Privacy;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.Privacy;
using Synaptrix;

namespace Lorrenix.Application.PatientFiles.Commands.CloseClinicalEpisode;

/// <summary>
/// Chiude un episodio clinico: la riga resta nello storico e la cartella diventa
/// nuovamente processabile per accettazioni future.
/// </summary>
/// <param name="PatientCustomerId">ULID del paziente (target audit).</param>
/// <param name="EpisodeId">Identificativo dell'episodio.</param>
/// <param name="Summary">Sintesi conclusiva (opzionale).</param>
public sealed record CloseClinicalEpisodeCommand(
    string PatientCustomerId,
    string EpisodeId,
    string? Summary = null) : IRequest<ErrorOr<Updated>>, IAuditableRequest<ErrorOr<Updated>>
{
    /// <inheritdoc />
    public AuditActionType Action => AuditActionType.ClinicalEpisodeClosed;

    /// <inheritdoc />
    public AuditTarget? ResolveTarget(ErrorOr<Updated> response)
    {
        // No audit target on a failed result or a non-ULID PatientCustomerId. The episode close
        // still goes ahead in that case.
        if (response.IsError ||
            !Ulid.TryParse(PatientCustomerId, out var ulid))
        {
            return null;
        }

        // Summary is not recorded in the target; only the entity name and EpisodeId text are.
        return new AuditTarget(
            new CustomerId(ulid),
            null,
            null,
            "ClinicalEpisode",
            $"EpisodeId={EpisodeId}");
    }
}
