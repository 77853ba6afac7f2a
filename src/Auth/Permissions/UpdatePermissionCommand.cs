/*
 * Updates the flags of an existing permission. The entity is loaded by id, and its Update method
 * receives the seven values from the request. The repository then saves the entity and returns the
 * stored one, which is mapped to a PermissionResponse. A missing permission and a failed save each
 * give a distinct failure.
 */
using Lordaren.Authentication.DTOs;
using Lordaren.Authentication.Entities;
using Lordaren.Authentication.Errors;
using Lordaren.Authentication.Repositories;
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;

namespace Lordaren.InfraElevage.Auth.Permissions;
/// <summary>
/// Unlike the read queries, the id already arrives as a PermissionId, so no conversion is needed.
/// </summary>
public sealed record UpdatePermissionCommand(PermissionId Id, UpdatePermissionRequest Data) : IAppCommand<Result<PermissionResponse>>;
internal class UpdatePermissionCommandHandler : IAppCommandHandler<UpdatePermissionCommand, Result<PermissionResponse>>
{
    private IPermissionRepository _permissionRepository;
    private GallaTor.Mapping.IMapper _mapper;

    public UpdatePermissionCommandHandler(IPermissionRepository permissionRepository, GallaTor.Mapping.IMapper mapper)
    {
        _permissionRepository = permissionRepository;
        _mapper = mapper;
    }

    public async Task<Result<PermissionResponse>> Handle(UpdatePermissionCommand request, CancellationToken cancellationToken)
    {
        UpdatePermissionRequest data = request.Data;

        Permission? permission = await _permissionRepository.GetByIdAsync(request.Id, cancellationToken);
        if (permission is null)
        {
            return Result.Failure<PermissionResponse>(AuthErrors.Permission.NotFound(request.Id));
        }

        // All seven values are passed by position, so their order must match the parameters of
        // Permission.Update.
        permission.Update(data.Acces, data.Visualisation, data.Execution, data.Ajout, data.Modification, data.Suppression, data.Special);

        Permission? entity = await _permissionRepository.UpdateGetEntityAsync(permission, cancellationToken);
        // A null from UpdateGetEntityAsync is treated as a save failure and reported through
        // EntityErrors.SaveError for the Update operation.
        if (entity is null)
        {
            return Result.Failure<PermissionResponse>(EntityErrors.SaveError(RepositoryOperations.Update, permission, request.Id));
        }
        return Result.Success<PermissionResponse>(_mapper.Map<PermissionResponse>(entity));
    }
}
