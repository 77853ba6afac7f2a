/*
 * Deletes a user after three guards, checked in order: the user must exist, must not be a system
 * user, and must not be in use according to the repository. The first guard that fails decides the
 * error. A delete that the repository reports as unsuccessful becomes a save error tagged with the
 * Delete operation.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using Lordaren.Authentication.Errors;
using Lordaren.Authentication.Repositories;

namespace Lordaren.InfraElevage.Auth.Users;

public sealed record DeleteUserCommand(UserId UserId)
    : IAppCommand;

public class DeleteUserCommandHandler(IUserRepository userRepository) : IAppCommandHandler<DeleteUserCommand, Result> {

    public async Task<Result> Handle(DeleteUserCommand request, CancellationToken cancellationToken) {

        var user = await userRepository.GetByIdAsync(request.UserId, cancellationToken);
        if (user == null) {
            return Result.Failure(AuthErrors.User.NotFound(request.UserId));
        }

        if (user.IsSystem) {
            return Result.Failure(AuthErrors.User.IsSystemCantDelete());
        }

        if (await userRepository.IsUsedAsync(request.UserId, cancellationToken)) {
            return Result.Failure(AuthErrors.User.IsUsedCantDelete(request.UserId));
        }

        var deleted = await userRepository.DeleteAsync(request.UserId, cancellationToken);

        if (!deleted) {
            // Both the user loaded above and its id go into the error.
            return Result.Failure(EntityErrors.SaveError(RepositoryOperations.Delete, user, request.UserId));
        }

        return Result.Success();
    }
}
