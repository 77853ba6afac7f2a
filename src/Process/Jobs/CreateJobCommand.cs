namespace Lordaren.InfraElevage.Process.Jobs;

/// <summary>
/// Represents the command to create a new <see cref="Job"/> instance.
/// </summary>
/// <param name="Data">The Job data.</param>
/// <param name="UserId">The unique identifier of the user performing the creation.</param>
public sealed record CreateJobCommand(JobRequest Data, UserId UserId) : IAppCommand<Result<JobResponse>>;
