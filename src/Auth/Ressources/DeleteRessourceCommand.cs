/*
 * Deletes a resource by id after three guarded steps: the resource must exist, it must not be in
 * use, and the repository delete must report success. Each failed step returns its own error and
 * stops there.
 */
using Lordaren.Authentication.Errors;
using Lordaren.Authentication.Repositories;
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Entities;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;

namespace Lordaren.InfraElevage.Auth.Ressources;

public sealed record DeleteRessourceCommand(RessourceId Id) : IAppCommand<Result>;

internal class DeleteRessourceCommandHandler : IAppCommandHandler<DeleteRessourceCommand, Result>
{
    private readonly IRessourceRepository _ressourceRepository;

    public DeleteRessourceCommandHandler(IRessourceRepository ressourceRepository)
    {
        _ressourceRepository = ressourceRepository;
    }

    public async Task<Result> Handle(DeleteRessourceCommand request, CancellationToken cancellationToken)
    {
        // The entity is loaded and not just checked for existence because the save error below
        // needs it.
        var ressource = await _ressourceRepository.GetByIdAsync(request.Id, cancellationToken);
        if (ressource == null)
        {
            return Result.Failure(AuthErrors.Ressource.NotFound(request.Id));
        }
        // This runs after the existence check, so an unknown id reports not-found rather than
        // in-use.
        if (await _ressourceRepository.IsUsedAsync(request.Id, cancellationToken))
        {
            return Result.Failure(AuthErrors.Ressource.IsUsedCantDelete(request.Id));
        }
        var deleted = await _ressourceRepository.DeleteAsync(request.Id, cancellationToken);
        // A false result from the delete is reported as a save error naming both the entity and
        // its id.
        if (!deleted)
        {
            return Result.Failure(EntityErrors.SaveError(RepositoryOperations.Delete, ressource, request.Id));
        }
        return Result.Success();
    }
}
