/*
 * Answers a query for one job schedule line by id. The repository lookup either yields NotFound
 * for an unknown id or returns an entity, which the mapper turns into a response.
 */
using Lordaren.InfraElevage.Process.DTOs;
using Lordaren.InfraElevage.Process.Errors;
using Lordaren.InfraElevage.Process.Repositories;
using Lordaren.InfraElevage.Process.StrongIds;
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using GallaTor.Mapping;

namespace Lordaren.InfraElevage.Process.JobSchedules;

/// <summary>
/// Demande d'une ligne de planification de job à partir d'un identifiant
/// </summary>
/// <param name="Id">Identifiant demandé</param>
public sealed record GetJobScheduleByIdQuery(
    JobScheduleId Id) : IAppQuery<Result<JobScheduleResponse>>;

internal class GetJobScheduleByIdQueryHandler : IAppQueryHandler<GetJobScheduleByIdQuery, Result<JobScheduleResponse>>
{
    private IJobSchedulesRepository _jobSchedulesRepository;
    private IMapper _mapper;

    public GetJobScheduleByIdQueryHandler(
        IJobSchedulesRepository jobSchedulesRepository,
        IMapper mapper)
    {
        _jobSchedulesRepository = jobSchedulesRepository;
        _mapper = mapper;
    }

    public async Task<Result<JobScheduleResponse>> Handle(
    GetJobScheduleByIdQuery request,
    CancellationToken cancellationToken)
    {
        var jobSchedule = await _jobSchedulesRepository.GetByIdAsync(request.Id, cancellationToken);
        // A null entity means no line has this id, and the failure carries the requested id back
        // to the caller.
        if (jobSchedule is null) return Result.Failure<JobScheduleResponse>(ProcessErrors.JobSchedule.NotFound(request.Id));

        JobScheduleResponse response = _mapper.Map<JobScheduleResponse>(jobSchedule);
        // The bare response is returned where a Result is expected, so it goes through the Result
        // type's implicit conversion from its value.
        return response;
    }
}
