using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Primitives;
using GallaTor.Mapping;
using Lordaren.Authentication.DTOs;
using Lordaren.Authentication.Repositories;

namespace Lordaren.InfraElevage.Auth.Permissions;

/// <summary>
/// Id is a plain int identifying the resource, not a strong id, and no check is made that the
/// resource exists.
/// </summary>
public sealed record GetPermissionsFromRessourceQuery(int Id) : IAppQuery<Result<IReadOnlyCollection<PermissionResponse>>>;

internal class GetPermissionsFromRessourceQueryHandler : IAppQueryHandler<GetPermissionsFromRessourceQuery, Result<IReadOnlyCollection<PermissionResponse>>>
{
	private IPermissionRepository _repPermission;
	private IMapper _mapper;

	public GetPermissionsFromRessourceQueryHandler(IPermissionRepository permissionRepository,
		IMapper mapper)
	{
		_repPermission = permissionRepository;
		_mapper = mapper;
	}
	public async Task<Result<IReadOnlyCollection<PermissionResponse>>> Handle(GetPermissionsFromRessourceQuery request, CancellationToken cancellationToken)
	{
		var entities = await _repPermission.GetPermissionsFromRessourceAsync(id: request.Id, cancellationToken: cancellationToken);
		var permissions = _mapper.MapList<PermissionResponse>(source: entities);

		// An unknown resource or one with no permissions both give a successful empty collection,
		// never a failure.
		return Result.Create(value: permissions);
	}

}
