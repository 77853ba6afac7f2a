/*
 * Applies an update request to an existing element and saves it on behalf of a user, returning the
 * saved element as an ElementResponse. The handler checks the user id, loads the element, applies
 * title, position and settings through the entity's own update methods, then saves through a
 * repository call that hands back the stored entity. Each failed check returns early, so nothing
 * is saved unless the element exists.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using Lordaren.Authentication.Errors;
using Lordaren.InfraElevage.MajIC.DTOs;
using Lordaren.InfraElevage.MajIC.Entities;
using Lordaren.InfraElevage.MajIC.Errors;
using Lordaren.InfraElevage.MajIC.Repositories;
using Lordaren.InfraElevage.MajIC.StrongIds;
using GallaTor.Mapping;

namespace Lordaren.InfraElevage.MajIC.Elements;

public sealed record UpdateElementCommand(
    ElementId ElemId,
    ElementUpdateRequest Data,
    UserId UserId) : IAppCommand<Result<ElementResponse>>;

internal class UpdateElementCommandHandler : IAppCommandHandler<UpdateElementCommand, Result<ElementResponse>>
{
    private readonly IElementsRepository _elementsRepository;
    private readonly IMapper _mapper;

    public UpdateElementCommandHandler(IElementsRepository elementsRepository, IMapper mapper)
    {
        _elementsRepository = elementsRepository;
        _mapper = mapper;
    }

    public async Task<Result<ElementResponse>> Handle(UpdateElementCommand request, CancellationToken cancellationToken)
    {
        ElementUpdateRequest elementRequest = request.Data;
        UserId? userId = request.UserId;

        // Vérification que l'utilisateur est valide
        if (userId is null)
        {
            // A command carrying a null user id stops here, before any repository call.
            return Result.Failure<ElementResponse>(AuthErrors.User.NoUser());
        }

        // Vérification que l'élément existe
        Element? element = await _elementsRepository.GetByIdAsync(request.ElemId, cancellationToken);
        if (element is null)
        {
            return Result.Failure<ElementResponse>(MajIcErrors.Element.NotFound(request.ElemId));
        }

        // Mise à jour des données
        element.UpdateTitre(elementRequest.Titre);
        element.UpdatePosition(elementRequest.NumColonne, elementRequest.NumLigne);
        // The request's ModeRechargement value is cast to the ModeRechargement enum; a C# enum
        // cast also accepts values that match no declared member.
        element.UpdateParametrage(
            elementRequest.Description, 
            elementRequest.ProcDebut, 
            elementRequest.ProcFin, 
            (ModeRechargement) elementRequest.ModeRechargement, 
            elementRequest.BDProcDebut, 
            elementRequest.BDProcFin);

        // Enregistrement
        Element? result = await _elementsRepository.UpdateGetEntityAsync(element, userId, cancellationToken);

        // A null from the save is treated as a failed update, and the error refers to the element
        // as modified in memory.
        if (result is null)
        {
            return Result.Failure<ElementResponse>(EntityErrors.SaveError(RepositoryOperations.Update, element, request.ElemId));
        }

        // Résultat
        ElementResponse response = _mapper.Map<ElementResponse>(result);

        // The response is mapped from the entity returned by the save, not the local copy.
        return response;
    }
}
