/*
 * Reads all job types, maps them to responses and wraps them as a read-only collection. The
 * handler itself has no failure branch: whatever the repository returns is mapped and handed to
 * Result.Create.
 */
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using GallaTor.Mapping;
using Lordaren.InfraElevage.Process.DTOs;
using Lordaren.InfraElevage.Process.Entities;
using Lordaren.InfraElevage.Process.Repositories;
using MediatR;

namespace Lordaren.InfraElevage.Process.JobTypes;

internal class GetJobTypesQueryHandler
    (IJobTypesRepository jobTypesRepository, IMapper mapper)
    : IRequestHandler<GetJobTypesQuery, Result<IReadOnlyCollection<JobTypeResponse>>>
{
    public async Task<Result<IReadOnlyCollection<JobTypeResponse>>> Handle(GetJobTypesQuery request, CancellationToken cancellationToken)
    {
        var jobTypes = await jobTypesRepository.GetAllAsync(cancellationToken);

        var response = mapper.MapList<JobTypeResponse>(jobTypes).AsReadOnly();

        return Result.Create<IReadOnlyCollection<JobTypeResponse>>(response);
    }
}
