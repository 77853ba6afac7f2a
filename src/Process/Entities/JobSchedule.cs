/*
 * A job schedule entity holds a job type, the settings each job it creates gets, and six cron
 * fields kept as plain strings. Create sets the type, the active flag and the description
 * directly. It sends the rest through UpdateJob and UpdateCron, the same methods later edits use,
 * so a new schedule and an edited one get those fields the same way. Nothing here checks the cron
 * strings or the type.
 */
using GallaTor.Domain.Entities;
using Lordaren.InfraElevage.Process.StrongIds;
using Microsoft.Extensions.Logging;

namespace Lordaren.InfraElevage.Process.Entities;

/// <summary>When (a six-part cron: second to day of week) and with which settings a job of one type is created.</summary>
public sealed class JobSchedule : Entity<JobScheduleId>
{
    private JobSchedule() { }

    public bool Active { get; private set; }

    public JobTypeId JobTypeId { get; private set; } = null!;

    public LogLevel LogLevel { get; private set; }

    public string? Options { get; private set; }

    public bool MailIfSuccess { get; private set; }

    public bool MailIfFailure { get; private set; }

    public string CronSecond { get; private set; } = null!;

    public string CronMinute { get; private set; } = null!;

    public string CronHour { get; private set; } = null!;

    public string CronDayOfMonth { get; private set; } = null!;

    public string CronMonth { get; private set; } = null!;

    public string CronDayOfWeek { get; private set; } = null!;

    public string? Description { get; private set; }

    public static JobSchedule Create(bool active, JobTypeId jobTypeId, LogLevel logLevel, string? options, bool mailIfSuccess,
        bool mailIfFailure, string cronSecond, string cronMinute, string cronHour, string cronDayOfMonth, string cronMonth,
        string cronDayOfWeek, string? description)
    {
        // Id is left unset; unlike JobType.Create, no id is taken from the caller.
        var schedule = new JobSchedule { Active = active, JobTypeId = jobTypeId, Description = description };
        schedule.UpdateJob(logLevel, options, mailIfSuccess, mailIfFailure);
        schedule.UpdateCron(cronSecond, cronMinute, cronHour, cronDayOfMonth, cronMonth, cronDayOfWeek);
        return schedule;
    }

    /// <summary>
    /// Replaces all four job settings together, so a null options value clears the stored one.
    /// </summary>
    public void UpdateJob(LogLevel logLevel, string? options, bool mailIfSuccess, bool mailIfFailure) =>
        (LogLevel, Options, MailIfSuccess, MailIfFailure) = (logLevel, options, mailIfSuccess, mailIfFailure);

    public void UpdateDescription(string? description) => Description = description;

    /// <summary>
    /// Each part is stored as given, with no parse or check.
    /// </summary>
    public void UpdateCron(string cronSecond, string cronMinute, string cronHour, string cronDayOfMonth, string cronMonth,
        string cronDayOfWeek) =>
        (CronSecond, CronMinute, CronHour, CronDayOfMonth, CronMonth, CronDayOfWeek) =
        (cronSecond, cronMinute, cronHour, cronDayOfMonth, cronMonth, cronDayOfWeek);

    /// <summary>
    /// Sets the flag even when it is already set, with no check here; Deactivate works the same
    /// way.
    /// </summary>
    public void Activate() => Active = true;

    public void Deactivate() => Active = false;
}
