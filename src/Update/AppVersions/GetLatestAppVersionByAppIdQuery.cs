/*
 * Request for an application's newest version, optionally restricted to releases only.
 */
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Update.DTOs;

namespace Lordaren.InfraElevage.Update.AppVersions;

public sealed record GetLatestAppVersionByAppIdQuery(ApplicationId ApplicationId, bool? ReleaseOnly) : IAppQuery<Result<AppVersionResponse>>;
