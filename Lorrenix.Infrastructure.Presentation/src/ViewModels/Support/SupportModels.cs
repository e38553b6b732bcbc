/*
 * Immutable records that System.Text.Json binds to the support section's JSON, with every property
 * name fixed by JsonPropertyName so the camelCase keys do not depend on the serializer's naming
 * policy. Some records nest others: a message carries its attachments, a ticket detail carries its
 * messages, and a ticket page carries ticket summaries. Status and category stay plain strings
 * here and are turned into display text only in the view model.
 */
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
/// Holds only attachment metadata, with no file content; FileSizeBytes is a long, so sizes beyond
/// the int range still fit.
/// </summary>
public sealed record SupportAttachmentDto(
    [property: JsonPropertyName("id")] Guid Id,
    [property: JsonPropertyName("fileName")] string FileName,
    [property: JsonPropertyName("contentType")] string ContentType,
    [property: JsonPropertyName("fileSizeBytes")] long FileSizeBytes);

/// <summary>
/// Points to its ticket through TicketId instead of nesting the ticket, and IsRead travels as a
/// plain flag.
/// </summary>
public sealed record SupportNotificationDto(
    [property: JsonPropertyName("id")] Guid Id,
    [property: JsonPropertyName("ticketId")] Guid TicketId,
    [property: JsonPropertyName("title")] string Title,
    [property: JsonPropertyName("body")] string Body,
    [property: JsonPropertyName("isRead")] bool IsRead,
    [property: JsonPropertyName("createdAt")] DateTimeOffset CreatedAt);

/// <summary>
/// A lighter ticket shape than the summary: it has no category, update time or message count.
/// </summary>
public sealed record SupportTicketCreatedDto(
    [property: JsonPropertyName("id")] Guid Id,
    [property: JsonPropertyName("subject")] string Subject,
    [property: JsonPropertyName("status")] string Status,
    [property: JsonPropertyName("createdAt")] DateTimeOffset CreatedAt);

/// <summary>
/// Status and Category are raw codes; SupportViewModel.StatusLabel and CategoryLabel map them to
/// Italian text and pass unknown codes through unchanged.
/// </summary>
public sealed record SupportTicketSummaryDto(
    [property: JsonPropertyName("id")] Guid Id,
    [property: JsonPropertyName("subject")] string Subject,
    [property: JsonPropertyName("category")] string Category,
    [property: JsonPropertyName("status")] string Status,
    [property: JsonPropertyName("createdAt")] DateTimeOffset CreatedAt,
    [property: JsonPropertyName("updatedAt")] DateTimeOffset UpdatedAt,
    [property: JsonPropertyName("messageCount")] int MessageCount);

/// <summary>
/// One page of the user's tickets; Total counts all of them, not only this page.
/// </summary>
public sealed record SupportTicketPageDto(
    [property: JsonPropertyName("items")] IReadOnlyList<SupportTicketSummaryDto> Items,
    [property: JsonPropertyName("total")] int Total);

/// <summary>
/// Shares the summary's header fields but carries the full Messages list, each with its
/// Attachments, in place of a MessageCount.
/// </summary>
public sealed record SupportTicketDetailDto(
    [property: JsonPropertyName("id")] Guid Id,
    [property: JsonPropertyName("subject")] string Subject,
    [property: JsonPropertyName("category")] string Category,
    [property: JsonPropertyName("status")] string Status,
    [property: JsonPropertyName("createdAt")] DateTimeOffset CreatedAt,
    [property: JsonPropertyName("updatedAt")] DateTimeOffset UpdatedAt,
    [property: JsonPropertyName("messages")] IReadOnlyList<SupportMessageDto> Messages);
