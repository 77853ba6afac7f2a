/*
 * Answers a client's update check. It first resolves the application by its code. When the request
 * carries a non-empty request id, it compares the client's file list with the newest version's
 * files and lists the needed updates. In every successful case it returns an encrypted start
 * token.
 */
using System.Text.Json;
using GallaTor.Cryptography;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Update.DTOs;
using GallaTor.Update;
using Lordaren.Apps.BackendApi;
using Lordaren.Authentication.DTOs;
using Lordaren.Authentication.Entities;
using Lordaren.Authentication.Errors;
using Lordaren.Authentication.Repositories;
using Lordaren.Core.Security;
using Lordaren.InfraElevage.Update.Errors;
using Lordaren.InfraElevage.Update.Repositories;
using Microsoft.Extensions.Options;

namespace Lordaren.InfraElevage.Update;

internal class UpdateCheckCommandHandler : IAppCommandHandler<UpdateCheckCommand, Result<UpdateCheckResponse>>
{
    private IAppVersionsRepository appVersionRepository;
    private IApplicationRepository applicationRepository;
    private IOptions<SystemSettings> sysSettings;
    private IOptions<BackendApiSettings> settings;
    private IMapper mapper;

    public UpdateCheckCommandHandler(IAppVersionsRepository appVersionsRepository, IApplicationRepository applicationRepository, 
        IOptions<SystemSettings> sysSettings, IOptions<BackendApiSettings> settings, IMapper mapper)
    {
        this.appVersionRepository = appVersionsRepository;
        this.applicationRepository = applicationRepository;
        this.sysSettings = sysSettings;
        this.settings = settings;
        this.mapper = mapper;
    }

    public async Task<Result<UpdateCheckResponse>> Handle(UpdateCheckCommand request, CancellationToken cancellationToken)
    {
        var rq = request.Data;
        var res = new UpdateCheckResponse
        {
            UpdaterEndpoint = request.HttpBaseUri + "/updater",
            FilesEndpoint = request.HttpBaseUri + "/appfiles",
            UpdaterExe = settings.Value.UpdaterExe,
        };

        var application = await applicationRepository.GetByCodeAsync(rq.ApplicationCode, cancellationToken);
        if (application == null)
        {
            return Result.Failure<UpdateCheckResponse>(AuthErrors.Application.NotFound(rq.ApplicationCode));
        }

        var appId = application.Id;

        // With an empty request id the file comparison is skipped, so NeedsUpdate keeps its
        // default and Updates stays unset. A start token is still issued.
        if (rq.RequestId != Guid.Empty)
        {
            var latestVersion = await appVersionRepository.GetLatestByAppIdAsync(appId, rq.ReleaseOnly, cancellationToken);
            if (latestVersion == null)
            {
                return Result.Failure<UpdateCheckResponse>(UpdateErrors.AppVersion.NoVersionFound(appId, rq.ReleaseOnly));
            }

            // Any exception from building or mapping the update list is returned as a failure
            // result instead of being thrown to the caller.
            try
            {
                var needUpdates = UpdateHelper.BuildUpdates(rq.Files, latestVersion.Files);
                // Update instructions are mapped and NeedsUpdate is set only when the comparison
                // yields at least one entry.
                if (needUpdates.Any())
                {
                    res.NeedsUpdate = true;
                    res.Updates = mapper.MapList<UpdateFileInstructionDto>(needUpdates);
                }
            }
            catch (Exception ex)
            {
                return Result.Failure<UpdateCheckResponse>(ApplicationErrors.ExceptionOccured(ex));
            }
        }

        // The token holds the mapped application and the generic AD password from system settings.
        // It is serialized to JSON before it is encrypted.
        var startToken = new StartTokenResponse 
        {
            Application = mapper.Map<ApplicationResponse>(application),
            AdGenericPassword = sysSettings.Value.AdGenericPassword
        };

        var jsonStartToken = JsonSerializer.Serialize(startToken);
        // Encrypt receives the application code and the request id, so the token is tied to the
        // values this request sent.
        res.StartToken = jsonStartToken.Encrypt(rq.ApplicationCode, rq.RequestId);

        return Result.Success(res);
    }
}
