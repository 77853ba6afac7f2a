using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Mapping;
using Lordaren.Authentication.DTOs;
using Lordaren.Authentication.Errors;
using Lordaren.Authentication.Repositories;

namespace Lordaren.InfraElevage.Auth.Roles;

/// <summary>
/// Commande pour modifier un rôle existant.
/// </summary>
/// <param name="Id">Identifiant du rôle à modifier.</param>
/// <param name="Data">Données de modification (ApplicationId, Code, Description).</param>
public sealed record EditRoleCommand(
	RoleId Id,
	RoleRequest Data
) : IAppCommand<Result<RoleResponse>>;

/// <summary>
/// Gestionnaire de la commande <see cref="EditRoleCommand"/>.
/// </summary>
public class EditRoleCommandHandler : IAppCommandHandler<EditRoleCommand, Result<RoleResponse>>
{
	private IRoleRepository _roleRepository;
	private IMapper _mapper;

	/// <summary>
	/// Initialise une nouvelle instance du gestionnaire.
	/// </summary>
	/// <param name="roleRepository">Repository des rôles.</param>
	/// <param name="mapper">Service de mapping d'objets.</param>
	public EditRoleCommandHandler(IRoleRepository roleRepository, IMapper mapper)
	{
		_mapper = mapper;
		_roleRepository = roleRepository;
	}

	/// <summary>
	/// Gère la commande <see cref="Auth.Roles.EditRoleCommand"/> pour modifier un rôle existant.
	/// </summary>
	/// <param name="request">Commande <see cref="Auth.Roles.EditRoleCommand"/> contenant les nouvelles données du rôle.</param>
	/// <param name="cancellationToken">Jeton d'annulation pour arrêter l'opération si nécessaire.</param>
	/// <returns>Retourne un <see cref="Result{RoleResponse}"/> indiquant le succès ou l'échec de la modification.</returns>
	public async Task<Result<RoleResponse>> Handle(EditRoleCommand request, CancellationToken cancellationToken)
	{
		RoleRequest data = request.Data;
		// The ApplicationId comes from the request, so an edit may move the role to another
		// application; the duplicate check below is made against that target application.
		ApplicationId appId = new(data.ApplicationId);

		// Vérifier que le code n'existe pas déjà pour un autre rôle de cette application
		if (await _roleRepository.CodeExistsAsync(appId, data.Code, request.Id, cancellationToken))
		{
			// Passing request.Id excludes this role, so saving it with its current code does not
			// count as a duplicate.
			return Result.Failure<RoleResponse>(AuthErrors.Role.CodeExists(appId, data.Code));
		}

		// Récupérer le rôle existant
		var role = await _roleRepository.GetByIdAsync(request.Id, cancellationToken);

		// As in the user update, the duplicate check precedes this lookup, so an unknown Id with a
		// taken code reports CodeExists rather than NotFound.
		if (role == null)
		{
			return Result.Failure<RoleResponse>(AuthErrors.Role.NotFound(request.Id));
		}

		// Mettre à jour les propriétés du rôle
		role.Update(appId, data.Code, data.Description);

		// Sauvegarder les modifications
		var updatedRole = await _roleRepository.UpdateGetEntityAsync(role, cancellationToken);

		// A null from UpdateGetEntityAsync is treated as a failed save and reported as an Update
		// error for this role.
		if (updatedRole == null)
		{
			return Result.Failure<RoleResponse>(EntityErrors.SaveError(GallaTor.Domain.Repositories.RepositoryOperations.Update, role, request.Id));
		}

		return Result.Success(_mapper.Map<RoleResponse>(updatedRole));
	}
}
