/*
 * Lists all permissions that GetAllAsync returns, with no filter and no existence checks, and maps
 * each entity to a PermissionResponse.
 */
using Lordaren.Authentication.DTOs;
using Lordaren.Authentication.Repositories;
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;

namespace Lordaren.InfraElevage.Auth.Permissions;
/// <summary>
/// The query has no parameters, so every instance asks for the same full list.
/// </summary>
public sealed record GetPermissionsQuery : IAppQuery<Result<IReadOnlyCollection<PermissionResponse>>>;
internal class GetPermissionsQueryHandler : IAppQueryHandler<GetPermissionsQuery, Result<IReadOnlyCollection<PermissionResponse>>>
{
    private IPermissionRepository _permissionRepository;
    private GallaTor.Mapping.IMapper _mapper;

    public GetPermissionsQueryHandler(IPermissionRepository permissionRepository, GallaTor.Mapping.IMapper mapper)
    {
        _permissionRepository = permissionRepository;
        _mapper = mapper;
    }

    public async Task<Result<IReadOnlyCollection<PermissionResponse>>> Handle(GetPermissionsQuery request, CancellationToken cancellationToken)
    {
        // No domain error can arise on this path, so the result is successful unless the
        // repository or the mapper throws.
        var permissions = await _permissionRepository.GetAllAsync(cancellationToken);

        var response = _mapper.MapList<PermissionResponse>(permissions);
        return Result.Create<IReadOnlyCollection<PermissionResponse>>(response.AsReadOnly());
    }
}
