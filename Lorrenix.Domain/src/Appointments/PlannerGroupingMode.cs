namespace Lorrenix.Domain.Appointments;

/// <summary>
/// Modalità di raggruppamento e filtraggio per la vista planner.
/// Determina quale tipo di risorsa viene utilizzato nel filtro e nel raggruppamento dei blocchi.
/// </summary>
public enum PlannerGroupingMode
{
    /// <summary>Tutti gli appuntamenti in ordine cronologico senza raggruppamento.</summary>
    None,

    /// <summary>Raggruppa per prestatore di servizi.</summary>
    ServiceProvider,

    /// <summary>Raggruppa per spazio.</summary>
    Space,

    /// <summary>Raggruppa per macchina/attrezzatura.</summary>
    Equipment
}
