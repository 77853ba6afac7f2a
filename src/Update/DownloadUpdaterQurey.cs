/*
 * Query that requests the updater download as a file result.
 */
namespace Lordaren.InfraElevage.Update;

public sealed record DownloadUpdaterQurey : IAppQuery<Result<FileResult>>;
