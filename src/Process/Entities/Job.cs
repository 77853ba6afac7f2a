using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Entities;
using Lordaren.InfraElevage.Process.StrongIds;
using Microsoft.Extensions.Logging;

namespace Lordaren.InfraElevage.Process.Entities;

/// <summary>Where a job stands, as follows from its start and end times.</summary>
public enum JobStatus
{
    /// <summary>Not started yet.</summary>
    Waiting,

    /// <summary>Started, not finished.</summary>
    Running,

    /// <summary>Finished, whatever its result.</summary>
    Finished,
}

/// <summary>One run of a job type, asked for by a user, then started by a runner and finished with a result.</summary>
public sealed class Job : Entity<JobId>
{
    private Job() { }

    public JobTypeId JobTypeId { get; private set; } = null!;

    /// <summary>The user who asked for the job.</summary>
    public UserId UserId { get; private set; } = null!;

    public LogLevel LogLevel { get; private set; }

    public string? Options { get; private set; }

    public bool MailIfSuccess { get; private set; }

    public bool MailIfFailure { get; private set; }

    public DateTime CreationTime { get; private set; }

    public DateTime? StartTime { get; private set; }

    public JobRunnerId? StartRunnerId { get; private set; }

    public DateTime? EndTime { get; private set; }

    public int? JobResultCode { get; private set; }

    public string? ResultMessage { get; private set; }

    public JobStatus Status => StartTime is null ? JobStatus.Waiting : EndTime is null ? JobStatus.Running : JobStatus.Finished;

    public static Job Create(JobTypeId jobTypeId, UserId userId, LogLevel logLevel, string? options, bool mailIfSuccess,
        bool mailIfFailure) =>
        new()
        {
            JobTypeId = jobTypeId, UserId = userId, LogLevel = logLevel, Options = options, MailIfSuccess = mailIfSuccess,
            MailIfFailure = mailIfFailure, CreationTime = DateTime.Now,
        };

    public void Start(JobRunnerId runnerId) => (StartTime, StartRunnerId) = (DateTime.Now, runnerId);

    public void Finish(int jobResultCode, string? resultMessage) =>
        (EndTime, JobResultCode, ResultMessage) = (DateTime.Now, jobResultCode, resultMessage);
}

/// <summary>The read model of one job: the job with its job type's name.</summary>
public sealed record JobView(Job Job, string JobTypeName);
