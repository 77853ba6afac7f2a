/*
 * Returns the permissions linked to one ressource after confirming that the ressource exists, and
 * maps the stored entities to PermissionResponse objects. An unknown id gives a failure result,
 * not a successful empty collection.
 */
using Lordaren.Authentication.DTOs;
using Lordaren.Authentication.Errors;
using Lordaren.Authentication.Repositories;
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;

namespace Lordaren.InfraElevage.Auth.Permissions;

internal class GetPermissionsFromRessourceQueryHandler : IAppQueryHandler<GetPermissionsFromRessourceQuery, Result<IReadOnlyCollection<PermissionResponse>>>
{
    private IPermissionRepository _permissionRepository;
    private IRessourceRepository _ressourceRepository;
    private GallaTor.Mapping.IMapper _mapper;

    public GetPermissionsFromRessourceQueryHandler(IPermissionRepository permissionRepository, IRessourceRepository ressourceRepository, GallaTor.Mapping.IMapper mapper)
    {
        _permissionRepository = permissionRepository;
        _ressourceRepository = ressourceRepository;
        _mapper = mapper;
    }

    public async Task<Result<IReadOnlyCollection<PermissionResponse>>> Handle(GetPermissionsFromRessourceQuery request, CancellationToken cancellationToken)
    {
        // One RessourceId is built from the query's integer and reused for the existence check,
        // the permission lookup and the not-found error.
        RessourceId ressourceId = new RessourceId(request.Id);
        Authentication.Entities.Ressource? ressource = await _ressourceRepository.GetByIdAsync(ressourceId, cancellationToken);
        // Only a missing ressource fails here. An existing ressource with no permissions falls
        // through to a successful result.
        if (ressource is null)
        {
            return Result.Failure<IReadOnlyCollection<PermissionResponse>>(AuthErrors.Ressource.NotFound(ressourceId));
        }

        var permissions = await _permissionRepository.GetAllByRessourceAsync(ressourceId, cancellationToken);

        var response = _mapper.MapList<PermissionResponse>(permissions);
        // The mapped list is wrapped read-only so the result matches IReadOnlyCollection and
        // callers cannot add or remove items through it.
        return Result.Create<IReadOnlyCollection<PermissionResponse>>(response.AsReadOnly());
    }
}
