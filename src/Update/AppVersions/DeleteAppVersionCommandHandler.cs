/*
 * Deletes an application version in two repository steps: it loads the version by id and then
 * deletes by that id, turning each failure into a distinct error result.
 */
using Lordaren.InfraElevage.Update.Errors;
using Lordaren.InfraElevage.Update.Repositories;

namespace Lordaren.InfraElevage.Update.AppVersions;

internal class DeleteAppVersionCommandHandler : IAppCommandHandler<DeleteAppVersionCommand, Result>
{
    private IAppVersionsRepository appVersionRepository;

    public DeleteAppVersionCommandHandler(IAppVersionsRepository appVersionsRepository)
    {
        appVersionRepository = appVersionsRepository;
    }

    public async Task<Result> Handle(DeleteAppVersionCommand request, CancellationToken cancellationToken)
    {
        // Loading first lets a missing id be reported as not found rather than as a failed delete,
        // and provides the entity that the save error describes.
        var appVersion = await appVersionRepository.GetByIdAsync(request.Id, cancellationToken);
        if (appVersion == null)
        {
            return Result.Failure(UpdateErrors.AppVersion.NotFound(request.Id));
        }

        var success = await appVersionRepository.DeleteAsync(request.Id, cancellationToken);
        // A false return from DeleteAsync becomes a delete save error that carries the loaded
        // version and its id.
        if (success == false)
        {
            return Result.Failure(EntityErrors.SaveError(RepositoryOperations.Delete, appVersion, request.Id));
        }

        return Result.Success();
    }
}
