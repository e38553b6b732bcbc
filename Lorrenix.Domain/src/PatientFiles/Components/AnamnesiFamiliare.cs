/*
 * Groups family history: relatives' health, hereditary disease names and notes, all optional.
 */
using Lorrenix.Domain.PatientFiles.Components;

namespace Lorrenix.Domain.PatientFiles.Components;

public sealed record AnamnesiFamiliare(
    IReadOnlyList<RelativeHealth>? Relatives = null,
    IReadOnlyList<string>? HereditaryDiseases = null,
    string? Notes = null);
