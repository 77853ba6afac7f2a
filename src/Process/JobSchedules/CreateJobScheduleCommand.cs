/*
 * Handles a command that creates a job schedule line on behalf of a user. The handler checks that
 * a user is given and that the referenced job type exists. It then builds the entity through
 * JobSchedule.Create from the request fields, inserts it with the user id, and maps the stored
 * entity to a response. Each failed step returns a failure result instead of throwing, so callers
 * read the outcome from the Result.
 */
using Lordaren.Authentication.Errors;
using Lordaren.InfraElevage.Process.DTOs;
using Lordaren.InfraElevage.Process.Entities;
using Lordaren.InfraElevage.Process.Errors;
using Lordaren.InfraElevage.Process.Repositories;
using Lordaren.InfraElevage.Process.StrongIds;
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using GallaTor.Mapping;

namespace Lordaren.InfraElevage.Process.JobSchedules;

/// <summary>
/// Création d'une ligne de planification de job
/// </summary>
/// <param name="Data">Ligne de création</param>
public sealed record CreateJobScheduleCommand(
    JobScheduleCreateRequest Data,
    UserId UserId) : IAppCommand<Result<JobScheduleResponse>>;

internal class CreateJobScheduleCommandHandler : IAppCommandHandler<CreateJobScheduleCommand, Result<JobScheduleResponse>>
{
    private IJobSchedulesRepository _jobSchedulesRepository;
    private IJobTypesRepository _jobTypesRepository;
    private IMapper _mapper;

    public CreateJobScheduleCommandHandler(
        IJobSchedulesRepository jobSchedulesRepository,
        IJobTypesRepository jobTypesRepository, 
        IMapper mapper)
    {
        _jobSchedulesRepository = jobSchedulesRepository;
        _jobTypesRepository = jobTypesRepository;
        _mapper = mapper;
    }

    public async Task<Result<JobScheduleResponse>> Handle(
    CreateJobScheduleCommand request,
    CancellationToken cancellationToken)
    {
        var rq = request.Data;
        // The strong id is built up front because both the existence check and JobSchedule.Create
        // take it.
        JobTypeId jtId = new(rq.JobTypeId);

        // The user check comes before any repository call, so a request without a user returns
        // NoUser without touching storage.
        if (request.UserId is null)
            return Result.Failure<JobScheduleResponse>(AuthErrors.User.NoUser());

        JobType? jt = await _jobTypesRepository.GetByIdAsync(jtId, cancellationToken);
        // The job type must exist before the schedule is built; an unknown id stops here with
        // NotFound carrying that id.
        if (jt is null) return Result.Failure<JobScheduleResponse>(ProcessErrors.JobType.NotFound(jtId));


        JobSchedule newJobSchedule = JobSchedule.Create(
            rq.Active,
            jtId,
            rq.LogLevel,
            rq.Options,
            rq.MailIfSuccess,
            rq.MailIfFailure,
            rq.CronSecond,
            rq.CronMinute,
            rq.CronHour,
            rq.CronDayOfMonth,
            rq.CronMonth,
            rq.CronDayOfWeek,
            rq.Description);

        // The user id goes to the insert along with the entity, and a null return is treated as a
        // failed insert.
        JobSchedule? saved = await _jobSchedulesRepository.InsertGetEntityAsync(newJobSchedule, request.UserId, cancellationToken);
        if (saved is null) return Result.Failure<JobScheduleResponse>(EntityErrors.SaveError(RepositoryOperations.Insert, newJobSchedule));

        // Maps the entity returned by the insert rather than the one built above, so the response
        // reflects what the repository handed back.
        var response = _mapper.Map<JobScheduleResponse>(saved);

        return Result.Success(response);
    }
}
