using System;
using CommunityToolkit.Mvvm.ComponentModel;
using Lorrenix.Domain.PatientFiles.Components;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

/// <summary>
/// Editable view-model row for <see cref="ChronicCondition"/>.
/// </summary>
public sealed partial class ChronicConditionRowViewModel : ObservableObject
{
    /// <summary>
    /// The toolkit turns each field into a public property, such as Name, that raises change
    /// notifications only when the value differs. The class stays partial so the generated property
    /// can join it.
    /// </summary>
    [ObservableProperty] private string _name;
    /// <summary>
    /// Nullable so a row can hold no diagnosis date.
    /// </summary>
    [ObservableProperty] private DateTimeOffset? _diagnosisDate;
    [ObservableProperty] private string? _notes;
}

/// <summary>
/// Editable view-model row for <see cref="InstrumentalExam"/>.
/// </summary>
public sealed partial class InstrumentalExamRowViewModel : ObservableObject
{
    [ObservableProperty] private string _type;
    [ObservableProperty] private DateTimeOffset? _date;
    [ObservableProperty] private string? _findings;
}

/// <summary>
/// Editable view-model row for <see cref="RelativeHealthRecord"/>.
/// </summary>
public sealed partial class RelativeHealthRowViewModel : ObservableObject
{
    [ObservableProperty] private string _relationship;
    [ObservableProperty] private string? _healthStatus;
    [ObservableProperty] private string? _causeOfDeath;
}

/// <summary>
/// Editable view-model row for <see cref="Allergy"/>.
/// </summary>
public sealed partial class AllergyRowViewModel : ObservableObject
{
    [ObservableProperty] private string _allergen;
    /// <summary>
    /// Null means no category is chosen, kept apart from every AllergyCategory value.
    /// </summary>
    [ObservableProperty] private AllergyCategory? _category;
    [ObservableProperty] private string? _severity;
    [ObservableProperty] private string? _reaction;
}

/// <summary>
/// Editable view-model row for <see cref="Medication"/>.
/// </summary>
public sealed partial class MedicationRowViewModel : ObservableObject
{
    [ObservableProperty] private string _drug;
    [ObservableProperty] private string? _dosage;
    [ObservableProperty] private string? _posology;
    [ObservableProperty] private bool _isSupplement;
}
