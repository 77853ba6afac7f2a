/*
 * Lists resources as read-only response collections, filtered by application when the query names
 * one and unfiltered otherwise. Both branches map the entities with the same mapper and wrap the
 * list with Result.Create. Neither branch checks for an empty list, so finding no resources is not
 * treated as an error here.
 */
using Lordaren.Authentication.DTOs;
using Lordaren.Authentication.Repositories;
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Primitives;
using GallaTor.Mapping;

namespace Lordaren.InfraElevage.Auth.Ressources;

internal class GetRessourcesQueryHandler : IAppQueryHandler<GetRessourcesQuery, Result<IReadOnlyCollection<RessourceResponse>>>
{
	private IRessourceRepository _repRessource;
	private IMapper _mapper;

	public GetRessourcesQueryHandler(IRessourceRepository ressourceRepository,
		IMapper mapper)
	{
		_repRessource = ressourceRepository;
		_mapper = mapper;
	}
	public async Task<Result<IReadOnlyCollection<RessourceResponse>>> Handle(GetRessourcesQuery request,
		CancellationToken cancellationToken)
	{
		// A null ApplicationId means no filter: ApplicationId 3 loads only the resources of
		// application 3, while null loads every resource.
		if (request.ApplicationId.HasValue == true)
		{
			ApplicationId applicationId = new ApplicationId(value: request.ApplicationId.Value);
			var entities = await _repRessource.GetAllByApplicationAsync(applicationId: applicationId, cancellationToken: cancellationToken);
			var ressources = _mapper.MapList<RessourceResponse>(source: entities);
			return Result.Create(value: ressources.AsReadOnly());
		}
		var allEntities = await _repRessource.GetAllAsync(cancellationToken: cancellationToken);
		var allRessources = _mapper.MapList<RessourceResponse>(source: allEntities);
		return Result.Create(value: allRessources.AsReadOnly());
		


	}
}
