/*
 * Answers GetJobsFromStatusQuery by passing Status and From straight to the repository, which does
 * all the filtering. Each returned entity is then mapped to a JobResponse.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Primitives;
using GallaTor.Mapping;
using Lordaren.InfraElevage.Process.DTOs;
using Lordaren.InfraElevage.Process.Repositories;

namespace Lordaren.InfraElevage.Process.Jobs;
internal class GetJobsFromStatusQueryHandler : IAppQueryHandler<GetJobsFromStatusQuery, Result<IReadOnlyCollection<JobResponse>>>
{
    private IJobsRepository _jobsRepository;
    private IMapper _mapper;
    public GetJobsFromStatusQueryHandler(IJobsRepository jobsRepository, IMapper mapper)
    {
        _jobsRepository = jobsRepository;
        _mapper = mapper;
    }
    public async Task<Result<IReadOnlyCollection<JobResponse>>> Handle(GetJobsFromStatusQuery request,
                                                          CancellationToken cancellationToken)
    {
        var entities = await _jobsRepository.GetAllFromStatusAsync(request.Status, request.From, cancellationToken);
        var list = _mapper.MapList<JobResponse>(entities);
        // This handler has no failure branch. The mapped list is wrapped by AsReadOnly, so callers
        // get it without the means to add or remove items.
        return Result.Create(list.AsReadOnly());
    }
}
