/*
 * Request to delete one application version, identified by its id.
 */
using GallaTor.Domain.Update.StrongIds;

namespace Lordaren.InfraElevage.Update.AppVersions;

public sealed record DeleteAppVersionCommand(AppVersionId Id) : IAppCommand<Result>;
