/*
 * Lists applications: fetches the whole collection from the repository, maps each entity to a
 * response with MapList, and wraps the resulting list in a read-only view before handing it to
 * Result.Create. This handler has no failure branch of its own.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Entities;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using Lordaren.Authentication.DTOs;
using Lordaren.Authentication.Entities;
using Lordaren.Authentication.Errors;
using Lordaren.Authentication.Repositories;
using GallaTor.Mapping;

namespace Lordaren.InfraElevage.Auth.Applications;

internal class GetApplicationsQueryHandler : IAppQueryHandler<GetApplicationsQuery, Result<IReadOnlyCollection<ApplicationResponse>>>
{
    private readonly IApplicationRepository _applicationRepository;
    private readonly IMapper _mapper;

    public GetApplicationsQueryHandler(IApplicationRepository applicationRepository, IMapper mapper)
    {
        _applicationRepository = applicationRepository;
        _mapper = mapper;
    }

    public async Task<Result<IReadOnlyCollection<ApplicationResponse>>> Handle(GetApplicationsQuery request, CancellationToken cancellationToken)
    {
        IReadOnlyCollection<Application> apps = await _applicationRepository.GetAllAsync(cancellationToken);
        
        List<ApplicationResponse> list = _mapper.MapList<ApplicationResponse>(apps);

        // AsReadOnly wraps the list rather than copying it, so callers receive a
        // ReadOnlyCollection that rejects changes made through it.
        return Result.Create<IReadOnlyCollection<ApplicationResponse>>(list.AsReadOnly());
    }
}
