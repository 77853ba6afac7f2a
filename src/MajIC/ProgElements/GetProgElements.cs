/*
 * Returns all elements of a programme as response DTOs. The handler fetches the programme's
 * elements from the repository, maps the list through the mapper, and wraps it read-only in a
 * result.
 */
using GallaTor.Domain.Primitives;
using GallaTor.Mapping;
using Lordaren.InfraElevage.MajIC.DTOs;
using Lordaren.InfraElevage.MajIC.Repositories;
using Lordaren.InfraElevage.MajIC.StrongIds;
using MediatR;

namespace Lordaren.InfraElevage.MajIC.ProgElements;

/// <summary>
/// Get Programme elements
/// </summary>
public record GetProgElementsQuery(ProgrammeId ProgId)
    : IRequest<Result<IReadOnlyCollection<ElementResponse>>>;

internal class GetProgElementsQueryHandler
    (IProgElementsRepository progElementsRepository
    , IMapper mapper)
    : IRequestHandler<GetProgElementsQuery, Result<IReadOnlyCollection<ElementResponse>>>
{
    private readonly IProgElementsRepository _progElementsRepository = progElementsRepository;
    private readonly IMapper _mapper = mapper;

    public async Task<Result<IReadOnlyCollection<ElementResponse>>> Handle(
        GetProgElementsQuery request
        , CancellationToken cancellationToken)
    {
        // No programme existence check is made here, so the outcome for an unknown programme id
        // depends only on what the repository returns.
        var progElements
            = await _progElementsRepository
                .GetAllByProgrammeAsync(request.ProgId, cancellationToken);

        // AsReadOnly wraps the mapped list so callers cannot add or remove items through the
        // returned collection.
        var result
            = _mapper
                .MapList<ElementResponse>(progElements)
                .AsReadOnly();

        return Result.Create<IReadOnlyCollection<ElementResponse>>(result);
    }
}
