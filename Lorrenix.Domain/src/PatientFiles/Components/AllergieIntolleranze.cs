/*
 * Holds allergy and intolerance entries as an optional read-only list.
 */
using Lorrenix.Domain.PatientFiles.Components;

namespace Lorrenix.Domain.PatientFiles.Components;

public sealed record AllergieIntolleranze(IReadOnlyList<AllergyItem>? Items = null);
