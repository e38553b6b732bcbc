/*
 * Immutable record holding company details, a notice text and consent items, plus a patient name,
 * consent date and decisions that are optional and default to null.
 */
using Lorrenix.Application.Privacy.DTOs;

namespace Lorrenix.Application.Privacy;

public sealed record PrivacyPolicyPdfData(
    string CompanyName,
    string? CompanyVatId,
    string? CompanyAddress,
    string? CompanyCity,
    string? CompanyEmail,
    DateOnly? PolicyVersionDate,
    string PrivacyNoticeText,
    IReadOnlyList<ConsentItemDto> Items,
    string? PatientName = null,
    DateOnly? ConsentDate = null,
    IReadOnlyList<ConsentDecisionInput>? Decisions = null);
