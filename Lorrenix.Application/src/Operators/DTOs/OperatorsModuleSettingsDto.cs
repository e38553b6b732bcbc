namespace Lorrenix.Application.Operators.DTOs;

/// <summary>
/// Impostazioni del modulo Operators.
/// </summary>
/// <param name="InactivityTimeout">
/// Timeout di inattività. <c>null</c> disabilita il timeout.
/// </param>
public sealed record OperatorsModuleSettingsDto(TimeSpan? InactivityTimeout);
