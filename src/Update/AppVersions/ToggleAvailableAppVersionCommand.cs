/*
 * Switches an application version between available and unavailable. A request that would not
 * change the state is refused, so each success reflects a real transition. The entity is changed
 * in memory first and then saved under the calling user, and the saved copy is what gets mapped
 * back.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Update.DTOs;
using GallaTor.Domain.Update.Entities;
using GallaTor.Domain.Update.StrongIds;
using GallaTor.Mapping;

using Lordaren.Authentication.Errors;
using Lordaren.InfraElevage.Update.Errors;
using Lordaren.InfraElevage.Update.Repositories;

namespace Lordaren.InfraElevage.Update.AppVersions;

//requete
public sealed record ToggleAvailableAppVersionCommand(
                AppVersionId Id,
                bool Active
        , GallaTor.Domain.Authorization.StrongIds.UserId UserId
    ) : IAppCommand<Result<AppVersionResponse>>;

//handler
internal class ToggleAvailableAppVersionCommandHandler(
        IAppVersionsRepository appVersionsRepository,
        IMapper mapper
    ) : IAppCommandHandler<ToggleAvailableAppVersionCommand, Result<AppVersionResponse>>
{
    public async Task<Result<AppVersionResponse>> Handle(ToggleAvailableAppVersionCommand request, CancellationToken cancellationToken)
    {
        GallaTor.Domain.Authorization.StrongIds.UserId userId = request.UserId;
        if (userId is null)
        {
            return Result.Failure<AppVersionResponse>(AuthErrors.User.NoUser());
        }
        if (await appVersionsRepository.GetByIdAsync(request.Id, cancellationToken)
            is not AppVersion appVersion)
        {
            return Result.Failure<AppVersionResponse>(UpdateErrors.AppVersion.NotFound(request.Id));
        }

        // Example: Active true on a version with IsAvailable false calls MakeAvailable and saves;
        // Active true on one already available returns IsAlreadyAvailable and nothing is saved.
        if (request.Active)
        {
            if (appVersion.IsAvailable)
            {
                return Result.Failure<AppVersionResponse>(UpdateErrors.AppVersion.IsAlreadyAvailable(request.Id));
            }

            appVersion.MakeAvailable();
        }
        else
        {
            if (!appVersion.IsAvailable)
            {
                return Result.Failure<AppVersionResponse>(UpdateErrors.AppVersion.IsAlreadyUnavailable(request.Id));
            }

            appVersion.MakeUnavailable();
        }

        // Any result that is not an AppVersion, including null, is reported as an update save
        // error.
        if (await appVersionsRepository.UpdateGetEntityAsync(appVersion, userId, cancellationToken)
            is not AppVersion updated)
        {
            return Result.Failure<AppVersionResponse>(EntityErrors.SaveError(RepositoryOperations.Update, appVersion, request.Id));
        }

        // Returned without Result.Success, so this depends on an implicit conversion from
        // AppVersionResponse to the result type.
        return mapper.Map<AppVersionResponse>(updated);
    }
}
