/*
 * Answers GetJobByIdQuery by loading the job through the jobs repository and mapping the entity to
 * a JobResponse.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Primitives;
using GallaTor.Mapping;
using Lordaren.InfraElevage.Process.DTOs;
using Lordaren.InfraElevage.Process.Errors;
using Lordaren.InfraElevage.Process.Repositories;

namespace Lordaren.InfraElevage.Process.Jobs;
internal class GetJobByIdQueryHandler : IAppQueryHandler<GetJobByIdQuery, Result<JobResponse>>
{
    private IJobsRepository _jobsRepository;
    private IMapper _mapper;
    public GetJobByIdQueryHandler(IJobsRepository jobsRepository, IMapper mapper)
    {
        _jobsRepository = jobsRepository;
        _mapper = mapper;
    }

    public async Task<Result<JobResponse>> Handle(GetJobByIdQuery request,
                                                  CancellationToken cancellationToken)
    {
        var entity = await _jobsRepository.GetByIdAsync(request.JobId, cancellationToken);
        // A null lookup becomes a NotFound failure built from the requested id, because there is
        // no entity to take an id from. Otherwise the mapped response is returned as the success
        // value.
        return entity is null
            ? Result.Failure<JobResponse>(ProcessErrors.Job.NotFound(request.JobId))
            : _mapper.Map<JobResponse>(entity);
    }
}
