/*
 * Builds an Element from a creation request, inserts it on behalf of the given user and maps the
 * stored entity back to a response. The command record carries the request data and the user id.
 * The handler first checks for a user, then picks a factory by panel type. It then calls the
 * repository insert and maps its result. A missing user or a failed insert comes back as a failure
 * result.
 */
using Lordaren.Authentication.Errors;
using Lordaren.InfraElevage.MajIC.DTOs;
using Lordaren.InfraElevage.MajIC.Entities;
using Lordaren.InfraElevage.MajIC.Errors;
using Lordaren.InfraElevage.MajIC.Repositories;
using Lordaren.InfraElevage.MajIC.StrongIds;

using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using GallaTor.Mapping;

namespace Lordaren.InfraElevage.MajIC.Elements;

public sealed record CreateElementCommand(ElementCreateRequest Data, UserId UserId)
: IAppCommand<Result<ElementResponse>>;

internal class CreateElementCommandHandler(IElementsRepository elementsRepository, IMapper mapper)
	: IAppCommandHandler<CreateElementCommand, Result<ElementResponse>>
{
	private readonly IElementsRepository _elementsRepository = elementsRepository;
	private readonly IMapper _mapper = mapper;

	public async Task<Result<ElementResponse>> Handle(CreateElementCommand request, CancellationToken cancellationToken)
	{
		var data = request.Data;
		var userId = request.UserId;
		if (userId is null)
		{
			return Result.Failure<ElementResponse>(AuthErrors.User.NoUser());
		}
		Element element;
		// The numeric panel type is cast to TypePanel. Titre panels keep only title, column and
		// row, so the description, procedures and reload mode sent with them are dropped.
		if ((TypePanel)data.TypePanel == TypePanel.Titre)
		{
			element = Element.CreateTitre(data.Titre, data.NumColonne, data.NumLigne);
		}
		else
		{
			// A C# enum cast does not reject numbers outside ModeRechargement's defined values.
			ModeRechargement modeRechargement = (ModeRechargement)data.ModeRechargement;
			element = Element.CreateElement(data.Titre, data.NumColonne, data.NumLigne, data.Description, data.ProcDebut, data.ProcFin, modeRechargement, data.BDProcDebut, data.BDProcFin);
		}
		// Null signals the insert failed. On success the response is built from the returned
		// entity, not the local one.
		Element? elementCreated = await _elementsRepository.InsertGetEntityAsync(element, userId, cancellationToken);
		if (elementCreated is null)
		{
			return Result.Failure<ElementResponse>(EntityErrors.SaveError(RepositoryOperations.Insert, element));
		}
		var response = _mapper.Map<ElementResponse>(elementCreated);
		return Result.Success<ElementResponse>(response);
	}
}
