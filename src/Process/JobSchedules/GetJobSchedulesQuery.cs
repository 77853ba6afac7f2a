/*
 * Lists job schedule lines, optionally filtered on their active flag, and maps them to responses.
 * The query is a plain MediatR request handled by a matching IRequestHandler.
 */
using Lordaren.InfraElevage.Process.DTOs;
using Lordaren.InfraElevage.Process.Repositories;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using GallaTor.Mapping;

using MediatR;

namespace Lordaren.InfraElevage.Process.JobSchedules;

public record GetJobSchedulesQuery(bool? Active) : IRequest<Result<IReadOnlyCollection<JobScheduleResponse>>>;

internal class GetJobSchedulesQueryHandler : IRequestHandler<GetJobSchedulesQuery, Result<IReadOnlyCollection<JobScheduleResponse>>>
{
    private IJobSchedulesRepository _jobSchedulesRepository;
    private IMapper _mapper;

    public GetJobSchedulesQueryHandler(
        IJobSchedulesRepository jobSchedulesRepository,
        IMapper mapper)
    {
        _jobSchedulesRepository = jobSchedulesRepository;
        _mapper = mapper;
    }

    public async Task<Result<IReadOnlyCollection<JobScheduleResponse>>> Handle(
        GetJobSchedulesQuery request,
        CancellationToken cancellationToken
        )
    {
        IReadOnlyCollection<Entities.JobSchedule> jobSchedules;

        // A null Active returns every line, while true or false restricts the list to matching
        // lines; for example, Active = false gives only inactive schedules.
        if (request.Active.HasValue)
            jobSchedules = await _jobSchedulesRepository.GetAllByActiveAsync(request.Active.Value, cancellationToken);
        else
            jobSchedules = await _jobSchedulesRepository.GetAllAsync(cancellationToken);

        // The mapped list is exposed through a read-only wrapper inside the Result.
        var response = _mapper.MapList<JobScheduleResponse>(jobSchedules);
        return Result.Create<IReadOnlyCollection<JobScheduleResponse>>(response.AsReadOnly());
    }
}
