/*
 * Biomechanical assessment: dominant side, assistive devices, recent equipment changes and
 * mobility notes.
 */
using Lorrenix.Domain.PatientFiles;

namespace Lorrenix.Domain.PatientFiles.Components;

/// <summary>
/// All parameters are optional and default to null.
/// </summary>
public sealed record ValutazioneBiomeccanica(
    Handedness? Dominance = null,
    IReadOnlyList<string>? AssistiveDevices = null,
    string? RecentEquipmentChanges = null,
    string? MobilityNotes = null);
