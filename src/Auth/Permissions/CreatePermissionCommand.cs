/*
 * Builds a permission linking a role to a resource and returns it as a response. The handler turns
 * the request's raw ids into strong ids and checks that the role and the resource exist and that
 * no permission already links them. It then creates the entity from the request's flags, inserts
 * it and maps the stored entity. Each failed check returns a failure Result early, so nothing is
 * inserted unless all of them pass.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Entities;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Mapping;
using Lordaren.Authentication.DTOs;
using Lordaren.Authentication.Entities;
using Lordaren.Authentication.Errors;
using Lordaren.Authentication.Repositories;

namespace Lordaren.InfraElevage.Auth.Permissions;

/// <summary>
/// Carries the request DTO unchanged; the handler reads the role id, the resource id and the seven
/// access flags from it.
/// </summary>
public sealed record CreatePermissionCommand(CreatePermissionRequest Data) : IAppCommand<Result<PermissionResponse>>;

internal class CreatePermissionCommandHandler : IAppCommandHandler<CreatePermissionCommand,Result<PermissionResponse>>
{
	private IPermissionRepository _repPermission;
	private IRoleRepository _repRole;
	private IRessourceRepository _repRessource;
	private IMapper _mapper;

	public CreatePermissionCommandHandler(IPermissionRepository permissionRepository,
		IRoleRepository roleRepository,
		IRessourceRepository ressourceRepository,
		IMapper mapper)
	{
		_repPermission = permissionRepository;
		_repRole = roleRepository;
		_repRessource = ressourceRepository;
		_mapper = mapper;
	}


	public async Task<Result<PermissionResponse>> Handle(CreatePermissionCommand request, CancellationToken cancellationToken)
	{
		CreatePermissionRequest data = request.Data;
		// The raw ids are wrapped in strong ids once and reused for every repository call and
		// error message below.
		var rolId = new GallaTor.Domain.Authorization.StrongIds.RoleId(value: data.RoleId);
		var resId = new GallaTor.Domain.Authorization.StrongIds.RessourceId(value: data.RessourceId);
		
		Role? role = await _repRole.GetByIdAsync(id: rolId, cancellationToken: cancellationToken);
		if (role == null)
		{
			return Result.Failure<PermissionResponse>(error: AuthErrors.Role.NotFound(id: rolId));
		}

		
		Ressource? ressource = await _repRessource.GetByIdAsync(id: resId, cancellationToken: cancellationToken);
		if (ressource == null)
		{
			return Result.Failure<PermissionResponse>(error: AuthErrors.Ressource.NotFound(id: resId));
		}

		
		// Runs only after both lookups succeed, so a missing role or resource is reported as
		// NotFound rather than as a duplicate.
		var permissionExiste = await _repPermission.PermissionExistsAsync(roleId: rolId, ressourceId: resId, cancellationToken: cancellationToken);

		if (permissionExiste == true)
		{
			return Result.Failure<PermissionResponse>(error: AuthErrors.Permission.Exists(roleId: rolId, ressourceId: resId));
		}


		
		var newPermission = Permission.Create(roleId: rolId, ressourceId: resId, acces: data.Acces,
			visualisation: data.Visualisation,
			execution: data.Execution,
			ajout: data.Ajout,
			modification: data.Modification,
			suppression: data.Suppression,
			special: data.Special);

		// ajouter l'entité à la base de données
		var entityCreated = await _repPermission.InsertGetEntityAsync(entity: newPermission, cancellationToken: cancellationToken);

		//Verifier qu'elle n'est pas null
		if (entityCreated == null)
		{
			// A null from the insert becomes a save error naming the Insert operation and the
			// unsaved permission, so null is never passed to the mapper.
			return Result.Failure<PermissionResponse>(error: EntityErrors.SaveError(operation: GallaTor.Domain.Repositories.RepositoryOperations.Insert, entity: newPermission));
		}

		//mapper
		return _mapper.Map<PermissionResponse>(source: entityCreated);

	}

}
