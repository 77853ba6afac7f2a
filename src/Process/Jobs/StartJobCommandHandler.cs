/*
 * Starts a job once, recording which runner started it, and returns the saved state. The job is
 * loaded and rejected if missing or if StartTime is already set. Otherwise Start is called on the
 * loaded entity, and the same instance is then persisted. A null result from the update becomes a
 * Modify save error.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using GallaTor.Mapping;
using Lordaren.InfraElevage.Process.DTOs;
using Lordaren.InfraElevage.Process.Entities;
using Lordaren.InfraElevage.Process.Errors;
using Lordaren.InfraElevage.Process.Repositories;
using Lordaren.InfraElevage.Process.StrongIds;

namespace Lordaren.InfraElevage.Process.Jobs;

internal class StartJobCommandHandler(IJobsRepository jobsRepository, IMapper mapper) : IAppCommandHandler<StartJobCommand, Result<JobResponse>>
{
    public async Task<Result<JobResponse>> Handle(StartJobCommand request, CancellationToken cancellationToken)
    {
        Job? job = await jobsRepository.GetByIdAsync(request.JobId, cancellationToken);
        if (job is null)
        {
            return Result.Failure<JobResponse>(ProcessErrors.Job.NotFound(request.JobId));
        }
        // Any StartTime value counts as already started, and the error includes that time.
        if (job.StartTime.HasValue)
        {
            return Result.Failure<JobResponse>(ProcessErrors.Job.AlreadyStarted(job.Id, job.StartTime.Value));
        }

        job.Start(request.StartRunnerId);
        Job? updated = await jobsRepository.UpdateGetEntityAsync(job, cancellationToken);
        if (updated is null)
        {
            return Result.Failure<JobResponse>(EntityErrors.SaveError(RepositoryOperations.Modify, job, request.JobId));
        }
        // Maps the entity returned by the update; an implicit conversion wraps it as a success.
        return mapper.Map<JobResponse>(updated);
    }
}
