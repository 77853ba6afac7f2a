namespace Lordaren.InfraElevage.Process.Jobs;

/// <summary>
/// Represents the command to finish a <see cref="Job"/> .
/// </summary>
/// <param name="JobId">The Job unique identifier.</param>
/// <param name="Data">The data to finish the Job.</param>
public sealed record FinishJobCommand(JobId JobId, JobFinishRequest Data)
    : IAppCommand<Result<JobResponse>>;
