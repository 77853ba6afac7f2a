using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using Lordaren.Authentication.Errors;
using Lordaren.Authentication.Repositories;

namespace Lordaren.InfraElevage.Auth.Roles;

/// <summary>
/// Commande pour supprimer un rôle existant.
/// </summary>
/// <param name="Id">Identifiant du rôle à supprimer.</param>
public sealed record DeleteRoleCommand(
	RoleId Id
) : IAppCommand<Result>;

/// <summary>
/// Gestionnaire de la commande <see cref="DeleteRoleCommand"/>.
/// </summary>
public class DeleteRoleCommandHandler : IAppCommandHandler<DeleteRoleCommand, Result>
{
	private IRoleRepository _roleRepository;

	/// <summary>
	/// Initialise une nouvelle instance du gestionnaire.
	/// </summary>
	/// <param name="roleRepository">Repository des rôles.</param>
	public DeleteRoleCommandHandler(IRoleRepository roleRepository)
	{
		_roleRepository = roleRepository;
	}

	/// <summary>
	/// Gère la commande <see cref="Auth.Roles.DeleteRoleCommand"/> pour supprimer un rôle existant.
	/// </summary>
	/// <param name="request">Commande <see cref="Auth.Roles.DeleteRoleCommand"/> contenant l'identifiant du rôle à supprimer.</param>
	/// <param name="cancellationToken">Jeton d'annulation pour arrêter l'opération si nécessaire.</param>
	/// <returns>Retourne un <see cref="Result"/> indiquant le succès ou l'échec de la suppression.</returns>
	public async Task<Result> Handle(DeleteRoleCommand request, CancellationToken cancellationToken)
	{
		// Récupérer le rôle existant
		var role = await _roleRepository.GetByIdAsync(request.Id, cancellationToken);

		// Existence is checked first so a missing Id yields NotFound rather than an in-use or
		// delete error.
		if (role == null)
		{
			return Result.Failure(AuthErrors.Role.NotFound(request.Id));
		}

		// A role still in use is never deleted; the caller gets IsUsedCantDelete and the
		// repository is not asked to delete.
		if (await _roleRepository.IsUsedAsync(request.Id, cancellationToken))
		{
			return Result.Failure(AuthErrors.Role.IsUsedCantDelete(request.Id));
		}

		// Supprimer le rôle
		if (!await _roleRepository.DeleteAsync(request.Id, cancellationToken))
		{
			// DeleteAsync returning false is reported as a Delete save error with the role loaded
			// above, which is why the role is fetched even though deletion uses only the Id.
			return Result.Failure(EntityErrors.SaveError(GallaTor.Domain.Repositories.RepositoryOperations.Delete, role, request.Id));
		}

		return Result.Success();
	}
}
