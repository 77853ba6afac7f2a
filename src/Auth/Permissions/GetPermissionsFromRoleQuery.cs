/*
 * Returns the permissions granted to one role. The role is loaded first, so an unknown id produces
 * a failure result; only after that are its permissions read and mapped to PermissionResponse
 * objects.
 */
using Lordaren.Authentication.DTOs;
using Lordaren.Authentication.Errors;
using Lordaren.Authentication.Repositories;
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;

namespace Lordaren.InfraElevage.Auth.Permissions;
/// <summary>
/// Carries the raw integer role id, which the handler converts to a RoleId before any lookup.
/// </summary>
public sealed record GetPermissionsFromRoleQuery(int Id) : IAppQuery<Result<IReadOnlyCollection<PermissionResponse>>>;
internal class GetPermissionsFromRoleQueryHandler : IAppQueryHandler<GetPermissionsFromRoleQuery, Result<IReadOnlyCollection<PermissionResponse>>>
{
    private IPermissionRepository _permissionRepository;
    private IRoleRepository _roleRepository;
    private GallaTor.Mapping.IMapper _mapper;

    public GetPermissionsFromRoleQueryHandler(IPermissionRepository permissionRepository, IRoleRepository roleRepository, GallaTor.Mapping.IMapper mapper)
    {
        _permissionRepository = permissionRepository;
        _roleRepository = roleRepository;
        _mapper = mapper;
    }

    public async Task<Result<IReadOnlyCollection<PermissionResponse>>> Handle(GetPermissionsFromRoleQuery request, CancellationToken cancellationToken)
    {
        RoleId roleId = new RoleId(request.Id);
        Authentication.Entities.Role? role = await _roleRepository.GetByIdAsync(roleId, cancellationToken);
        // Checking the role first separates a role that does not exist, reported with
        // AuthErrors.Role.NotFound, from a real role that has no permissions.
        if (role is null)
        {
            return Result.Failure<IReadOnlyCollection<PermissionResponse>>(AuthErrors.Role.NotFound(roleId));
        }

        var permissions = await _permissionRepository.GetAllByRoleAsync(roleId, cancellationToken);

        var response = _mapper.MapList<PermissionResponse>(permissions);
        // Result.Create wraps the read-only view of the mapped list, which matches the declared
        // IReadOnlyCollection type.
        return Result.Create<IReadOnlyCollection<PermissionResponse>>(response.AsReadOnly());
    }
}
