/*
 * Returns the permissions a user holds within one application. The user and the application are
 * each loaded to confirm they exist before the repository query that combines the two ids. Each
 * missing entity produces its own not-found failure.
 */
using Lordaren.Authentication.DTOs;
using Lordaren.Authentication.Errors;
using Lordaren.Authentication.Repositories;
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;

namespace Lordaren.InfraElevage.Auth.Permissions;
/// <summary>
/// UserId and AppId arrive as plain integers and become strong ids in the handler.
/// </summary>
public sealed record GetPermissionsFromUserQuery(int UserId, int AppId) : IAppQuery<Result<IReadOnlyCollection<PermissionResponse>>>;
internal class GetPermissionsFromUserQueryHandler : IAppQueryHandler<GetPermissionsFromUserQuery, Result<IReadOnlyCollection<PermissionResponse>>>
{
    private IPermissionRepository _permissionRepository;
    private IApplicationRepository _applicationRepository;
    private IUserRepository _userRepository;
    private GallaTor.Mapping.IMapper _mapper;

    public GetPermissionsFromUserQueryHandler(IPermissionRepository permissionRepository, IApplicationRepository applicationRepository, IUserRepository userRepository, GallaTor.Mapping.IMapper mapper)
    {
        _permissionRepository = permissionRepository;
        _applicationRepository = applicationRepository;
        _userRepository = userRepository;
        _mapper = mapper;
    }

    public async Task<Result<IReadOnlyCollection<PermissionResponse>>> Handle(GetPermissionsFromUserQuery request, CancellationToken cancellationToken)
    {
        UserId userId = new UserId(request.UserId);
        Authentication.Entities.User? user = await _userRepository.GetByIdAsync(userId, cancellationToken);
        if (user is null)
        {
            return Result.Failure<IReadOnlyCollection<PermissionResponse>>(AuthErrors.User.NotFound(userId));
        }

        // The application is checked only after the user, so when both are missing only the user
        // error is reported. For example, with UserId 5 and AppId 3 and no user 5, the result
        // carries AuthErrors.User.NotFound and the application is never read.
        ApplicationId appId = new ApplicationId(request.AppId);
        Authentication.Entities.Application? app = await _applicationRepository.GetByIdAsync(appId, cancellationToken);
        if (app is null)
        {
            return Result.Failure<IReadOnlyCollection<PermissionResponse>>(AuthErrors.Application.NotFound(appId));
        }

        // The user id is passed first and the application id second.
        var permissions = await _permissionRepository.GetAllForAppAndUserAsync(userId, appId, cancellationToken);

        var response = _mapper.MapList<PermissionResponse>(permissions);
        return Result.Create<IReadOnlyCollection<PermissionResponse>>(response.AsReadOnly());
    }
}
