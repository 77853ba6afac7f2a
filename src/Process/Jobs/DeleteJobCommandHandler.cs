/*
 * Deletes a job by id, loading it first so that a missing id fails with NotFound and the loaded
 * entity can describe a failed delete.
 */
namespace Lordaren.InfraElevage.Process.Jobs;

/// <summary>
/// Handles the <see cref="DeleteJobCommand"/> command.
/// </summary>
internal class DeleteJobCommandHandler : IAppCommandHandler<DeleteJobCommand, Result>
{
    private readonly IJobsRepository jobsRepository;

    /* > Constructors */

    public DeleteJobCommandHandler(IJobsRepository jobsRepository)
    {
        this.jobsRepository = jobsRepository;
    }

    /* > Methods */

    /// <inheritdoc />
    public async Task<Result> Handle(DeleteJobCommand request, CancellationToken cancellationToken)
    {
        var job = await jobsRepository.GetByIdAsync(request.JobId, cancellationToken);
        if (job == null)
        {
            return Result.Failure(ProcessErrors.Job.NotFound(request.JobId));
        }

        // DeleteAsync reports success as a bool, and false becomes a delete save error carrying
        // the job loaded above and its id.
        if (!await jobsRepository.DeleteAsync(request.JobId, cancellationToken))
        {
            return Result.Failure(
                EntityErrors.SaveError(RepositoryOperations.Delete, job, request.JobId));
        }

        return Result.Success();
    }
}
