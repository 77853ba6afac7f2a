/*
 * Marks a stored job as finished, turning away jobs that are missing, not yet started or already
 * ended, and then saves the change. Handle loads the job by id and checks StartTime before
 * EndTime. It then calls Finish on the entity with the result code and message from the request
 * data and persists the entity through UpdateGetEntityAsync. A null return from the save becomes a
 * save error; otherwise the saved entity is mapped to a JobResponse.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using GallaTor.Mapping;
using Lordaren.InfraElevage.Process.DTOs;
using Lordaren.InfraElevage.Process.Errors;
using Lordaren.InfraElevage.Process.Repositories;

namespace Lordaren.InfraElevage.Process.Jobs;
internal class FinishJobCommandHandler : IAppCommandHandler<FinishJobCommand, Result<JobResponse>>
{
    private IJobsRepository _jobsRepository;
    private IMapper _mapper;
    public FinishJobCommandHandler(IJobsRepository jobsRepository,
                                   IMapper mapper)
    {
        _jobsRepository = jobsRepository;
        _mapper = mapper;
    }
    public async Task<Result<JobResponse>> Handle(FinishJobCommand request,
                                                                CancellationToken cancellationToken)
    {
        JobFinishRequest data = request.Data;
        var job = await _jobsRepository.GetByIdAsync(request.JobId, cancellationToken);
        if (job is null)
        {
            return Result.Failure<JobResponse>(ProcessErrors.Job.NotFound(request.JobId));
        }
        if (job.StartTime is null)
        {
            return Result.Failure<JobResponse>(ProcessErrors.Job.NotStarted(job.Id));
        }
        // This check runs after the start check, so a job with neither time set reports
        // NotStarted, not AlreadyFinished.
        if (job.EndTime is not null)
        {
            return Result.Failure<JobResponse>(ProcessErrors.Job.AlreadyFinished(job.Id, job.EndTime.Value));
        }
        job.Finish(data.JobResultCode, data.ResultMessage);

        var jobResult = await _jobsRepository.UpdateGetEntityAsync(job, cancellationToken);
        return jobResult is null
            ? Result.Failure<JobResponse>(EntityErrors.SaveError(RepositoryOperations.Finish, job, request.JobId))
            : _mapper.Map<JobResponse>(jobResult);
    }
}
