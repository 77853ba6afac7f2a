/*
 * Removes a single element from a programme. The handler combines the programme id and element id
 * into one composite key. It loads the element with that key to confirm it exists, then deletes by
 * the same key. A missing element returns a not-found failure without calling delete.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using Lordaren.InfraElevage.MajIC.Repositories;
using Lordaren.InfraElevage.MajIC.StrongIds;

using static Lordaren.InfraElevage.MajIC.Errors.MajIcErrors;

namespace Lordaren.InfraElevage.MajIC.ProgElements;

/// <summary>
/// Delete a Programme element
/// </summary>
public sealed record DeleteProgElementCommand
    (ProgrammeId ProgId, ElementId ElemId)
    : IAppCommand<Result>;

internal class DeleteProgElementCommandHandler
    (IProgElementsRepository progElementsRepository)
    : IAppCommandHandler<DeleteProgElementCommand, Result>
{
    private readonly IProgElementsRepository _progElementsRepository = progElementsRepository;

    public async Task<Result> Handle(
        DeleteProgElementCommand request
        , CancellationToken cancellationToken)
    {
        var id
            = new ProgElementId(request.ProgId, request.ElemId);

        var progElement
            = await _progElementsRepository
                .GetByIdAsync(id, cancellationToken);

        // The loaded entity is kept so that a failed delete can report which element it concerned.
        if (progElement is null)
            return Result.Failure(ProgElement.NotFound(id));

        var deleted
            = await _progElementsRepository
                .DeleteAsync(id, cancellationToken);

        // A false return from DeleteAsync becomes a failure result rather than an exception.
        return deleted
            ? Result.Success()
            : Result.Failure(EntityErrors.SaveError
                (RepositoryOperations.Delete, progElement, id));
    }
}
