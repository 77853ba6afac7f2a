/*
 * Ensures a link between a programme and an element exists, in the manner of an idempotent put.
 * The handler checks the user, confirms that both the programme and the element exist, then looks
 * up the link by its composite id and inserts it only when it is absent. An existing link is
 * returned unchanged, so repeating the command gives the same response without a second insert.
 * Both paths map the link to a ProgElementResponse.
 */
using System.Text.Json.Serialization;
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using Lordaren.InfraElevage.MajIC.DTOs;
using Lordaren.InfraElevage.MajIC.Entities;
using Lordaren.InfraElevage.MajIC.Errors;
using Lordaren.InfraElevage.MajIC.Repositories;
using Lordaren.InfraElevage.MajIC.StrongIds;
using Lordaren.Authentication.Errors;
using GallaTor.Domain.Errors;
using GallaTor.Mapping;

namespace Lordaren.InfraElevage.MajIC.ProgElements;

#region "Command"

/// <summary>
/// The nameof values pin the JSON keys to "ProgId" and "ElemId". UserId is excluded from JSON, so
/// it is never bound from a request body and must be set in code.
/// </summary>
public sealed record PutProgElementCommand(
    [property: JsonPropertyName(nameof(PutProgElementCommand.ProgId))] ProgrammeId ProgId,
    [property: JsonPropertyName(nameof(PutProgElementCommand.ElemId))] ElementId ElemId,
    [property: JsonIgnore] UserId? UserId
) : IAppCommand<Result<ProgElementResponse>>;
#endregion

#region "Handler"

internal class PutProgElementCommandHandler : IAppCommandHandler<PutProgElementCommand, Result<ProgElementResponse>>
{
    public PutProgElementCommandHandler(IProgElementsRepository progElementsRepository, IProgrammesRepository programmeRepository, IElementsRepository elementsRepository, IMapper mapper)
    {
        _progElementsRepository = progElementsRepository;
        _programmeRepository = programmeRepository;
        _elementsRepository = elementsRepository;
        _mapper = mapper;
    }

    public async Task<Result<ProgElementResponse>> Handle(PutProgElementCommand request, CancellationToken cancellationToken)
    {
        // The link key is built from the two ids. Its parts are reused for every lookup, so all
        // three queries refer to the same pair.
        ProgElementId id = new(request.ProgId, request.ElemId);
        UserId? userId = request.UserId;

        // The user id is needed only when inserting, but it is checked first, so even an existing
        // link is not returned without a user.
        if (userId is null)
            return Result.Failure<ProgElementResponse>(AuthErrors.User.NoUser());

        // The programme is checked before the element, so when both are missing only the programme
        // not-found error is reported.
        Programme? pro = await _programmeRepository.GetByIdAsync(id.ProgId, cancellationToken);
        if (pro is null)
            return Result.Failure<ProgElementResponse>(MajIcErrors.Programme.NotFound(id.ProgId));

        Element? elem = await _elementsRepository.GetByIdAsync(id.ElemId, cancellationToken);
        if (elem is null)
            return Result.Failure<ProgElementResponse>(MajIcErrors.Element.NotFound(id.ElemId));

        // A found link is left as is: no fields are updated, and it falls through straight to the
        // mapping.
        ProgElement? progElem = await _progElementsRepository.GetByIdAsync(id, cancellationToken);

        if (progElem is null)
        {
            // Create new
            ProgElement newProgElem = ProgElement.Create(id.ProgId, id.ElemId);
            // A null return means the insert did not produce an entity and becomes a save error
            // naming the new link.
            ProgElement? insertedProgElem = await _progElementsRepository.InsertGetEntityWithPkAsync(newProgElem, userId, cancellationToken);
            if (insertedProgElem is null)
                return Result.Failure<ProgElementResponse>(EntityErrors.SaveError(RepositoryOperations.Save, newProgElem));
            progElem = insertedProgElem;
        }

        return Result.Success(_mapper.Map<ProgElementResponse>(progElem));
    }
    private readonly IProgElementsRepository _progElementsRepository;
    private readonly IProgrammesRepository _programmeRepository;
    private readonly IElementsRepository _elementsRepository;
    private readonly IMapper _mapper;
}
#endregion
