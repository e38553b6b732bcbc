/*
 * Snapshot of one document counter: year, document type name, last number.
 */
namespace Lorrenix.Application.Companies.DTOs;

public sealed record DocumentCounterDto(int Year, string DocumentType, int LastNumber);
