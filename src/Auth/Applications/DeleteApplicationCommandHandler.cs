/*
 * Deletes an application in three guarded steps, each of which can return a failed Result on its
 * own: load it by id, refuse when the repository reports it as used, then delete it. Loading first
 * means a missing id yields NotFound rather than an in-use or save error, and the loaded entity is
 * reused to describe a failed delete.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Entities;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using Lordaren.Authentication.Entities;
using Lordaren.Authentication.Errors;
using Lordaren.Authentication.Repositories;

namespace Lordaren.InfraElevage.Auth.Applications;

internal class DeleteApplicationCommandHandler : IAppCommandHandler<DeleteApplicationCommand, Result>
{
    private readonly IApplicationRepository _applicationRepository;

    public DeleteApplicationCommandHandler(IApplicationRepository applicationRepository)
    {
        _applicationRepository = applicationRepository;
    }

    public async Task<Result> Handle(DeleteApplicationCommand request, CancellationToken cancellationToken)
    {
        Application? app = await _applicationRepository.GetByIdAsync(request.ApplicationId, cancellationToken);

        if (app is null)
        {
            return Result.Failure(AuthErrors.Application.NotFound(request.ApplicationId));
        }

        if (await _applicationRepository.IsUsedAsync(request.ApplicationId, cancellationToken))
        {
            return Result.Failure(AuthErrors.Application.IsUsedCantDelete(request.ApplicationId));
        }

        // DeleteAsync signals failure with false; the error names the Delete operation, the entity
        // and its id.
        if (!await _applicationRepository.DeleteAsync(request.ApplicationId, cancellationToken))
        {
            return Result.Failure(EntityErrors.SaveError(RepositoryOperations.Delete, app, request.ApplicationId));
        }

        return Result.Success();
    }
}
