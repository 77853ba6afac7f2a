using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Entities;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using Lordaren.Authentication.Errors;
using Lordaren.Authentication.Repositories;

namespace Lordaren.InfraElevage.Auth.Permissions;

public sealed record DeletePermissionCommand(PermissionId Id) : IAppCommand<Result>;

/// <summary>
/// Deletes a permission by id, reporting an unknown id separately from a failed deletion.
/// </summary>
internal class DeletePermissionCommandHandler : IAppCommandHandler<DeletePermissionCommand, Result>
{
	private IPermissionRepository _repPermission;

	public DeletePermissionCommandHandler(IPermissionRepository permissionRepository)
	{
		_repPermission = permissionRepository;
	}


	public async Task<Result> Handle(DeletePermissionCommand request, CancellationToken cancellationToken)
	{
		// recherche de l'entité permission
		var permission = await _repPermission.GetByIdAsync(id: request.Id, cancellationToken: cancellationToken);
		//vérification de la présence de l'entité permission en base
		if (permission == null)
		{
			return Result.Failure(error: AuthErrors.Permission.NotFound(id: request.Id));
		}

		// on supprime l'entité permission + vérification succès de la suppression - message personnalisé en cas d'erreur			
		var resultat = await _repPermission.DeleteAsync(id: request.Id, cancellationToken: cancellationToken);
		// A false result from the repository means nothing was removed even though the entity was
		// just found.
		if (resultat == false)
		{
			return  Result.Failure(error: EntityErrors.SaveError(operation: GallaTor.Domain.Repositories.RepositoryOperations.Delete, entity: permission, entityKey: request.Id));
		}

			// retour d'un success
			return Result.Success();



	}

}
