/*
 * Lists the resources that the repository reports as available for a given role. The role is
 * loaded first, and the loaded entity, not its id, is what the resource query receives. An unknown
 * role id yields a role not-found failure before any resource query runs.
 */
using Lordaren.Authentication.DTOs;
using Lordaren.Authentication.Repositories;
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using GallaTor.Mapping;
using Lordaren.Authentication.Errors;

namespace Lordaren.InfraElevage.Auth.Ressources;

public sealed record GetRessourcesDispoRoleQuery(RoleId RoleId) : IAppQuery<Result<IReadOnlyCollection<RessourceResponse>>>;

internal class GetRessourcesDispoRoleQueryHandler : IAppQueryHandler<GetRessourcesDispoRoleQuery, Result<IReadOnlyCollection<RessourceResponse>>>
{
    private readonly IRessourceRepository _ressourceRepository;
    private readonly IRoleRepository _roleRepository;
    private readonly IMapper _mapper;

    public GetRessourcesDispoRoleQueryHandler(IRessourceRepository ressourceRepository, IRoleRepository roleRepository, IMapper mapper)
    {
        _ressourceRepository = ressourceRepository;
        _roleRepository = roleRepository;
        _mapper = mapper;
    }

    public async Task<Result<IReadOnlyCollection<RessourceResponse>>> Handle(GetRessourcesDispoRoleQuery request, CancellationToken cancellationToken)
    {
        // The role must be resolved before the resource query because that query takes the role
        // entity as its argument.
        var role = await _roleRepository.GetByIdAsync(request.RoleId, cancellationToken);
        if (role == null)
        {
            return Result.Failure<IReadOnlyCollection<RessourceResponse>> (AuthErrors.Role.NotFound(request.RoleId) );
        }
        var ressources = await _ressourceRepository.GetAllDispoForRoleAsync(role, cancellationToken);
        // Whatever the repository returns is mapped in one pass. The result is then wrapped as a
        // read-only view and a Result by Result.Create.
        var response = _mapper.MapList<RessourceResponse>(ressources);
        return Result.Create(response.AsReadOnly());
    }
}
