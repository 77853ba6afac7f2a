/*
 * Drives job types, job type infos, job schedules and jobs through Send, on a fresh database per
 * test. A job type must exist before a schedule or job can name it, and while either names it the
 * type cannot be deleted. A job goes from Waiting to Running when a runner starts it, then to
 * Finished; starting twice, finishing before starting and finishing twice are refused. The list
 * tests build jobs in several states and check which ones each query returns and in what order.
 */
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Primitives;
using Lordaren.Authentication.DTOs;
using Lordaren.InfraElevage.Auth.Users;
using Lordaren.InfraElevage.Process.DTOs;
using Lordaren.InfraElevage.Process.Entities;
using Lordaren.InfraElevage.Process.JobSchedules;
using Lordaren.InfraElevage.Process.Jobs;
using Lordaren.InfraElevage.Process.JobTypeInfos;
using Lordaren.InfraElevage.Process.JobTypes;
using Lordaren.InfraElevage.Process.StrongIds;
using MediatR;
using Microsoft.Extensions.Logging;

namespace Lordaren.InfraElevage.Tests;

/// <summary>The Process jobs through ISender; each test starts with the job type 7 ("Import") put.</summary>
public class ProcessTests : TestHost, IAsyncLifetime
{
    /// <summary>
    /// SomeUser is the acting user for commands that record one; null in its place gives
    /// User.NoUser.
    /// </summary>
    private static readonly JobTypeId Type = new(7);
    private static readonly UserId SomeUser = new(100);

    /// <summary>
    /// Builds a schedule for job type 7 unless another id is given; only the active flag varies,
    /// and the cron fields are fixed, with CronMinute "30" as JobSchedules checks.
    /// </summary>
    private static JobScheduleCreateRequest Schedule(bool active, int jobTypeId = 7) =>
        new(active, jobTypeId, LogLevel.Information, "--full", false, true, "0", "30", "2", "*", "*", "*", "Nightly");

    /// <summary>
    /// Creates a Waiting job with Debug log level for job type 7, recorded under the given user or
    /// SomeUser; a refused create fails here with its error message.
    /// </summary>
    private async Task<JobResponse> NewJob(UserId? user = null)
    {
        var job = await Send(new CreateJobCommand(new JobRequest(Type.Value, (int)LogLevel.Debug, null, false, true), user ?? SomeUser));
        Assert.True(job.IsSuccess, job.Error.Message);
        return job.Value;
    }

    /// <summary>
    /// Asserting the put makes every test fail at once if the job type cannot be put.
    /// </summary>
    public async Task InitializeAsync() =>
        Assert.True((await Send(new PutJobTypeCommand(Type, new JobTypeRequest(1, "Import", "Daily import")))).IsSuccess);

    public Task DisposeAsync() => Task.CompletedTask;

    [Fact]
    public async Task JobTypes()
    {
        // Putting on an existing id replaces every field, the description becoming null.
        var replaced = await Send(new PutJobTypeCommand(Type, new JobTypeRequest(2, "Import v2", null)));
        Assert.Equal(new JobTypeResponse(Type, 2, "Import v2", null), replaced.Value);
        Assert.Equal(replaced.Value, (await Send(new GetJobTypeByIdQuery(Type))).Value);
        // Assert.Single hands back the one listed type for comparison.
        Assert.Equal(replaced.Value, Assert.Single((await Send(new GetJobTypesQuery())).Value));
        Assert.Equal("JobType.NotFound", (await Send(new GetJobTypeByIdQuery(new JobTypeId(99)))).Error.Code);

        // A schedule on the type blocks its deletion; once that schedule is gone a job blocks it
        // too, and only with neither left does the delete succeed.
        var schedule = await Send(new CreateJobScheduleCommand(Schedule(true), SomeUser));
        Assert.Equal("JobType.IsUsed", (await Send(new DeleteJobTypeCommand(Type))).Error.Code);
        Assert.True((await Send(new DeleteJobScheduleCommand(schedule.Value.Id))).IsSuccess);
        var job = await NewJob();
        Assert.Equal("JobType.IsUsed", (await Send(new DeleteJobTypeCommand(Type))).Error.Code);
        Assert.True((await Send(new DeleteJobCommand(job.Id))).IsSuccess);
        Assert.True((await Send(new DeleteJobTypeCommand(Type))).IsSuccess);
        Assert.Empty((await Send(new GetJobTypesQuery())).Value);
    }

