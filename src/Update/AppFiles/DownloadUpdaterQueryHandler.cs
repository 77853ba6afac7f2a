/*
 * Serves the single updater archive from a fixed location built from three settings (storage root,
 * updater folder and archive name), with no database lookup.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Primitives;

using Lordaren.Apps.BackendApi;
using Lordaren.InfraElevage.Update.Errors;

using Microsoft.Extensions.Options;

namespace Lordaren.InfraElevage.Update.AppFiles;

internal class DownloadUpdaterQueryHandler(
        System.IO.Abstractions.IFileSystem fileSystem,
        IOptions<BackendApiSettings> settings
    ) : IAppQueryHandler<DownloadUpdaterQurey, Result<FileResult>>
{
    public Task<Result<FileResult>> Handle(DownloadUpdaterQurey request, CancellationToken cancellationToken)
    {
        var rootFolder = fileSystem.Path.Combine(settings.Value.UpdateStoragePath, settings.Value.UpdaterStorageFolder);
        var filePath = fileSystem.Path.Combine(rootFolder, settings.Value.UpdaterArchive);
        // Unlike the per-file download, the name and date come from the file on disk, so a missing
        // archive is reported before they are read.
        var fileInfo = fileSystem.FileInfo.New(filePath);
        if (!fileInfo.Exists)
        {
            return Task.FromResult(Result.Failure<FileResult>(UpdateErrors.AppFile.UpdaterMissing(fileInfo)));
        }

        var result = new FileResult() { Path = filePath, FileDownloadName = fileInfo.Name, LastModified = fileInfo.LastWriteTime };

        return Task.FromResult(Result<FileResult>.Success(result));
    }
}
