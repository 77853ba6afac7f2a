using GallaTor.Domain.Entities;
using Lordaren.InfraElevage.Process.StrongIds;

namespace Lordaren.InfraElevage.Process.Entities;

/// <summary>A kind of job a runner knows how to execute, numbered by its caller.</summary>
public sealed class JobType : Entity<JobTypeId>
{
    private JobType() { }

    public int Priority { get; private set; }

    public string Name { get; private set; } = null!;

    public string? Description { get; private set; }

    public static JobType Create(JobTypeId id, int priority, string name, string? description) =>
        new() { Id = id, Priority = priority, Name = name, Description = description };
}

/// <summary>The read model of one job type: the type with how many active schedules and jobs use it.</summary>
public sealed record JobTypeInfo(JobType JobType, int ActiveScheduleCount, int JobCount);
