/*
 * Answers GetJobsQuery by fetching all jobs from the repository with no filter and mapping them to
 * JobResponse items. Unlike the status and stale handlers, it passes nothing from the request,
 * because the request carries no data.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Primitives;
using GallaTor.Mapping;
using Lordaren.InfraElevage.Process.DTOs;
using Lordaren.InfraElevage.Process.Repositories;

namespace Lordaren.InfraElevage.Process.Jobs;
internal class GetJobsQueryHandler : IAppQueryHandler<GetJobsQuery, Result<IReadOnlyCollection<JobResponse>>>
{
    private IJobsRepository _jobsRepository;
    private IMapper _mapper;
    public GetJobsQueryHandler(IJobsRepository jobsRepository, IMapper mapper)
    {
        _jobsRepository = jobsRepository;
        _mapper = mapper;
    }

    public async Task<Result<IReadOnlyCollection<JobResponse>>> Handle(GetJobsQuery request,
                                                          CancellationToken cancellationToken)
    {
        var entities = await _jobsRepository.GetAllAsync(cancellationToken);
        var list = _mapper.MapList<JobResponse>(entities);
        // There is no failure branch; the mapped list goes back as a read-only view inside a
        // success result.
        return Result.Create(list.AsReadOnly());
    }
}
