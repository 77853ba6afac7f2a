namespace Lordaren.InfraElevage.Process.JobSchedules;

/// <summary>
/// Represents the command to update an existing <see cref="JobSchedule"/> .
/// </summary>
/// <param name="Id">The JobSchedule unique identifier.</param>
/// <param name="Data">The data for the updated JobSchedule.</param>
/// <param name="UserId">The unique identifier of the user performing the update.</param>
public sealed record UpdateJobScheduleCommand(
    JobScheduleId Id,
    JobScheduleUpdateRequest Data,
    UserId UserId)
    : IAppCommand<Result<JobScheduleResponse>>;
