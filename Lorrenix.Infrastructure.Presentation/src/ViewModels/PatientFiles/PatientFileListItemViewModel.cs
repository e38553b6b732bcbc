/*
 * Copies a patient file summary DTO into a read-only list item; every property is set once in the
 * constructor and cannot change afterwards.
 */
using System;
using Lorrenix.Application.PatientFiles.DTOs;
using Lorrenix.Domain.PatientFiles;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles;

public sealed class PatientFileListItemViewModel
{
    public PatientFileListItemViewModel(PatientFileSummaryDto dto)
    {
        // The dto must not be null, since its members are read directly.
        Id = dto.Id;
        // A null display name is replaced with the "(senza nome)" placeholder.
        PatientDisplayName = dto.PatientDisplayName ?? "(senza nome)";
        Profile = dto.Profile;
        Status = dto.Status;
        OpenedAt = dto.OpenedAt;
        LastUpdatedAt = dto.LastUpdatedAt;
        CompletedComponentsCount = dto.CompletedComponentsCount;
    }

    public string Id { get; }

    public string PatientDisplayName { get; }

    public ProfessionalProfile Profile { get; }

    public PatientFileLifecycleStatus Status { get; }

    public DateTimeOffset OpenedAt { get; }

    public DateTimeOffset LastUpdatedAt { get; }

    public int CompletedComponentsCount { get; }
}
