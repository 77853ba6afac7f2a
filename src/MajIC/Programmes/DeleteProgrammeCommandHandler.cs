/*
 * Deletes a programme by identifier after first loading it, so an unknown identifier yields a
 * not-found failure instead of a delete attempt. The loaded entity is reused to describe the
 * failure when the repository reports the delete did not go through; otherwise an empty success
 * result is returned.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using Lordaren.InfraElevage.MajIC.Errors;
using Lordaren.InfraElevage.MajIC.Repositories;
using Lordaren.InfraElevage.MajIC.StrongIds;
using MediatR;

namespace Lordaren.InfraElevage.MajIC.Programmes;

public sealed record DeleteProgrammeCommand(ProgrammeId ProgId) : IAppCommand<Result>;

internal class DeleteProgrammeCommandHandler(IProgrammesRepository programmesRepository)
    : IAppCommandHandler<DeleteProgrammeCommand, Result>
{
    private readonly IProgrammesRepository _programmes = programmesRepository;

    public async Task<Result> Handle(DeleteProgrammeCommand request,
                                     CancellationToken cancellationToken)
    {
        Entities.Programme? prog
            = await _programmes.GetByIdAsync(request.ProgId, cancellationToken);
        if (prog == null)
        {
            return Result.Failure(MajIcErrors.Programme.NotFound(request.ProgId));
        }

        // A false return from the repository is turned into a save error result rather than an
        // exception.
        bool success = await _programmes.DeleteAsync(request.ProgId, cancellationToken);
        if (!success)
        {
            return Result.Failure(
                EntityErrors.SaveError(RepositoryOperations.Delete, prog, request.ProgId)
                            );
        }

        return Result.Success();
    }
}
