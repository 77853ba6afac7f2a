/*
 * Registers a new version of an application from files already placed on disk. It rejects the
 * request before any write if the user is absent, the application code is unknown, the version is
 * already registered, or the version folder is missing or holds no files. The folder is looked up
 * at UpdateStoragePath/ApplicationCode/Version, the same layout the file download handler reads
 * from. Only after all checks pass is the version entity built from the folder and its file list,
 * inserted under the calling user, and mapped to the response.
 */
using System.IO.Abstractions;

using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Update.DTOs;
using GallaTor.Domain.Update.Entities;
using GallaTor.Extensions;
using GallaTor.Mapping;

using Lordaren.Apps.BackendApi;
using Lordaren.Authentication.Errors;
using Lordaren.Authentication.Repositories;
using Lordaren.InfraElevage.Update.Errors;
using Lordaren.InfraElevage.Update.Repositories;

using Microsoft.Extensions.Options;

namespace Lordaren.InfraElevage.Update.AppVersions;

//requete
public sealed record RegisterAppVersionCommand(AppVersionRegisterRequest Data, GallaTor.Domain.Authorization.StrongIds.UserId UserId)
        : IAppCommand<Result<AppVersionResponse>>;

//handler
internal class RegisterAppVersionCommandHandler(
        IAppVersionsRepository appVersionsRepository,
        IApplicationRepository applicationRepository,
        IOptions<BackendApiSettings> settings,
        IFileSystem fileSystem,
        IMapper mapper
    ) : IAppCommandHandler<RegisterAppVersionCommand, Result<AppVersionResponse>>
{
    public async Task<Result<AppVersionResponse>> Handle(RegisterAppVersionCommand request, CancellationToken cancellationToken)
    {
        var rq = request.Data;
        GallaTor.Domain.Authorization.StrongIds.UserId userId = request.UserId;
        if (userId is null)
        {
            return Result.Failure<AppVersionResponse>(AuthErrors.User.NoUser());
        }
        var application = await applicationRepository.GetByCodeAsync(rq.ApplicationCode, cancellationToken);
        if (application is null)
        {
            return Result.Failure<AppVersionResponse>(AuthErrors.Application.NotFound (rq.ApplicationCode));
        }
        var applicationId = application.Id;

        // The duplicate check is per application, so the same version string may exist under
        // different applications.
        if (await appVersionsRepository.GetByAppAndVersionAsync(applicationId, rq.Version, cancellationToken)
            is not null)
        {
            return Result.Failure<AppVersionResponse>(UpdateErrors.AppVersion.AlreadyReferenced(rq.ApplicationCode, rq.Version));
        }

        var versionFolder = fileSystem.Path.Combine(rq.ApplicationCode, rq.Version);
        var versionPath = fileSystem.Path.Combine(settings.Value.UpdateStoragePath, versionFolder);
        var versionDirectory = fileSystem.DirectoryInfo.New(versionPath);

        if (!versionDirectory.Exists)
        {
            return Result.Failure<AppVersionResponse>(UpdateErrors.AppVersion.NoMatchingFolder(application, rq.Version));
        }

        // Subfolders are searched too, so files in nested folders count toward the non-empty check
        // and are passed to the entity.
        var filesList = versionDirectory.ListFiles("*.*", SearchOption.AllDirectories);
        if (filesList.Count == 0)
        {
            return Result.Failure<AppVersionResponse>(UpdateErrors.AppVersion.EmptyFolder(application, rq.Version));
        }

        var newAppVersion = AppVersion.Create(application, rq.Version, true, versionDirectory, filesList);

        // A null or non-AppVersion return from the insert is treated as a failed save rather than
        // an exception.
        if (await appVersionsRepository.InsertGetEntityAsync(newAppVersion, userId, cancellationToken)
            is not AppVersion appVersion)
        {
            return Result.Failure<AppVersionResponse>(EntityErrors.SaveError(RepositoryOperations.Insert, newAppVersion));
        }

        // The response is mapped from the entity returned by the insert, not the one built
        // locally.
        return Result<AppVersionResponse>.Success(mapper.Map<AppVersionResponse>(appVersion));
    }    
}
