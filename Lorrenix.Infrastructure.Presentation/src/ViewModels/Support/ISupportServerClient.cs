/*
 * Declares async calls for support tickets (create, page, fetch, reply) and notifications (list,
 * mark read), each taking an optional cancellation token.
 */
using System.Collections.Generic;
using System;
using System.Threading;
using System.Threading.Tasks;
using ErrorOr;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Support;
public interface ISupportServerClient
{
    /// <summary>
    /// The result holds either the created ticket or ErrorOr errors.
    /// </summary>
    Task<ErrorOr<SupportTicketCreatedDto>> CreateTicketAsync(string subject, string category, string message, CancellationToken ct = default);
    /// <summary>
    /// Pages are requested by number, starting at 1 by default.
    /// </summary>
    Task<SupportTicketPageDto> GetTicketsAsync(int page = 1, CancellationToken ct = default);
    Task<SupportTicketDetailDto> GetTicketAsync(Guid id, CancellationToken ct = default);
    Task<ErrorOr<Updated>> AddMessageAsync(Guid ticketId, string body, CancellationToken ct = default);
    /// <summary>
    /// Defaults to returning only unread notifications.
    /// </summary>
    Task<List<SupportNotificationDto>> GetNotificationsAsync(bool onlyUnread = true, CancellationToken ct = default);
    Task MarkReadAsync(Guid notificationId, CancellationToken ct = default);
    Task MarkAllReadAsync(CancellationToken ct = default);
}
