/*
 * Answers GetJobViewByIdQuery by reading from the job views repository, not the jobs repository,
 * and mapping the entity to a JobViewResponse.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Primitives;
using GallaTor.Mapping;
using Lordaren.InfraElevage.Process.DTOs;
using Lordaren.InfraElevage.Process.Errors;
using Lordaren.InfraElevage.Process.Repositories;

namespace Lordaren.InfraElevage.Process.Jobs;
internal class GetJobViewByIdQueryHandler : IAppQueryHandler<GetJobViewByIdQuery, Result<JobViewResponse>>
{
    private IJobViewsRepository _jobViewsRepository;
    private IMapper _mapper;
    public GetJobViewByIdQueryHandler(IJobViewsRepository jobViewsRepository, IMapper mapper)
    {
        _jobViewsRepository = jobViewsRepository;
        _mapper = mapper;
    }

    public async Task<Result<JobViewResponse>> Handle(GetJobViewByIdQuery request,
                                                  CancellationToken cancellationToken)
    {
        var entity = await _jobViewsRepository.GetByIdAsync(request.JobId, cancellationToken);
        // A missing view reports the same Job NotFound error as a missing job, keyed by the
        // requested JobId. A found entity is mapped and returned as success.
        return entity is null
            ? Result.Failure<JobViewResponse>(ProcessErrors.Job.NotFound(request.JobId))
            : _mapper.Map<JobViewResponse>(entity);
    }
}
