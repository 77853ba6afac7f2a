using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Mapping;
using Lordaren.Authentication.DTOs;
using Lordaren.Authentication.Errors;
using Lordaren.Authentication.Repositories;

namespace Lordaren.InfraElevage.Auth.Users;

/// <summary>
/// Commande pour modifier un utilisateur existant.
/// </summary>
/// <param name="Id">Identifiant de l'utilisateur à modifier.</param>
/// <param name="Data">Données de modification (NomCourt, Nom, Prenom, CdOrganisme, AllowedOrganismes, Courriel, IdentifiantOctagri, Roles).</param>
public sealed record UpdateUserCommand(
    UserId Id,
    UpdateUserRequest Data
) : IAppCommand<Result<UserResponse>>;

/// <summary>
/// Gestionnaire de la commande <see cref="UpdateUserCommand"/>.
/// </summary>
public class UpdateUserCommandHandler : IAppCommandHandler<UpdateUserCommand, Result<UserResponse>>
{
	private IUserRepository _userRepository;
	private IMapper _mapper;

	/// <summary>
	/// Initialise une nouvelle instance du gestionnaire.
	/// </summary>
	/// <param name="userRepository">Repository des utilisateurs.</param>
	/// <param name="mapper">Service de mapping d'objets.</param>
	public UpdateUserCommandHandler(IUserRepository userRepository, IMapper mapper)
	{
		_mapper = mapper;
		_userRepository = userRepository;
	}

	/// <summary>
	/// Gère la commande <see cref="Auth.Users.UpdateUserCommand"/> pour modifier un utilisateur existant.
	/// </summary>
	/// <param name="request">Commande <see cref="Auth.Users.UpdateUserCommand"/> contenant les nouvelles données de l'utilisateur.</param>
	/// <param name="cancellationToken">Jeton d'annulation pour arrêter l'opération si nécessaire.</param>
	/// <returns>Retourne un <see cref="Result{UserResponse}"/> indiquant le succès ou l'échec de la mise à jour.</returns>
	public async Task<Result<UserResponse>> Handle(UpdateUserCommand request, CancellationToken cancellationToken)
	{
		// The duplicate check runs before the user is loaded, so a taken NomCourt is reported even
		// when the Id matches no user; reordering would change which error the caller sees first.
		UpdateUserRequest data = request.Data;

		// Vérifier que le nom court n'existe pas déjà pour un autre utilisateur
		if (await _userRepository.NomCourtExistsAsync(data.NomCourt, request.Id, cancellationToken))
		{
			// Passing request.Id to NomCourtExistsAsync excludes the user being edited, so keeping
			// an unchanged NomCourt does not fail.
			return Result.Failure<UserResponse>(AuthErrors.User.NomCourtExists(data.NomCourt));
		}

		// Récupérer l'utilisateur existant
		var user = await _userRepository.GetByIdAsync(request.Id, cancellationToken);

		// Reached only after the NomCourt check passed; a missing user yields NotFound and nothing
		// is written.
		if (user == null)
		{
			return Result.Failure<UserResponse>(AuthErrors.User.NotFound(request.Id));
		}

		// Mettre à jour les propriétés de l'utilisateur
		user.Update(
			data.NomCourt,
			data.Nom,
			data.Prenom,
			data.CdOrganisme,
			data.AllowedOrganismes,
			data.Courriel,
			data.IdentifiantOctagri,
			data.Roles);

		// Sauvegarder les modifications
		var updatedUser = await _userRepository.UpdateGetEntityAsync(user, cancellationToken);

		// A null from UpdateGetEntityAsync is treated as a failed save, reported as an Update
		// error carrying the in-memory user and its Id.
		if (updatedUser == null)
		{
			return Result.Failure<UserResponse>(EntityErrors.SaveError(GallaTor.Domain.Repositories.RepositoryOperations.Update, user, request.Id));
		}

		// The response is mapped from the entity returned by the repository, not from the local
		// user, so it reflects what the save returned.
		return Result.Success(_mapper.Map<UserResponse>(updatedUser));
	}
}
