using System.Text.Json.Serialization;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Support;

// DTOs per la sezione supporto.

public sealed record SupportMessageDto(
    [property: JsonPropertyName("id")] Guid Id,
    [property: JsonPropertyName("body")] string Body,
    [property: JsonPropertyName("authorType")] string AuthorType,
    [property: JsonPropertyName("authorName")] string AuthorName,
    [property: JsonPropertyName("createdAt")] DateTimeOffset CreatedAt,
    [property: JsonPropertyName("attachments")] IReadOnlyList<SupportAttachmentDto> Attachments);

/// <summary>
/// JSON names are fixed by JsonPropertyName, so renaming a property leaves the wire format
/// unchanged. FileSizeBytes is a long, so sizes beyond int range still fit.
/// </summary>
public sealed record SupportAttachmentDto(
    [property: JsonPropertyName("id")] Guid Id,
    [property: JsonPropertyName("fileName")] string FileName,
    [property: JsonPropertyName("contentType")] string ContentType,
    [property: JsonPropertyName("fileSizeBytes")] long FileSizeBytes);

/// <summary>
/// TicketId links each notification to the ticket it concerns.
/// </summary>
public sealed record SupportNotificationDto(
    [property: JsonPropertyName("id")] Guid Id,
    [property: JsonPropertyName("ticketId")] Guid TicketId,
    [property: JsonPropertyName("title")] string Title,
    [property: JsonPropertyName("body")] string Body,
    [property: JsonPropertyName("isRead")] bool IsRead,
    [property: JsonPropertyName("createdAt")] DateTimeOffset CreatedAt);
