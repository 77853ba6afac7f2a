/*
 * Creates or updates a programme under a caller-supplied id. After rejecting a null user, the
 * handler looks up the id. If it is absent, it builds a new programme from the request description
 * and inserts it. Otherwise it applies the description to the loaded entity and saves that. Both
 * paths pass the user id to the repository and map the entity the save returns into the response,
 * and a null return from either save becomes a save error.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using GallaTor.Mapping;
using Lordaren.Authentication.Errors;
using Lordaren.InfraElevage.MajIC.DTOs;
using Lordaren.InfraElevage.MajIC.Entities;
using Lordaren.InfraElevage.MajIC.Repositories;
using Lordaren.InfraElevage.MajIC.StrongIds;

namespace Lordaren.InfraElevage.MajIC.Programmes;

public sealed record PutProgrammeCommand(
    ProgrammeId ProgId, ProgrammeRequest Data, UserId UserId)
    : IAppCommand<Result<ProgrammeResponse>>;

internal class PutProgrammeCommandHandler
    (IProgrammesRepository programmeRepository
    , IMapper mapper)
    : IAppCommandHandler<PutProgrammeCommand, Result<ProgrammeResponse>>
{
    private readonly IProgrammesRepository _programmeRepository = programmeRepository;
    private readonly IMapper _mapper = mapper;

    public async Task<Result<ProgrammeResponse>> Handle(
        PutProgrammeCommand request
        , CancellationToken cancellationToken)
    {
        var (pId, data, userId) = request;

        // This check runs before any repository call, so no lookup happens for a request without a
        // user.
        if (userId is null)
            return Result.Failure<ProgrammeResponse>(AuthErrors.User.NoUser());

        // get programme if already exist
        var check
            = await _programmeRepository
                .GetByIdAsync(pId, cancellationToken);

        Programme? programme;
        if (check is null)
        {
            var newProg = Programme.Create(pId, data.Description);

            // insert new programme
            programme
                = await _programmeRepository
                    .InsertGetEntityWithPkAsync(newProg, userId, cancellationToken);

            // A null insert result is treated as a failed save, and the error carries the
            // programme built for the insert.
            if (programme is null)
                return Result.Failure<ProgrammeResponse>(
                    EntityErrors.SaveError
                        (RepositoryOperations.Create, newProg));
        }
        else // already exist : update
        {
            // update programme
            check.Update(data.Description);

            // update programme
            programme
                = await _programmeRepository
                    .UpdateGetEntityAsync(check, userId, cancellationToken);

            // check was already updated in memory before the save, so on this failure the entity
            // still holds the new description.
            if (programme is null)
                return Result.Failure<ProgrammeResponse>(
                    EntityErrors.SaveError
                        (RepositoryOperations.Update, check));
        }

        return Result.Success(_mapper.Map<ProgrammeResponse>(programme));
    }
}
