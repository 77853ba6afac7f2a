using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authentication.DTOs;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Primitives;
using Lordaren.Authentication.Errors;
using Lordaren.Authentication.Repositories;
using System;
using System.Threading.Tasks;

namespace Lordaren.InfraElevage.Auth.Users;

/// <summary>
/// Changes the password of the user identified by Id; Data carries the old password, the new one
/// and its confirmation.
/// </summary>
public sealed record ChangeUserPasswordCommand(UserId Id, ChangePasswordRequest Data) : IAppCommand<Result>;

/// <summary>
/// Modification du mot de passe de l'utilisateur
/// </summary>
public class ChangeUserPasswordCommandHandler : IAppCommandHandler<ChangeUserPasswordCommand, Result>
{

    /// <summary>
    /// L'accès aux systèmes de données des utilisateurs
    /// </summary>
    private readonly IUserRepository _repository;

    public ChangeUserPasswordCommandHandler(IUserRepository userRepository)
    {
        _repository = userRepository;
    }

    /// <summary>
    /// Traitement de la demande
    /// </summary>
    /// <param name="request">La requête</param>
    /// <param name="cancellationToken">Le jeton d'annulation</param>
    /// <returns>Le résultat de l'opération</returns>
    public async Task<Result> Handle(ChangeUserPasswordCommand request, CancellationToken cancellationToken)
    {
        ChangePasswordRequest chgData = request.Data;

        //On recherche l'utilisateur
        Lordaren.Authentication.Entities.User? user = await _repository.GetByIdAsync(request.Id, cancellationToken);

        //Si l'utilisateur n'existe pas, on échoue ou si il est system
        if (user is null)
        {
            return Result.Failure(AuthErrors.User.NotFound(request.Id));
        }
        // The "system" login and accounts of type "AD" are refused before any password check, so
        // their stored password is never tested or replaced here.
        if (user.Login == "system" || user.AccountType == "AD")
        {
            return Result.Failure(AuthErrors.User.PasswordChangeForbidden(request.Id));
        }

        //On valide l'ancien password
        bool ok = await _repository.VerifyPasswordAsync(user.Id, chgData.OldPassword, cancellationToken);
        // The old password is verified before the new one is compared, so a wrong old password is
        // reported even when the confirmation also differs.
        if (!ok)
        {
            return Result.Failure(AuthErrors.User.BadCredentials(request.Id));
        }

        //On vérifie le mot de passe
        if(chgData.NewPassword != chgData.ConfirmPassword)
        {
            return Result.Failure(AuthErrors.User.NewPasswordMismatch(request.Id));
        }
        // The comparison is exact and case-sensitive: "Abc" to "abc" counts as a different
        // password.
        if (chgData.NewPassword == chgData.OldPassword)
        {
            return Result.Failure(AuthErrors.User.PasswordMustBeDifferent(request.Id));
        }

        //On met à jour le mot de passe
        bool saved = await _repository.UpdatePasswordAsync(user.Id, chgData.NewPassword, cancellationToken);
        // Any failed write is reported as an update save error for this user, with no retry.
        if(!saved)
        {
            return Result.Failure(GallaTor.Domain.Errors.EntityErrors.SaveError(GallaTor.Domain.Repositories.RepositoryOperations.Update, user, request.Id));
        }

        return Result.Success();
    }


}
