/*
 * Removes every element belonging to one programme. The handler first loads the programme itself,
 * so an unknown programme id returns a not-found failure before any delete runs. It then asks the
 * element repository for a bulk delete keyed by programme id.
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
/// Delete All Programme elements
/// </summary>
public sealed record DeleteProgElementsCommand
    (ProgrammeId ProgId)
    : IAppCommand<Result>;

internal class DeleteProgElementsCommandHandler
    (IProgElementsRepository progElementsRepository
    , IProgrammesRepository programmesRepository)
    : IAppCommandHandler<DeleteProgElementsCommand, Result>
{
    private readonly IProgElementsRepository _progElementsRepository = progElementsRepository;
    private readonly IProgrammesRepository _programmesRepository = programmesRepository;

    public async Task<Result> Handle(
        DeleteProgElementsCommand request
        , CancellationToken cancellationToken)
    {
        var prog
            = await _programmesRepository
                .GetByIdAsync(request.ProgId, cancellationToken);

        // Existence is checked on the programme, not on its elements, so a programme with no
        // elements still reaches the bulk delete.
        if (prog is null)
            return Result.Failure(Programme.NotFound(request.ProgId));

        var deleted
            = await _progElementsRepository
                .DeleteAllByProgrammeAsync(request.ProgId, cancellationToken);

        // If the bulk delete reports false, the save error names the programme and its id rather
        // than any single element.
        return deleted
            ? Result.Success()
            : Result.Failure(EntityErrors.SaveError
                (RepositoryOperations.DeleteAll, prog, request.ProgId));
    }
}
