/*
 * Immutable record holding one letter; two instances with the same letter compare equal.
 */
namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles;

public sealed record PatientIndexHeader(char Letter);
