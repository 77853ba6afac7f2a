using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Mapping;
using Lordaren.Authentication.DTOs;
using Lordaren.Authentication.Entities;
using Lordaren.Authentication.Errors;
using Lordaren.Authentication.Repositories;

namespace Lordaren.InfraElevage.Auth.Roles;

/// <summary>
/// Commande pour créer un nouveau rôle.
/// </summary>
/// <param name="Data">Données du rôle à créer (ApplicationId, Code, Description).</param>
public sealed record CreateRoleCommand(
    RoleRequest Data
) : IAppCommand<Result<RoleResponse>>;

/// <summary>
/// Gestionnaire de la commande <see cref="CreateRoleCommand"/>.
/// </summary>
public class CreateRoleCommandHandler : IAppCommandHandler<CreateRoleCommand, Result<RoleResponse>>
{
	private IRoleRepository _roleRepository;
	private IMapper _mapper;

	/// <summary>
	/// Initialise une nouvelle instance du gestionnaire.
	/// </summary>
	/// <param name="roleRepository">Repository des rôles.</param>
	/// <param name="mapper">Service de mapping d'objets.</param>
	public CreateRoleCommandHandler(IRoleRepository roleRepository, IMapper mapper)
	{
		_mapper = mapper;
		_roleRepository = roleRepository;
	}

	/// <summary>
	/// Gère la commande <see cref="Auth.Roles.CreateRoleCommand"/> pour créer un nouveau rôle.
	/// </summary>
	/// <param name="request">Commande <see cref="Auth.Roles.CreateRoleCommand"/> contenant les données du rôle à créer.</param>
	/// <param name="cancellationToken">Jeton d'annulation pour arrêter l'opération si nécessaire.</param>
	/// <returns>Retourne un <see cref="Result{RoleResponse}"/> indiquant le succès ou l'échec de la création.</returns>
	public async Task<Result<RoleResponse>> Handle(CreateRoleCommand request, CancellationToken cancellationToken)
	{
		RoleRequest data = request.Data;
		// The raw ApplicationId from the request is wrapped once here and reused for the check,
		// the error and the new role, so all three use the same application.
		ApplicationId appId = new(data.ApplicationId);

		// Vérifier que le code n'existe pas déjà pour cette application
		if (await _roleRepository.CodeExistsAsync(appId, data.Code, cancellationToken))
		{
			// Role codes are unique per application only; the same code under another
			// ApplicationId passes this check.
			return Result.Failure<RoleResponse>(AuthErrors.Role.CodeExists(appId, data.Code));
		}

		// Creation goes through Role.Create rather than the mapper, so the new role is built from
		// ApplicationId, Code and Description only.
		Role newRole = Role.Create(appId, data.Code, data.Description);

		Role? insertedRole = await _roleRepository.InsertGetEntityAsync(newRole, cancellationToken);

		if (insertedRole is null)
		{
			// A null insert result becomes an Insert save error; no Id is passed because the role
			// has none to report.
			return Result.Failure<RoleResponse>(EntityErrors.SaveError(GallaTor.Domain.Repositories.RepositoryOperations.Insert, newRole));
		}

		// Returned directly without Result.Success, so this relies on an implicit conversion from
		// RoleResponse to Result.
		return _mapper.Map<RoleResponse>(insertedRole);
	}
}
