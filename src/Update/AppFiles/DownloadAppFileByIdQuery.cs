/*
 * Resolves a stored application file to a path on disk for download by walking three lookups in
 * order: the file record, then its version, then the application that owns it. The folder name
 * needs both the application code and the version string, which is why all three are loaded. Each
 * missing link stops the chain with its own not-found error, and a final check on disk catches
 * records whose file is gone. On success it returns the path, the name to offer the client and the
 * record's modification date.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Update.Entities;
using GallaTor.Domain.Update.StrongIds;

using Lordaren.Apps.BackendApi;
using Lordaren.Authentication.Errors;
using Lordaren.Authentication.Repositories;
using Lordaren.InfraElevage.Update.Errors;
using Lordaren.InfraElevage.Update.Repositories;

using Microsoft.Extensions.Options;

namespace Lordaren.InfraElevage.Update.AppFiles;

public sealed record DownloadAppFileByIdQuery(AppFileId Id) : IAppQuery<Result<FileResult>>;

internal class DownloadAppFileByIdQueryHandler(
        IAppFilesRepository appFilesRepository,
        IAppVersionsRepository appVersionsRepository,
        IApplicationRepository applicationsRepository,
        System.IO.Abstractions.IFileSystem fileSystem,
        IOptions<BackendApiSettings> settings
    ) : IAppQueryHandler<DownloadAppFileByIdQuery, Result<FileResult>>
{
    public async Task<Result<FileResult>> Handle(DownloadAppFileByIdQuery request, CancellationToken cancellationToken)
    {
        if (await appFilesRepository.GetByIdAsync(request.Id, cancellationToken)
            is not AppFile appFile)
        {
            return Result.Failure<FileResult>(UpdateErrors.AppFile.NotFound(request.Id));
        }

        if (await appVersionsRepository.GetByIdAsync(appFile.AppVersionId, cancellationToken)
            is not AppVersion appVersion)
        {
            return Result.Failure<FileResult>(UpdateErrors.AppVersion.NotFound(appFile.AppVersionId));
        }

        if (await applicationsRepository.GetByIdAsync(appVersion.ApplicationId, cancellationToken)
            is not Lordaren.Authentication.Entities.Application application)
        {
            return Result.Failure<FileResult>(AuthErrors.Application.NotFound(appVersion.ApplicationId));
        }

        // Builds the layout UpdateStoragePath/code/version, so for code app and version 1.0 the
        // folder is app/1.0 under the storage root.
        var versionFolder = fileSystem.Path.Combine(application.Code, appVersion.Version);
        var versionPath = fileSystem.Path.Combine(settings.Value.UpdateStoragePath, versionFolder);
        var filePath = fileSystem.Path.Combine(versionPath, appFile.FileFullName);
        // A value of "." means the file sits directly in the version folder; any other value is
        // inserted between folder and name, so bin gives app/1.0/bin/a.dll.
        if (appFile.CheminRelatif != ".")
        {
            filePath = fileSystem.Path.Combine(versionPath, appFile.CheminRelatif, appFile.FileFullName);
        }
        var fileInfo = fileSystem.FileInfo.New(filePath);
        if (!fileInfo.Exists)
        {
            return Result.Failure<FileResult>(UpdateErrors.AppFile.FileMissing(request.Id, fileInfo));
        }

        var result = new FileResult() { Path = filePath, FileDownloadName = appFile.FileFullName, LastModified = appFile.DateModif};
        return Result<FileResult>.Success(result);
    }
}