    [Fact]
    public async Task JobTypeInfos()
    {
        // Two schedules, one active and one inactive, plus one job; the info expected below
        // carries the type with the counts 1 and 1.
        await Send(new CreateJobScheduleCommand(Schedule(true), SomeUser));
        await Send(new CreateJobScheduleCommand(Schedule(false), SomeUser));
        await NewJob();
        var info = await Send(new GetJobTypeInfoByIdQuery(Type));
        Assert.Equal(new JobTypeInfoResponse(new JobTypeResponse(Type, 1, "Import", "Daily import"), 1, 1), info.Value);
        Assert.Equal(info.Value, Assert.Single((await Send(new GetJobTypeInfosQuery())).Value));
        // Unknown type 99 gives JobTypeInfo.NotFound, a code of its own rather than
        // JobType.NotFound.
        Assert.Equal("JobTypeInfo.NotFound", (await Send(new GetJobTypeInfoByIdQuery(new JobTypeId(99)))).Error.Code);
    }

    [Fact]
    public async Task JobSchedules()
    {
        var on = await Send(new CreateJobScheduleCommand(Schedule(true), SomeUser));
        Assert.Equal("30", on.Value.CronMinute);
        var off = await Send(new CreateJobScheduleCommand(Schedule(false), SomeUser));
        // Schedule creation checks both the job type and the user; neither refused call adds a
        // schedule, since only two are listed next.
        Assert.Equal("JobType.NotFound", (await Send(new CreateJobScheduleCommand(Schedule(true, 99), SomeUser))).Error.Code);
        Assert.Equal("User.NoUser", (await Send(new CreateJobScheduleCommand(Schedule(true), null!))).Error.Code);
        // A null filter lists every schedule; true or false lists only the active or inactive
        // ones.
        Assert.Equal(2, (await Send(new GetJobSchedulesQuery(null))).Value.Count);
        Assert.Equal(on.Value, Assert.Single((await Send(new GetJobSchedulesQuery(true))).Value));
        Assert.Equal(off.Value, Assert.Single((await Send(new GetJobSchedulesQuery(false))).Value));
        Assert.Equal(on.Value, (await Send(new GetJobScheduleByIdQuery(on.Value.Id))).Value);

        // The update request holds no active flag or job type, so the response keeps Active true
        // and job type 7.
        var update = new JobScheduleUpdateRequest(LogLevel.Error, null, true, false, "1", "2", "3", "4", "5", "6", "Changed");
        var updated = await Send(new UpdateJobScheduleCommand(on.Value.Id, update, SomeUser));
        Assert.Equal(new JobScheduleResponse(on.Value.Id, true, Type, LogLevel.Error, null, true, false, "1", "2", "3", "4", "5", "6",
            "Changed"), updated.Value);
        Assert.Equal(updated.Value, (await Send(new GetJobScheduleByIdQuery(on.Value.Id))).Value);
    }

    [Fact]
    public async Task JobScheduleSwitchAndDelete()
    {
        var id = (await Send(new CreateJobScheduleCommand(Schedule(true), SomeUser))).Value.Id;
        // Toggling to the state a schedule is already in is refused with a code naming that state;
        // each real switch returns the schedule with the new flag.
        Assert.Equal("JobSchedule.IsAlreadyActive", (await Send(new ToggleActiveJobScheduleCommand(id, true, SomeUser))).Error.Code);
        Assert.False((await Send(new ToggleActiveJobScheduleCommand(id, false, SomeUser))).Value.Active);
        Assert.Equal("JobSchedule.IsAlreadyInactive", (await Send(new ToggleActiveJobScheduleCommand(id, false, SomeUser))).Error.Code);
        Assert.True((await Send(new ToggleActiveJobScheduleCommand(id, true, SomeUser))).Value.Active);
        Assert.True((await Send(new DeleteJobScheduleCommand(id))).IsSuccess);
        Assert.Equal("JobSchedule.NotFound", (await Send(new GetJobScheduleByIdQuery(id))).Error.Code);
        // Deleting twice: the second finds nothing.
        Assert.Equal("JobSchedule.NotFound", (await Send(new DeleteJobScheduleCommand(id))).Error.Code);
    }

