/*
 * Creates a resource for an application from request data. It rejects a code already present for
 * that application, builds the entity, inserts it and maps the stored entity to a response. Each
 * failure is returned as a Result rather than thrown.
 */
using Lordaren.Authentication.Entities;
using Lordaren.Authentication.Errors;
using Lordaren.Authentication.Repositories;
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using GallaTor.Mapping;
using Lordaren.Authentication.DTOs;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Entities;
namespace Lordaren.InfraElevage.Auth.Ressources;

public sealed record CreateRessourceCommand(RessourceRequest Data) : IAppCommand<Result<RessourceResponse>>;

internal class CreateRessourceCommandHandler : IAppCommandHandler<CreateRessourceCommand, Result<RessourceResponse>>
{
    private readonly IRessourceRepository _ressourceRepository;
    private readonly IMapper _mapper;

    public CreateRessourceCommandHandler(IRessourceRepository ressourceRepository, IMapper mapper)
    {
        _ressourceRepository = ressourceRepository;
        _mapper = mapper;
    }

    public async Task<Result<RessourceResponse>> Handle(CreateRessourceCommand request, CancellationToken cancellationToken)
    {
        var data = request.Data;
        var appId = new ApplicationId(data.ApplicationId);
        // The duplicate check uses the pair of application id and code, and runs before the entity
        // is built, so a duplicate never reaches the insert.
        var exists = await _ressourceRepository.CodeExistsAsync(appId, data.Code, cancellationToken);
        if (exists)
        {
            return Result.Failure<RessourceResponse>(AuthErrors.Ressource.CodeExists(appId, data.Code));
        }
        var newRessource = Ressource.Create(appId, data.Code, data.Libelle);
        var ressource = await _ressourceRepository.InsertGetEntityAsync(newRessource, cancellationToken);
        // A null from the insert becomes a save error that carries the unsaved entity.
        if (ressource is null)
        {
            return Result.Failure<RessourceResponse>(EntityErrors.SaveError(RepositoryOperations.Insert, newRessource));
        }
        // The response is mapped from the entity returned by the insert, not the one built above.
        // It is converted implicitly to the Result return type.
        return _mapper.Map<RessourceResponse>(ressource);
    }
}
