/*
 * Finds the newest version of an application through the repository and maps it to a response DTO.
 * A missing ReleaseOnly flag is treated as false before the lookup.
 */
using GallaTor.Domain.Update.DTOs;
using Lordaren.InfraElevage.Update.Errors;
using Lordaren.InfraElevage.Update.Repositories;

namespace Lordaren.InfraElevage.Update.AppVersions;

internal class GetLatestAppVersionByAppIdQueryHandler : IAppQueryHandler<GetLatestAppVersionByAppIdQuery, Result<AppVersionResponse>>
{
    private IAppVersionsRepository appVersionRepository;
    private IMapper mapper;

    public GetLatestAppVersionByAppIdQueryHandler(IAppVersionsRepository appVersionRepository, IMapper mapper)
    {
        this.appVersionRepository = appVersionRepository;
        this.mapper = mapper;
    }

    public async Task<Result<AppVersionResponse>> Handle(GetLatestAppVersionByAppIdQuery request, CancellationToken cancellationToken)
    {
        // A null ReleaseOnly falls back to false, so the repository is not asked to limit its
        // search to releases. The same resolved flag is passed to the no-version error.
        var releaseOnly = false;
        if (request.ReleaseOnly.HasValue)
            releaseOnly = request.ReleaseOnly.Value;

        var appVersion = await appVersionRepository.GetLatestByAppIdAsync(request.ApplicationId, releaseOnly, cancellationToken);

        if (appVersion == null)
        {
            return Result.Failure<AppVersionResponse>(UpdateErrors.AppVersion.NoVersionFound(request.ApplicationId, releaseOnly));
        }

        return mapper.Map<AppVersionResponse>(appVersion);
    }
}
