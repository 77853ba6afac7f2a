/*
 * Loads one job type info by id through the repository and maps it to a response. A missing row
 * becomes a not-found failure keyed by the requested id, not an exception.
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

namespace Lordaren.InfraElevage.Process.JobTypeInfos;

internal class GetJobTypeInfoByIdQueryHandler
    (IJobTypeInfosRepository infosRepository, IMapper mapper)
    : IAppQueryHandler<GetJobTypeInfoByIdQuery, Result<JobTypeInfoResponse>>
{
    public async Task<Result<JobTypeInfoResponse>> Handle(GetJobTypeInfoByIdQuery request, CancellationToken cancellationToken)
    {
        var jobTypeInfo = await infosRepository.GetByIdAsync(request.JobTypeId, cancellationToken);

        // Returning early here keeps a null entity from ever reaching the mapper.
        if (jobTypeInfo is null) return Result.Failure<JobTypeInfoResponse>(ProcessErrors.JobTypeInfo.NotFound(request.JobTypeId));

        var response = mapper.Map<JobTypeInfoResponse>(jobTypeInfo);

        // The mapped response becomes a successful result through an implicit conversion to the
        // declared return type.
        return response;
    }
}
