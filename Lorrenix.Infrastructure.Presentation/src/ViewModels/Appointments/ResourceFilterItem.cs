namespace Lorrenix.Infrastructure.Presentation.ViewModels.Appointments;

/// <summary>Voce di filtro per il <c>ComboBox</c> della risorsa nel planner appuntamenti. Id nullo = "Tutti".</summary>
public sealed record ResourceFilterItem(Guid? Id, string Label) {
    /// <inheritdoc />
    public override string ToString() => Label;
}
