/*
 * Returns every job type info as a list of responses. The handler loads all entries from the
 * repository with no filter, maps them, and wraps them read-only in a Result.
 */
using Lordaren.InfraElevage.Process.DTOs;
using Lordaren.InfraElevage.Process.Repositories;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using GallaTor.Mapping;

using MediatR;

namespace Lordaren.InfraElevage.Process.JobTypeInfos;

internal class GetJobTypeInfosQueryHandler : IRequestHandler<GetJobTypeInfosQuery, Result<IReadOnlyCollection<JobTypeInfoResponse>>>
{
    private IJobTypeInfosRepository _repository;
    private IMapper _mapper;

    public GetJobTypeInfosQueryHandler(IJobTypeInfosRepository infosRepository, IMapper mapper)
    {
        _repository = infosRepository;
        _mapper = mapper;
    }

    public async Task<Result<IReadOnlyCollection<JobTypeInfoResponse>>> Handle(
        GetJobTypeInfosQuery request,
        CancellationToken cancellationToken
        )
    {
        // None of the query's fields are read, so every call returns the full set.
        var jobTypeInfos = await _repository.GetAllAsync(cancellationToken);
        var response = _mapper.MapList<JobTypeInfoResponse>(jobTypeInfos);
        return Result.Create<IReadOnlyCollection<JobTypeInfoResponse>>(response.AsReadOnly());
    }
}
