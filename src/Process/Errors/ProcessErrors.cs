/*
 * Factories of the Process errors. Each builds a new Error whose code joins the entity name and
 * the case with a dot, and whose message names the id by its number. Start and end times are
 * printed in the round-trip "O" format.
 */
using GallaTor.Domain.Primitives;
using Lordaren.InfraElevage.Process.StrongIds;

namespace Lordaren.InfraElevage.Process.Errors;

public static class ProcessErrors
{
    public static class Job
    {
        public static Error NotFound(JobId id) => new("Job.NotFound", $"No job has the id {id.Value}.");

        public static Error NotStarted(JobId id) => new("Job.NotStarted", $"The job {id.Value} has not started.");

        public static Error AlreadyStarted(JobId id, DateTime startTime) =>
            new("Job.AlreadyStarted", $"The job {id.Value} started at {startTime:O}.");

        public static Error AlreadyFinished(JobId id, DateTime endTime) =>
            new("Job.AlreadyFinished", $"The job {id.Value} finished at {endTime:O}.");
    }

    public static class JobSchedule
    {
        public static Error NotFound(JobScheduleId id) => new("JobSchedule.NotFound", $"No job schedule has the id {id.Value}.");

        public static Error IsAlreadyActive(JobScheduleId id) =>
            new("JobSchedule.IsAlreadyActive", $"The job schedule {id.Value} is already active.");

        public static Error IsAlreadyInactive(JobScheduleId id) =>
            new("JobSchedule.IsAlreadyInactive", $"The job schedule {id.Value} is already inactive.");
    }

    public static class JobType
    {
        public static Error NotFound(JobTypeId id) => new("JobType.NotFound", $"No job type has the id {id.Value}.");

        /// <summary>
        /// The code is "JobType.IsUsed", shorter than the method's name.
        /// </summary>
        public static Error IsUsedCantDelete(JobTypeId id) => new("JobType.IsUsed", $"The job type {id.Value} is used.");
    }

    public static class JobTypeInfo
    {
        /// <summary>
        /// It has its own code, distinct from the JobType.NotFound code for the entity.
        /// </summary>
        public static Error NotFound(JobTypeId id) => new("JobTypeInfo.NotFound", $"No job type info has the id {id.Value}.");
    }
}
