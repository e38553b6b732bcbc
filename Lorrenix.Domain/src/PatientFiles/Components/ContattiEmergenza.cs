/*
 * Emergency contact component holding a read-only list of contacts.
 */
namespace Lorrenix.Domain.PatientFiles.Components;

public sealed record ContattiEmergenza(IReadOnlyList<EmergencyContact> Contacts);
