/*
 * Creates a job of an existing job type for a user and returns it as a response. Handle wraps the
 * raw type id from the request in a JobTypeId and confirms the user id and that the job type
 * exists. It then builds the entity with Job.Create, inserts it and maps the entity the repository
 * hands back.
 */
namespace Lordaren.InfraElevage.Process.Jobs;

/// <summary>
/// Handles the <see cref="CreateJobCommand"/> request.
/// </summary>
internal class CreateJobCommandHandler : IAppCommandHandler<CreateJobCommand, Result<JobResponse>>
{
    private readonly IJobsRepository jobsRepository;
    private readonly IJobTypesRepository jobTypesRepository;
    private readonly IMapper mapper;

    /* > Constructors */

    public CreateJobCommandHandler(IJobsRepository jobsRepository, IJobTypesRepository jobTypesRepository,
        IMapper mapper)
    {
        this.jobsRepository = jobsRepository;
        this.jobTypesRepository = jobTypesRepository;
        this.mapper = mapper;
    }

    /* > Methods */

    /// <inheritdoc />
    public async Task<Result<JobResponse>> Handle(CreateJobCommand request, CancellationToken cancellationToken)
    {
        var rq = request.Data; // The request data to create the Job.
        var jtId = new JobTypeId(rq.JobTypeId);

        if (request.UserId == null)
        {
            return Result.Failure<JobResponse>(AuthErrors.User.NoUser());
        }

        var jobType = await jobTypesRepository.GetByIdAsync(jtId, cancellationToken);
        // The job type must exist before a job can reference it; otherwise NotFound names the
        // requested type id and nothing is inserted.
        if (jobType == null)
        {
            return Result.Failure<JobResponse>(ProcessErrors.JobType.NotFound(jtId));
        }

        // Create a new Job.
        var newJob = Job.Create(jtId, request.UserId, (LogLevel)rq.LogLevel, rq.Options, rq.MailIfSuccess,
            rq.MailIfFailure);

        // Insert the Job in the database.
        var savedJob = await jobsRepository.InsertGetEntityAsync(newJob, cancellationToken);
        // A null result from the insert becomes an insert save error built from newJob alone, with
        // no id argument, unlike the update and delete paths.
        if (savedJob == null)
        {
            return Result.Failure<JobResponse>(
                EntityErrors.SaveError(RepositoryOperations.Insert, newJob));
        }

        return Result.Success(mapper.Map<JobResponse>(savedJob));
    }
}
