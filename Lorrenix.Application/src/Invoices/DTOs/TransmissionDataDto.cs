/*
 * Holds transmission details: progressive id, format, destination code, PecDestination.
 */
using Lorrenix.Domain.Invoices.ValueObjects;

namespace Lorrenix.Application.Invoices.DTOs;

public sealed record TransmissionDataDto(
    string ProgressiveId,
    TransmissionFormat Format,
    string DestinationCode,
    string PecDestination);
