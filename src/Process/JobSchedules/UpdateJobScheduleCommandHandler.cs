/*
 * Applies an edit to an existing job schedule and returns the saved result as a response. After
 * checking the user id and loading the schedule by id, Handle changes the loaded entity in place
 * through three domain methods. It then persists the entity once with UpdateGetEntityAsync,
 * passing the user id, and maps whatever the repository returns.
 */
namespace Lordaren.InfraElevage.Process.JobSchedules;

/// <summary>
/// Handles the <see cref="UpdateJobScheduleCommand"/> command.
/// </summary>
internal class UpdateJobScheduleCommandHandler
    : IAppCommandHandler<UpdateJobScheduleCommand, Result<JobScheduleResponse>>
{
    private readonly IJobSchedulesRepository jobSchedulesRepository;
    private readonly IMapper mapper;

    /* > Constructors */

    public UpdateJobScheduleCommandHandler(IJobSchedulesRepository jobSchedulesRepository, IMapper mapper)
    {
        this.jobSchedulesRepository = jobSchedulesRepository;
        this.mapper = mapper;
    }

    /* > Methods */

    /// <inheritdoc />
    public async Task<Result<JobScheduleResponse>> Handle(UpdateJobScheduleCommand request,
        CancellationToken cancellationToken)
    {
        var data = request.Data;
        if (request.UserId == null)
        {
            return Result.Failure<JobScheduleResponse>(AuthErrors.User.NoUser());
        }

        var jobSchedule = await jobSchedulesRepository.GetByIdAsync(request.Id, cancellationToken);
        if (jobSchedule == null)
        {
            return Result.Failure<JobScheduleResponse>(ProcessErrors.JobSchedule.NotFound(request.Id));
        }

        // These three calls only change the loaded entity, and nothing is written until the single
        // save below. The cron is passed as six separate fields, in the order second, minute,
        // hour, day of month, month and day of week.
        jobSchedule.UpdateJob(data.LogLevel, data.Options, data.MailIfSuccess, data.MailIfFailure);
        jobSchedule.UpdateDescription(data.Description);
        jobSchedule.UpdateCron(data.CronSecond, data.CronMinute, data.CronHour,
            data.CronDayOfMonth, data.CronMonth, data.CronDayOfWeek);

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
