/*
 * Answers GetJobsStaleQuery by asking the jobs repository for the stale jobs of the given runner
 * and mapping them to JobResponse items. What counts as stale is decided entirely inside
 * GetAllStaleJobsAsync.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Primitives;
using GallaTor.Mapping;
using Lordaren.InfraElevage.Process.DTOs;
using Lordaren.InfraElevage.Process.Repositories;

namespace Lordaren.InfraElevage.Process.Jobs;
internal class GetJobsStaleQueryHandler : IAppQueryHandler<GetJobsStaleQuery, Result<IReadOnlyCollection<JobResponse>>>
{
    private IJobsRepository _jobsRepository;
    private IMapper _mapper;
    public GetJobsStaleQueryHandler(IJobsRepository jobsRepository, IMapper mapper)
    {
        _jobsRepository = jobsRepository;
        _mapper = mapper;
    }
    public async Task<Result<IReadOnlyCollection<JobResponse>>> Handle(GetJobsStaleQuery request,
                                                          CancellationToken cancellationToken)
    {
        var entities = await _jobsRepository.GetAllStaleJobsAsync(request.RunnerId, cancellationToken);
        var list = _mapper.MapList<JobResponse>(entities);
        // The result is returned as a read-only success with no failure branch, however many jobs
        // matched.
        return Result.Create(list.AsReadOnly());
    }
}
