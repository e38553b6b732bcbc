/*
 * Creates a body chart custom view. The handler makes a new id, lets the domain factory check the
 * name and image file name, stores the view, and returns the new id as a string.
 */
using Lorrenix.Domain.PatientFiles;
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.PatientFiles.Commands.CreateBodyChartCustomView;

public sealed record CreateBodyChartCustomViewCommand(string Name, string ImageFileName) : IRequest<ErrorOr<string>>;

internal sealed class CreateBodyChartCustomViewCommandHandler : IRequestHandler<CreateBodyChartCustomViewCommand, ErrorOr<string>>
{
    private readonly IBodyChartCustomViewRepository _repository;

    public CreateBodyChartCustomViewCommandHandler(IBodyChartCustomViewRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<string>> Handle(CreateBodyChartCustomViewCommand request, CancellationToken cancellationToken)
    {
        // The id is made before the view is built, so the string returned after saving is the id
        // the stored view carries.
        var id = BodyChartCustomViewId.New();
        var viewResult = BodyChartCustomView.Create(id, request.Name, request.ImageFileName);
        if (viewResult.IsError)
        {
            return viewResult.Errors;
        }

        await _repository.AddAsync(viewResult.Value, cancellationToken);
        return id.ToString();
    }
}
