/*
 * Implements the notification and streaming entry points of a partial mediator. Both
 * unconditionally throw InvalidOperationException naming the argument's runtime type, so every
 * Publish or CreateStream call fails.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Synaptrix;

#nullable enable
namespace Lorrenix.Application.Generated
{
    public sealed partial class GeneratedMediator : IMediator, ISender
    {
        public ValueTask Publish(INotification notification, CancellationToken cancellationToken = default)
        {
            // Throws even if cancellation was requested; a null notification fails earlier, inside
            // GetType.
            throw new System.InvalidOperationException($"No handler registered for {notification.GetType().FullName}");
        }

        public IAsyncEnumerable<TResponse> CreateStream<TResponse>(Synaptrix.IStreamRequest<TResponse> request, CancellationToken cancellationToken = default)
        {
            throw new System.InvalidOperationException($"No stream handler registered for {request.GetType().FullName}");
        }
    }
}
#nullable restore
