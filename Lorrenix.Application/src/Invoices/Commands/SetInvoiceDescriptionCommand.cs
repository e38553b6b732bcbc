/*
 * Defines a command that replaces an invoice's free-text description, and its handler. The handler
 * parses the id, loads the invoice, applies SetDescription and saves. Each failure returns its
 * errors unchanged, and nothing is saved if the domain rejects the description.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using ErrorOr;

using Lorrenix.Domain.Invoices;

using Synaptrix;

namespace Lorrenix.Application.Invoices.Commands
{
  /// <summary>
  /// Sets the free-text description of an invoice.
  /// </summary>
  public sealed record SetInvoiceDescriptionCommand(string InvoiceId, string? Description)
    : IRequest<ErrorOr<Success>>;

  internal sealed class SetInvoiceDescriptionCommandHandler : IRequestHandler<SetInvoiceDescriptionCommand, ErrorOr<Success>>
  {
    private readonly IInvoiceRepository _repository;

    public SetInvoiceDescriptionCommandHandler(IInvoiceRepository repository)
    {
      _repository = repository;
    }

    public async ValueTask<ErrorOr<Success>> Handle(SetInvoiceDescriptionCommand request, CancellationToken cancellationToken)
    {
      // The id is parsed before any repository call, so a malformed id never reaches storage.
      if (!Ulid.TryParse(request.InvoiceId, out var ulid))
      {
        return Error.Validation(
          code: "Invoice.Id",
          description: "L'identificatore fornito non è un ULID valido.");
      }

      var getResult = await _repository.GetByIdAsync(new InvoiceId(ulid), cancellationToken);
      if (getResult.IsError)
      {
        return getResult.Errors;
      }

      var invoice = getResult.Value;
      // A null Description is passed through as it is. Whether null or any given text is accepted
      // is decided by SetDescription.
      var setResult = invoice.SetDescription(request.Description);
      if (setResult.IsError)
      {
        return setResult.Errors;
      }

      // Runs only after the domain change succeeded, so a rejected description leaves the stored
      // invoice untouched.
      var updateResult = await _repository.UpdateAsync(invoice, cancellationToken);
      if (updateResult.IsError)
      {
        return updateResult.Errors;
      }

      return Result.Success;
    }
  }
}
