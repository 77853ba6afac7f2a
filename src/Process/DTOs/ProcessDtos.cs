/*
 * Request and response shapes of the Process feature, for job types, schedules and jobs. Requests
 * carry plain ints where the entities hold strong ids. Responses carry the strong ids and the
 * fields of Job, JobSchedule, JobType and the read models JobView and JobTypeInfo under the same
 * names.
 */
using GallaTor.Domain.Authorization.StrongIds;
using Lordaren.InfraElevage.Process.Entities;
using Lordaren.InfraElevage.Process.StrongIds;
using Microsoft.Extensions.Logging;

namespace Lordaren.InfraElevage.Process.DTOs;

public sealed record JobTypeRequest(int Priority, string Name, string? Description);

public sealed record JobTypeResponse(JobTypeId Id, int Priority, string Name, string? Description);

public sealed record JobTypeInfoResponse(JobTypeResponse JobType, int ActiveScheduleCount, int JobCount);

/// <summary>
/// The six cron strings are handed on as given, and JobSchedule stores them unchecked.
/// </summary>
public sealed record JobScheduleCreateRequest(bool Active, int JobTypeId, LogLevel LogLevel, string? Options, bool MailIfSuccess,
    bool MailIfFailure, string CronSecond, string CronMinute, string CronHour, string CronDayOfMonth, string CronMonth,
    string CronDayOfWeek, string? Description);

/// <summary>
/// Unlike the create request, it carries neither Active nor JobTypeId, so it cannot change a
/// schedule's type or its active flag.
/// </summary>
public sealed record JobScheduleUpdateRequest(LogLevel LogLevel, string? Options, bool MailIfSuccess, bool MailIfFailure,
    string CronSecond, string CronMinute, string CronHour, string CronDayOfMonth, string CronMonth, string CronDayOfWeek,
    string? Description);

public sealed record JobScheduleResponse(JobScheduleId Id, bool Active, JobTypeId JobTypeId, LogLevel LogLevel, string? Options,
    bool MailIfSuccess, bool MailIfFailure, string CronSecond, string CronMinute, string CronHour, string CronDayOfMonth,
    string CronMonth, string CronDayOfWeek, string? Description);

/// <summary>A job to create; <see cref="LogLevel"/> is a <see cref="Microsoft.Extensions.Logging.LogLevel"/> as a number.</summary>
public sealed record JobRequest(int JobTypeId, int LogLevel, string? Options, bool MailIfSuccess, bool MailIfFailure);

/// <summary>
/// The same two values Job.Finish takes; Finish stamps the end time itself.
/// </summary>
public sealed record JobFinishRequest(int JobResultCode, string? ResultMessage);

/// <summary>
/// Status is not stored: it mirrors Job.Status, which is worked out from StartTime and EndTime.
/// </summary>
public sealed record JobResponse(JobId Id, JobTypeId JobTypeId, UserId UserId, LogLevel LogLevel, string? Options,
    bool MailIfSuccess, bool MailIfFailure, DateTime CreationTime, DateTime? StartTime, JobRunnerId? StartRunnerId,
    DateTime? EndTime, int? JobResultCode, string? ResultMessage, JobStatus Status);

public sealed record JobViewResponse(JobResponse Job, string JobTypeName);
