using Lorrenix.Domain.Privacy;

namespace Lorrenix.Application.Privacy.DTOs;

/// <summary>Elemento informativo esposto al frontend (videata anamnesi).</summary>
public sealed record ConsentItemDto(
	Guid Id,
	ConsentTreatmentCategory Category,
	string Title,
	string Description,
	bool IsMandatory,
	bool IsActive,
	int DisplayOrder);

/// <summary>Definizione del consenso caricata dal backend (informativa + voci).</summary>
public sealed record ConsentDefinitionDto(
	string PrivacyNoticeText,
	string PrivacyNoticeUrl,
	DateOnly? PolicyVersionDate,
	DateTimeOffset? LastUpdatedAt,
	IReadOnlyList<ConsentItemDto> Items);

/// <summary>Stato corrente del consenso di un paziente: per ogni voce, l'ultima decisione (non cronologia).</summary>
public sealed record ConsentDecisionDto(
	Guid ItemId,
	ConsentTreatmentCategory Category,
	string ItemTitle,
	bool Granted);

/// <summary>Sessione di consenso raccolta (storico di listato).</summary>
public sealed record ConsentRecordDto(
	Guid Id,
	string CustomerId,
	DateTimeOffset CollectedAt,
	string ContextType,
	string? ContextReference,
	Guid? CollectedByOperatorId,
	string? CollectedByOperatorName,
	string? Notes,
	IReadOnlyList<ConsentDecisionDto> Decisions);
