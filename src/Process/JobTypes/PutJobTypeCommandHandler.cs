/*
 * Upserts a job type under an id chosen by the caller. The handler always builds a new entity from
 * the request first, then looks up the id: it inserts when nothing is found and updates otherwise.
 * Either repository call returns the stored entity or null, and null becomes a save error that
 * names the operation.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Entities;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using GallaTor.Mapping;
using Lordaren.InfraElevage.Process.DTOs;
using Lordaren.InfraElevage.Process.Entities;
using Lordaren.InfraElevage.Process.Repositories;
using Lordaren.InfraElevage.Process.StrongIds;

namespace Lordaren.InfraElevage.Process.JobTypes;

internal class PutJobTypeCommandHandler
    (IJobTypesRepository jobTypesRepository, IMapper mapper)
    : IAppCommandHandler<PutJobTypeCommand, Result<JobTypeResponse>>
{
    public async Task<Result<JobTypeResponse>> Handle(PutJobTypeCommand request, CancellationToken cancellationToken)
    {
        var data = request.Data;
        // The entity is built before the lookup so the same object serves both the insert and the
        // update branch. Its id comes from the command, not from the request data.
        var newJobType = JobType.Create(request.Id, data.Priority, data.Name, data.Description);

        var jobType = await jobTypesRepository.GetByIdAsync(request.Id, cancellationToken);

        if (jobType is null)
        {
            var result = await jobTypesRepository.InsertGetEntityWithPkAsync(newJobType, cancellationToken);

            if (result is null)
                return Result.Failure<JobTypeResponse>(EntityErrors.SaveError<JobType>(RepositoryOperations.Insert, newJobType));

            return mapper.Map<JobTypeResponse>(result);
        }

        // The existing row is replaced in full with the new values; the loaded job type is used only to
        // choose this path.
        var updatedJobType = await jobTypesRepository.UpdateGetEntityAsync(newJobType, cancellationToken);

        if (updatedJobType is null)
            return Result.Failure<JobTypeResponse>(EntityErrors.SaveError<JobType>(RepositoryOperations.Update, newJobType, request.Id));

        return mapper.Map<JobTypeResponse>(updatedJobType);
    }
}
