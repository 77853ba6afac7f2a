/*
 * Returns role responses, filtered to one application when an application id is given, or every
 * role when it is null. The repository result is mapped in one pass and wrapped as a read-only
 * Result.
 */
using Lordaren.Authentication.DTOs;
using Lordaren.Authentication.Repositories;
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Entities;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using GallaTor.Mapping;

namespace Lordaren.InfraElevage.Auth.Roles;

public sealed record GetRolesQuery(int? ApplicationId) : IAppQuery<Result<IReadOnlyCollection<RoleResponse>>>
{
}

public class GetRolesQueryHandler : IAppQueryHandler<GetRolesQuery, Result<IReadOnlyCollection<RoleResponse>>>
{
    private readonly IRoleRepository _roleRepository;
    private readonly IMapper _mapper;
    public GetRolesQueryHandler(IRoleRepository roleRepository, IMapper mapper)
    {
        _roleRepository = roleRepository;
        _mapper = mapper;
    }
    public async Task<Result<IReadOnlyCollection<RoleResponse>>> Handle(GetRolesQuery request, CancellationToken cancellationToken)
    {
        // The role type is written with its namespace so the repository result and the mapped
        // response have distinct types.
        IReadOnlyCollection<Authentication.Entities.Role> roles;
        // HasValue picks the branch. For example, ApplicationId 7 is wrapped as new
        // ApplicationId(7) and sent to GetAllByApplicationAsync, while null calls GetAllAsync.
        if (request.ApplicationId.HasValue)
        {
            var appId = new ApplicationId(request.ApplicationId.Value);
            roles = await _roleRepository.GetAllByApplicationAsync(appId, cancellationToken);
        }
        else
        {
            roles = await _roleRepository.GetAllAsync(cancellationToken);
        }
        // Both branches end up here, so mapping and wrapping are the same whether or not the roles
        // were filtered.
        var response = _mapper.MapList<RoleResponse>(roles);
        return Result.Create(response.AsReadOnly() );
    }
}
