/*
 * Looks up one application version by id and maps it to a response DTO, or returns a not-found
 * failure when the repository returns null.
 */
using GallaTor.Domain.Update.DTOs;
using Lordaren.InfraElevage.Update.Errors;
using Lordaren.InfraElevage.Update.Repositories;

namespace Lordaren.InfraElevage.Update.AppVersions;

internal class GetAppVersionByIdQueryHandler : IAppQueryHandler<GetAppVersionByIdQuery, Result<AppVersionResponse>>
{
    private IAppVersionsRepository appVersionRepository;
    private IMapper mapper;

    public GetAppVersionByIdQueryHandler(IAppVersionsRepository appVersionRepository, IMapper mapper)
    {
        this.appVersionRepository = appVersionRepository;
        this.mapper = mapper;
    }

    public async Task<Result<AppVersionResponse>> Handle(GetAppVersionByIdQuery request, CancellationToken cancellationToken)
    {
        var appVersion = await appVersionRepository.GetByIdAsync(request.Id, cancellationToken);
        if (appVersion == null)
        {
            return Result.Failure<AppVersionResponse>(UpdateErrors.AppVersion.NotFound(request.Id));
        }

        // The mapped response is returned as is and converted into a successful result, so callers
        // never receive a null response.
        return mapper.Map<AppVersionResponse>(appVersion);
    }
}
