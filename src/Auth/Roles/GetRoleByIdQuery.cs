using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Primitives;
using GallaTor.Mapping;
using Lordaren.Authentication.DTOs;
using Lordaren.Authentication.Repositories;

namespace Lordaren.InfraElevage.Auth.Roles;

/// <summary>
/// Requête pour obtenir un rôle par son identifiant.
/// </summary>
/// <param name="Id">Identifiant du rôle à récupérer.</param>
public sealed record GetRoleByIdQuery(
    RoleId Id
) : IAppQuery<Result<RoleResponse>>;

/// <summary>
/// Gestionnaire de la requête <see cref="GetRoleByIdQuery"/>.
/// </summary>
public class GetRoleByIdQueryHandler : IAppQueryHandler<GetRoleByIdQuery, Result<RoleResponse>>
{
	private IRoleRepository _roleRepository;
	private IMapper _mapper;

	/// <summary>
	/// Initialise une nouvelle instance du gestionnaire.
	/// </summary>
	/// <param name="roleRepository">Repository des rôles.</param>
	/// <param name="mapper">Service de mapping d'objets.</param>
	public GetRoleByIdQueryHandler(IRoleRepository roleRepository, IMapper mapper)
	{
		_mapper = mapper;
		_roleRepository = roleRepository;
	}

	/// <summary>
	/// Gère la requête <see cref="Auth.Roles.GetRoleByIdQuery"/> pour récupérer un rôle par son identifiant.
	/// </summary>
	/// <param name="request">Requête <see cref="Auth.Roles.GetRoleByIdQuery"/> contenant l'identifiant du rôle à récupérer.</param>
	/// <param name="cancellationToken">Jeton d'annulation pour arrêter l'opération si nécessaire.</param>
	/// <returns>Retourne un <see cref="Result{RoleResponse}"/> indiquant le succès ou l'échec de la requête.</returns>
	public async Task<Result<RoleResponse>> Handle(GetRoleByIdQuery request, CancellationToken cancellationToken)
	{
		// Read-only lookup; no repository write happens on any path of this query.
		var role = await _roleRepository.GetByIdAsync(request.Id, cancellationToken);

		if (role == null)
		{
			// A missing role is a failed Result carrying NotFound, not a null value, so callers
			// must check the Result state before using the value.
			return Result.Failure<RoleResponse>(Lordaren.Authentication.Errors.AuthErrors.Role.NotFound(request.Id));
		}

		// Mapping happens only for an existing role, so the mapper never receives null here.
		return Result.Success(_mapper.Map<RoleResponse>(role));
	}
}
