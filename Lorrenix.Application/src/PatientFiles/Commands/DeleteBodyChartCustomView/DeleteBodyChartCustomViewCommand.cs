/*
 * Deletes a body chart custom view by id. The handler parses the string id, asks the repository to
 * remove that view, and then reports Deleted.
 */
using Lorrenix.Domain.PatientFiles;
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.PatientFiles.Commands.DeleteBodyChartCustomView;

public sealed record DeleteBodyChartCustomViewCommand(string Id) : IRequest<ErrorOr<Deleted>>;

internal sealed class DeleteBodyChartCustomViewCommandHandler : IRequestHandler<DeleteBodyChartCustomViewCommand, ErrorOr<Deleted>>
{
    private readonly IBodyChartCustomViewRepository _repository;

    public DeleteBodyChartCustomViewCommandHandler(IBodyChartCustomViewRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<Deleted>> Handle(DeleteBodyChartCustomViewCommand request, CancellationToken cancellationToken)
    {
        var id = BodyChartCustomViewId.Parse(request.Id);
        await _repository.DeleteAsync(id, cancellationToken);
        // Deleted is returned once DeleteAsync completes; the handler does not check whether a
        // view with that id existed.
        return Result.Deleted;
    }
}
