/*
 * Fetches one permission by its strong id and returns it mapped to a response, or a NotFound
 * failure carrying that id when the repository returns null.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Primitives;
using GallaTor.Mapping;
using Lordaren.Authentication.DTOs;
using Lordaren.Authentication.Errors;
using Lordaren.Authentication.Repositories;

namespace Lordaren.InfraElevage.Auth.Permissions;

public sealed record GetPermissionByIdQuery(PermissionId Id) : IAppQuery<Result<PermissionResponse>>;

internal class GetPermissionByIdQueryHandler : IAppQueryHandler<GetPermissionByIdQuery,Result<PermissionResponse>>
{
	private IPermissionRepository _repPermission;
	private IMapper _mapper;

	public GetPermissionByIdQueryHandler(IPermissionRepository permissionRepository,
		IMapper mapper)
	{
		_repPermission = permissionRepository;
		_mapper = mapper;
	}
	/// <summary>
	/// The mapped PermissionResponse is returned as is, so the method relies on an implicit
	/// conversion to Result&lt;PermissionResponse&gt;.
	/// </summary>
	public async Task<Result<PermissionResponse>> Handle(GetPermissionByIdQuery request, CancellationToken cancellationToken)
	{
		// recherche de l'entité permission
		var permission = await _repPermission.GetByIdAsync(id: request.Id, cancellationToken: cancellationToken);
		// vérification de la présence en base de l'entité permission trouvée
		if (permission == null)
		{
			// The failure is returned before mapping, so the mapper is never called with null.
			return Result.Failure<PermissionResponse>(error: AuthErrors.Permission.NotFound(id: request.Id));
		}

		//mapper
		return _mapper.Map<PermissionResponse>(source: permission);



	}

}
