/*
 * Switches a user's active state. The user is loaded by id, Activate receives the requested flag,
 * and the changed entity is saved back. The response is mapped from the entity the repository
 * returns after the update. A missing user or a failed update ends in a failure result instead.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using Lordaren.Authentication.DTOs;
using Lordaren.Authentication.Errors;
using Lordaren.Authentication.Repositories;
using GallaTor.Mapping;

namespace Lordaren.InfraElevage.Auth.Users;

/// <summary>
/// Enable set to true activates the user and false deactivates it, so one command serves both.
/// </summary>
public sealed record EnableUserCommand(UserId Id, bool Enable)
    : IAppCommand<Result<UserResponse>>;

public class EnableUserCommandHandler(IUserRepository userRepository, IMapper mapper) : IAppCommandHandler<EnableUserCommand, Result<UserResponse>> {

    public async Task<Result<UserResponse>> Handle(EnableUserCommand request, CancellationToken cancellationToken) {

        var user = await userRepository.GetByIdAsync(request.Id, cancellationToken);
        if (user == null) {
            return Result.Failure<UserResponse>(AuthErrors.User.NotFound(request.Id));
        }

        // On active ou désactive l'utilisateur
        user.Activate(request.Enable);

        // On enregistre les modifications
        var updatedUser = await userRepository.UpdateGetEntityAsync(user, cancellationToken);
        // A null here means the update yielded no entity; the error names the Update operation and
        // the id.
        if (updatedUser == null) {
            return Result.Failure<UserResponse>(EntityErrors.SaveError(RepositoryOperations.Update, user, request.Id));
        }

        return Result.Success(mapper.Map<UserResponse>(updatedUser));
    }
}
