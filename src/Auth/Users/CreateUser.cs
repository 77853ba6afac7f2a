/*
 * Creates a user account from a request. It rejects a login or NomCourt already in use, builds the
 * entity with one of two factories chosen by AccountType, and attaches roles. It then inserts the
 * user and sets its password inside one repository transaction. If either write fails, the
 * transaction is rolled back and a save error is returned. Only after both succeed is the
 * transaction committed and the stored entity mapped to a response.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Primitives;
using Lordaren.Authentication.DTOs;
using Lordaren.Authentication.Entities;
using Lordaren.Authentication.Errors;
using Lordaren.Authentication.Repositories;
using Lordaren.Core.Security;
using Microsoft.Extensions.Options;
using GallaTor.Mapping;

namespace Lordaren.InfraElevage.Auth.Users;

/// <summary>
/// Carries the creation request; its handler answers with the created user or with a failure.
/// </summary>
public sealed record CreateUserCommand(CreateUserRequest Data)
    : IAppCommand<Result<UserResponse>>;

/// <summary>
/// The settings supply the password used for "AD" accounts instead of one from the request.
/// </summary>
public class CreateUserCommandHandler(IOptions<SystemSettings> systemCredentials, IUserRepository userRepository, IMapper mapper)
    : IAppCommandHandler<CreateUserCommand, Result<UserResponse>> {

    public async Task<Result<UserResponse>> Handle(CreateUserCommand request, CancellationToken cancellationToken) {

        var data = request.Data;

        // Vérification existence de Login
        if (await userRepository.LoginExistsAsync(data.Login, cancellationToken)) {
            // These checks run before any transaction starts, so returning here leaves nothing to
            // undo. If both login and NomCourt are taken, only this login error is reported.
            return Result.Failure<UserResponse>(AuthErrors.User.LoginExists(data.Login));
        }

        // Vérification existence de NomCourt
        if (await userRepository.NomCourtExistsAsync(data.NomCourt, cancellationToken)) {
            return Result.Failure<UserResponse>(AuthErrors.User.NomCourtExists(data.NomCourt));
        }

        User newUser;
        string password;

        // Only the exact string "AD" selects this branch, and the comparison is case-sensitive.
        // Any other value, including null, goes through User.Create with the request's own
        // password.
        if (data.AccountType == "AD") {
            newUser = User.CreateFromAD(
                login: data.Login,
                domaine: data.Domaine!,
                nomCourt: data.NomCourt,
                nom: data.Nom,
                prenom: data.Prenom,
                cdOrganisme: data.CdOrganisme,
                allowedOrganismes: data.AllowedOrganismes,
                courriel: data.Courriel,
                identifiantOctagri: data.IdentifiantOctagri
            );
            password = systemCredentials.Value.AdGenericPassword;
        } else {
            newUser = User.Create(
                login: data.Login,
                nomCourt: data.NomCourt,
                nom: data.Nom,
                prenom: data.Prenom,
                cdOrganisme: data.CdOrganisme,
                allowedOrganismes: data.AllowedOrganismes,
                courriel: data.Courriel,
                identifiantOctagri: data.IdentifiantOctagri
            );
            password = data.Password!;
        }

        // Roles are attached before the insert, so they are on the entity handed to
        // InsertGetEntityAsync.
        newUser.AddToRoles(data.Roles);

        // On commence la transaction
        var trUid = userRepository.BeginTransaction();

        // createdUser, not newUser, supplies the Id for the password update and the mapped
        // response.
        var createdUser = await userRepository.InsertGetEntityAsync(newUser, cancellationToken);

        if (createdUser == null) {
            userRepository.RollbackTransaction(trUid);
            return Result.Failure<UserResponse>(GallaTor.Domain.Errors.EntityErrors.SaveError(GallaTor.Domain.Repositories.RepositoryOperations.Insert, newUser));
        }

        // Mise à jour du mot de passe
        var pwdUpdated = await userRepository.UpdatePasswordAsync(createdUser.Id, password, cancellationToken);
        // A failed password update also reports the Insert operation. The rollback covers the
        // insert made earlier in the same transaction.
        if (!pwdUpdated) {
            userRepository.RollbackTransaction(trUid);
            return Result.Failure<UserResponse>(GallaTor.Domain.Errors.EntityErrors.SaveError(GallaTor.Domain.Repositories.RepositoryOperations.Insert, newUser));
        }

        // On peut valider la transaction
        userRepository.CommitTransaction(trUid);

        // Mapper
        return mapper.Map<UserResponse>(createdUser);
    }
}
