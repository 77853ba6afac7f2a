/*
 * Request to read one application version by its id.
 */
using GallaTor.Domain.Update.DTOs;
using GallaTor.Domain.Update.StrongIds;

namespace Lordaren.InfraElevage.Update.AppVersions;

public sealed record GetAppVersionByIdQuery(AppVersionId Id) : IAppQuery<Result<AppVersionResponse>>;
