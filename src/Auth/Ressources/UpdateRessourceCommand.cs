using Lordaren.Authentication.Entities;
using Lordaren.Authentication.Repositories;
using Lordaren.Authentication.DTOs;
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Mapping;
using Lordaren.Authentication.Errors;

namespace Lordaren.InfraElevage.Auth.Ressources;

public sealed record UpdateRessourceCommand(GallaTor.Domain.Authorization.StrongIds.RessourceId Id, RessourceRequest Data) : IAppCommand<Result<RessourceResponse >>;

internal class UpdateRessourceCommandHandler : IAppCommandHandler<UpdateRessourceCommand,Result<RessourceResponse >>
{
	private IRessourceRepository _repRessource;
	private IMapper _mapper;

	public UpdateRessourceCommandHandler(IRessourceRepository ressourceRepository,
		IMapper mapper)
	{
		_repRessource = ressourceRepository;
		_mapper = mapper;
	}


	public async Task<Result<RessourceResponse>> Handle(UpdateRessourceCommand request, CancellationToken cancellationToken)
	{
		RessourceRequest requestData = request.Data;
		var appId = new GallaTor.Domain.Authorization.StrongIds.ApplicationId(value: requestData.ApplicationId);

		// The duplicate-code check excludes the resource being updated, so keeping its own code is
		// not reported as a clash; it runs before the existence check, so an unknown id with a
		// taken code reports CodeExists rather than NotFound.
		var exists = await _repRessource.CodeExistsAsync(applicationId: appId, code: requestData.Code, excludeId: request.Id, cancellationToken);
		if (exists)
		{
			// Codes must be unique per application, hence the error carries both the application
			// id and the code.
			return Result.Failure<RessourceResponse>(error: AuthErrors.Ressource.CodeExists(applicationId: appId, code: requestData.Code));
		}

		// récupération de l'entité
		Ressource? entity = await _repRessource.GetByIdAsync(id: request.Id, cancellationToken: cancellationToken);
		// verification que l'entité existe
		if (entity == null)
		{
			return Result.Failure<RessourceResponse>(error: AuthErrors.Ressource.NotFound(id: request.Id));
		}
		// mise à jour de l'entité

		entity.Update(applicationId: appId, code: requestData.Code,
			libelle: requestData.Libelle);

		// mise à jour de l'enityté en retournant le résultat
		var updatedEntity = await _repRessource.UpdateGetEntityAsync(
			entity: entity,
			cancellationToken: cancellationToken);
		//verification que le résultat n'est pas null
		if (updatedEntity == null)
			// si null, retour d'un échec de sauvegarde
			return Result.Failure<RessourceResponse>(error: EntityErrors.SaveError(operation: GallaTor.Domain.Repositories.RepositoryOperations.Update, entity: entity, entityKey: request.Id));


		// mapper vers le DTO de réponse - on retourne le DTO, pas l'entité domain
		var response = _mapper.Map<RessourceResponse>(source: updatedEntity);

		// The response is built from the entity returned by the repository after saving, not from
		// the one modified in memory.
		return Result.Success<RessourceResponse>(value: response);





	}
}
