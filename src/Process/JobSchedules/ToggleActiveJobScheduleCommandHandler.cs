/*
 * Switches a job schedule between active and inactive for a user and returns the saved schedule as
 * a response. Handle checks for a user id and loads the schedule through the repository. It calls
 * Activate or Deactivate only when the state actually changes, then saves with
 * UpdateGetEntityAsync and maps the entity the repository returns. Each failed check returns a
 * failure result and stops before anything is saved.
 */
namespace Lordaren.InfraElevage.Process.JobSchedules;

internal class ToggleActiveJobScheduleCommandHandler
    : IAppCommandHandler<ToggleActiveJobScheduleCommand, Result<JobScheduleResponse>>
{
    private readonly IJobSchedulesRepository jobSchedulesRepository;
    private readonly IMapper mapper;

    /* > Constructors */

    public ToggleActiveJobScheduleCommandHandler(IJobSchedulesRepository jobSchedulesRepository, IMapper mapper)
    {
        this.jobSchedulesRepository = jobSchedulesRepository;
        this.mapper = mapper;
    }

    /* > Methods */

    /// <inheritdoc />
    public async Task<Result<JobScheduleResponse>> Handle(ToggleActiveJobScheduleCommand request,
        CancellationToken cancellationToken)
    {
        if (request.UserId == null)
        {
            return Result.Failure<JobScheduleResponse>(AuthErrors.User.NoUser());
        }

        var jobSchedule = await jobSchedulesRepository.GetByIdAsync(request.Id, cancellationToken);
        if (jobSchedule == null)
        {
            return Result.Failure<JobScheduleResponse>(ProcessErrors.JobSchedule.NotFound(request.Id));
        }

        // request.Active is the wanted state, not a toggle flag. Asking for the state the schedule
        // already has is a failure: for example, Active=false on an inactive schedule returns
        // IsAlreadyInactive and writes nothing.
        if (request.Active)
        {
            if (jobSchedule.Active)
            {
                return Result.Failure<JobScheduleResponse>(ProcessErrors.JobSchedule.IsAlreadyActive(request.Id));
            }
            else
            {
                jobSchedule.Activate();
            }
        }
        else
        {
            if (!jobSchedule.Active)
            {
                return Result.Failure<JobScheduleResponse>(ProcessErrors.JobSchedule.IsAlreadyInactive(request.Id));
            }
            else
            {
                jobSchedule.Deactivate();
            }
        }

        var updatedJobSchedule =
            await jobSchedulesRepository.UpdateGetEntityAsync(jobSchedule, request.UserId, cancellationToken);
        if (updatedJobSchedule == null)
        {
            return Result.Failure<JobScheduleResponse>(
                EntityErrors.SaveError(RepositoryOperations.Update, jobSchedule, request.Id));
        }

        return mapper.Map<JobScheduleResponse>(updatedJobSchedule);
    }
}
