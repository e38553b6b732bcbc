using Lorrenix.Domain.Primitives;
using ErrorOr;

namespace Lorrenix.Domain.Invoices.ValueObjects;

/// <summary>
/// Dati di trasmissione al SDI (Sistema di Interscambio) dell'Agenzia delle Entrate.
/// Blocco DatiTrasmissione del FatturaElettronicaHeader.
/// </summary>
public sealed class TransmissionData : ValueObject
{
    /// <summary>
    /// Progressivo invio del file trasmesso.
    /// </summary>
    public string ProgressiveId { get; }

    public TransmissionFormat Format { get; }

    /// <summary>
    /// Codice univoco destinatario (7 caratteri) o "0000000" per privati.
    /// </summary>
    public string DestinationCode { get; }

    /// <summary>
    /// Indirizzo PEC del destinatario (alternativa al codice).
    /// </summary>
    public string? PecDestination { get; }

    /// <summary>
    /// Chiave del mittente configurata in Invoicetronic.
    /// Usata dall'infrastruttura per instradare la chiamata API sul mittente corretto.
    /// </summary>
    public string SenderKey { get; }

    /// <summary>
    /// Reached only through Create, which guarantees a destination code or a PEC.
    /// </summary>
    private TransmissionData(
        string progressiveId,
        TransmissionFormat format,
        string destinationCode,
        string? pecDestination,
        string senderKey)
    {
        ProgressiveId = progressiveId;
        Format = format;
        DestinationCode = destinationCode;
        PecDestination = pecDestination;
        SenderKey = senderKey;
    }

    public static ErrorOr<TransmissionData> Create(
        string progressiveId,
        TransmissionFormat format,
        string destinationCode,
        string? pecDestination = null,
        string senderKey = "")
    {
        // A blank progressive id is rejected, and the stored value is trimmed.
        if (string.IsNullOrWhiteSpace(progressiveId))
        {
            return Error.Validation(
                "TransmissionData.ProgressiveId",
                "Il progressivo invio è obbligatorio.");
        }

        // A null code becomes an empty string, so DestinationCode is never null, even when only a
        // PEC is given.
        var normalizedDestination = destinationCode?.Trim().ToUpperInvariant() ?? string.Empty;

        // Serve almeno uno tra codice destinatario e PEC.
        if (string.IsNullOrWhiteSpace(normalizedDestination) && string.IsNullOrWhiteSpace(pecDestination))
        {
            return Error.Validation(
                "TransmissionData.Destination",
                "È necessario specificare il codice destinatario oppure la PEC.");
        }

        // SenderKey is stored exactly as given, without trimming or checks, and defaults to an
        // empty string.
        return new TransmissionData(
            progressiveId.Trim(),
            format,
            normalizedDestination,
            pecDestination?.Trim(),
            senderKey);
    }

    /// <summary>
    /// All fields take part in equality, SenderKey included.
    /// </summary>
    protected override IEnumerable<object?> GetEqualityComponents()
    {
        yield return ProgressiveId;
        yield return Format;
        yield return DestinationCode;
        yield return PecDestination;
        yield return SenderKey;
    }
}
