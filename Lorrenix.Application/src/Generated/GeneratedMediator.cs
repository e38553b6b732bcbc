/*
 * Runs a request through its pipeline behaviors and then its handler, both resolved from the
 * service provider. Each behavior gets a delegate to the rest of the chain, and an empty behavior
 * array skips building the chain.
 */
#pragma warning disable
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;


namespace Lorrenix.Application.Generated
{

    public sealed partial class GeneratedMediator : Synaptrix.IMediator, Synaptrix.ISender
    {
        private readonly IServiceProvider _sp;
        public GeneratedMediator(IServiceProvider sp) { _sp = sp; }

        private async ValueTask<TR> __DispatchResponseAsync<TQ, TR, TH>(TQ request, CancellationToken cancellationToken)
            where TQ : Synaptrix.IRequest<TR>
            where TH : Synaptrix.IRequestHandler<TQ, TR>
        {
            var handler = _sp.GetRequiredService<TH>();
            var behaviors = _sp.GetServices<Synaptrix.IPipelineBehavior<TQ, TR>>();

            // Only an array result takes this shortcut; other empty sequences reach the loop,
            // which then adds no wrappers.
            if (behaviors is Synaptrix.IPipelineBehavior<TQ, TR>[] __arr && __arr.Length == 0)
            {
                return await handler.Handle(request, cancellationToken).ConfigureAwait(false);
            }

            Synaptrix.RequestHandlerDelegate<TR> __next = ct => handler.Handle(request, ct);
            var __list = behaviors as System.Collections.Generic.IList<Synaptrix.IPipelineBehavior<TQ, TR>> ?? new System.Collections.Generic.List<Synaptrix.IPipelineBehavior<TQ, TR>>(behaviors);

            // Wrapping from last to first makes __list[0] the outermost, so behaviors A, B run as
            // A, then B, then the handler.
            for (int i = __list.Count - 1; i >= 0; i--)
            {
                var b = __list[i];
                // Copying into prev freezes the chain built so far; capturing __next directly
                // would make each lambda call itself.
                var prev = __next;
                __next = ct => b.Handle(request, prev, ct);
            }

            return await __next(cancellationToken).ConfigureAwait(false);
        }
    }
}
