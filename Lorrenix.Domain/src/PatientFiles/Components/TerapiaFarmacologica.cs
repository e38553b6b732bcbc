/*
 * Wraps the patient's medication list, which is null when omitted.
 */
using Lorrenix.Domain.PatientFiles.Components;

namespace Lorrenix.Domain.PatientFiles.Components;

public sealed record TerapiaFarmacologica(IReadOnlyList<MedicationItem>? Medications = null);
