namespace Lordaren.InfraElevage.Process.Jobs;

/// <summary>
/// Command to delete a job.
/// </summary>
/// <param name="JobId">The Job identifier.</param>
public sealed record DeleteJobCommand(JobId JobId) : IAppCommand<Result>;
