/*
 * Looks up a single resource by its strongly typed id and maps it to a response. An absent
 * resource becomes a not-found failure instead of a null response.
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

public sealed record GetRessourceByIdQuery(RessourceId Id) : IAppQuery<Result<RessourceResponse>>;

internal class GetRessourceByIdQueryHandler : IAppQueryHandler<GetRessourceByIdQuery, Result<RessourceResponse>>
{
    private readonly IRessourceRepository _ressourceRepository;
    private readonly IMapper _mapper;

    public GetRessourceByIdQueryHandler(IRessourceRepository ressourceRepository, IMapper mapper)
    {
        _ressourceRepository = ressourceRepository;
        _mapper = mapper;
    }

    public async Task<Result<RessourceResponse>> Handle(GetRessourceByIdQuery request, CancellationToken cancellationToken)
    {
        var ressource = await _ressourceRepository.GetByIdAsync(request.Id, cancellationToken);
        // Returning early here means the mapper is only called with an entity that exists.
        if (ressource is null)
        {
            return Result.Failure<RessourceResponse>(AuthErrors.Ressource.NotFound(request.Id) );
        }
        // The mapped response is converted implicitly to the Result return type.
        return _mapper.Map<RessourceResponse>(ressource);
    }
}