    [Fact]
    public async Task JobLifecycle()
    {
        var job = await NewJob();
        // A new job is Waiting with the requested log level.
        Assert.Equal((Type, LogLevel.Debug, JobStatus.Waiting), (job.JobTypeId, job.LogLevel, job.Status));
        Assert.Equal("JobType.NotFound",
            (await Send(new CreateJobCommand(new JobRequest(99, 0, null, false, false), SomeUser))).Error.Code);
        // Finishing before any start is refused.
        Assert.Equal("Job.NotStarted", (await Send(new FinishJobCommand(job.Id, new JobFinishRequest(0, "ok")))).Error.Code);

        // Starting records the runner id and sets Running; a second start is refused even from
        // another runner.
        var started = await Send(new StartJobCommand(job.Id, new JobRunnerId(3)));
        Assert.Equal((JobStatus.Running, new JobRunnerId(3)), (started.Value.Status, started.Value.StartRunnerId));
        Assert.Equal("Job.AlreadyStarted", (await Send(new StartJobCommand(job.Id, new JobRunnerId(4)))).Error.Code);

        // Finishing stores the result code and message; finishing again is refused.
        var finished = await Send(new FinishJobCommand(job.Id, new JobFinishRequest(2, "partial")));
        Assert.Equal((JobStatus.Finished, 2, "partial"), (finished.Value.Status, finished.Value.JobResultCode, finished.Value.ResultMessage));
        Assert.Equal("Job.AlreadyFinished", (await Send(new FinishJobCommand(job.Id, new JobFinishRequest(0, null)))).Error.Code);
        Assert.Equal(finished.Value, (await Send(new GetJobByIdQuery(job.Id))).Value);
        // The view is the job response plus the job type's name.
        Assert.Equal(new JobViewResponse(finished.Value, "Import"), (await Send(new GetJobViewByIdQuery(job.Id))).Value);

        Assert.True((await Send(new DeleteJobCommand(job.Id))).IsSuccess);
        Assert.Equal("Job.NotFound", (await Send(new GetJobByIdQuery(job.Id))).Error.Code);
        Assert.Equal("Job.NotFound", (await Send(new GetJobViewByIdQuery(job.Id))).Error.Code);
        Assert.Equal("Job.NotFound", (await Send(new DeleteJobCommand(job.Id))).Error.Code);
    }

    [Fact]
    public async Task JobLists()
    {
        // One minute back, so every job made below is after this time; the later query one minute
        // ahead finds none.
        var since = DateTime.Now.AddMinutes(-1);
        var waiting = await NewJob();
        var running = await NewJob();
        var finished = await NewJob();
        var otherRunner = await NewJob();
        await Send(new StartJobCommand(running.Id, new JobRunnerId(1)));
        await Send(new StartJobCommand(finished.Id, new JobRunnerId(1)));
        await Send(new StartJobCommand(otherRunner.Id, new JobRunnerId(2)));
        await Send(new FinishJobCommand(finished.Id, new JobFinishRequest(0, null)));

        // Reduces a list to its ids so order and content are compared as arrays.
        async Task<JobId[]> Ids(IRequest<Result<IReadOnlyCollection<JobResponse>>> query) =>
            (await Send(query)).Value.Select(j => j.Id).ToArray();

        // All jobs come in creation order whatever their state.
        Assert.Equal([waiting.Id, running.Id, finished.Id, otherRunner.Id], await Ids(new GetJobsQuery()));
        Assert.Equal([waiting.Id], await Ids(new GetJobsFromStatusQuery(JobStatus.Waiting, since)));
        // Running jobs of both runners are listed.
        Assert.Equal([running.Id, otherRunner.Id], await Ids(new GetJobsFromStatusQuery(JobStatus.Running, since)));
        Assert.Equal([finished.Id], await Ids(new GetJobsFromStatusQuery(JobStatus.Finished, since)));
        Assert.Empty(await Ids(new GetJobsFromStatusQuery(JobStatus.Waiting, DateTime.Now.AddMinutes(1))));
        // Only runner 1's running job is listed: the finished one, also started by runner 1, is
        // left out, as is runner 2's.
        Assert.Equal([running.Id], await Ids(new GetJobsStaleQuery(new JobRunnerId(1))));
    }

    [Fact]
    public async Task UserRecordedOnJobOrScheduleIsUsed()
    {
        // Creates a user whose login and code are both the given text.
        async Task<UserId> NewUser(string login) =>
            (await Send(new CreateUserCommand(new CreateUserRequest(login, login, "Doe", null, [], Password: "pw")))).Value.Id;

        var onJob = await NewUser("job");
        var onSchedule = await NewUser("schedule");
        var free = await NewUser("free");
        // One user is recorded on a job, another on a schedule; each is refused for deletion while
        // the third, recorded nowhere, is deleted.
        await NewJob(onJob);
        await Send(new CreateJobScheduleCommand(Schedule(true), onSchedule));
        Assert.Equal("User.IsUsed", (await Send(new DeleteUserCommand(onJob))).Error.Code);
        Assert.Equal("User.IsUsed", (await Send(new DeleteUserCommand(onSchedule))).Error.Code);
        Assert.True((await Send(new DeleteUserCommand(free))).IsSuccess);
    }
}
