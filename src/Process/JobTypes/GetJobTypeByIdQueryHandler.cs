/*
 * Fetches a single job type by id and maps it to a response. A missing entity becomes a not-found
 * failure keyed by the requested id.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using GallaTor.Mapping;
using Lordaren.InfraElevage.Process.DTOs;
using Lordaren.InfraElevage.Process.Entities;
using Lordaren.InfraElevage.Process.Errors;
using Lordaren.InfraElevage.Process.Repositories;

namespace Lordaren.InfraElevage.Process.JobTypes;

internal class GetJobTypeByIdQueryHandler
    (IJobTypesRepository jobTypesRepository, IMapper mapper)
    : IAppQueryHandler<GetJobTypeByIdQuery, Result<JobTypeResponse>>
{
    public async Task<Result<JobTypeResponse>> Handle(GetJobTypeByIdQuery request, CancellationToken cancellationToken)
    {
        var jobType = await jobTypesRepository.GetByIdAsync(request.JobTypeId, cancellationToken);

        // This check keeps a null entity from ever reaching the mapper.
        if (jobType is null) return Result.Failure<JobTypeResponse>(ProcessErrors.JobType.NotFound(request.JobTypeId));

        var response = mapper.Map<JobTypeResponse>(jobType);

        // The mapped response becomes a successful result through an implicit conversion on
        // return.
        return response;
    }
}
