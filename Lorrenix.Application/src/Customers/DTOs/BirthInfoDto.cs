using System;
using Lorrenix.Domain.Customers;

namespace Lorrenix.Application.Customers.DTOs;

/// <summary>Data transfer object for customer birth information.</summary>
/// <param name="Gender">The gender of the customer.</param>
/// <param name="DateOfBirth">The customer's date of birth.</param>
/// <param name="PlaceOfBirth">The textual name of the municipality of birth.</param>
/// <param name="BelfioreCode">The Belfiore code of the municipality of birth.</param>
public sealed record BirthInfoDto(
    Gender Gender,
    DateOnly DateOfBirth,
    string PlaceOfBirth,
    string BelfioreCode);
