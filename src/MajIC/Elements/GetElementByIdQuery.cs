/*
 * Looks up one element by its identifier through the element repository and, when it exists, maps
 * it to an ElementResponse. A missing element becomes a failed result carrying a not-found error
 * built from the requested id. The handler keeps no state beyond the repository and mapper it
 * receives.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Primitives;
using Lordaren.InfraElevage.MajIC.Errors;
using Lordaren.InfraElevage.MajIC.DTOs;
using Lordaren.InfraElevage.MajIC.Entities;
using Lordaren.InfraElevage.MajIC.Repositories;
using Lordaren.InfraElevage.MajIC.StrongIds;
using GallaTor.Mapping;
using System;
using System.Threading.Tasks;

namespace Lordaren.InfraElevage.MajIC.Elements;

public sealed record GetElementByIdQuery(ElementId ElemId)
    : IAppQuery<Result<ElementResponse>>;

internal class GetElementByIdQueryHandler : IAppQueryHandler<GetElementByIdQuery, Result<ElementResponse>>
{
    private readonly IElementsRepository _elementsRepository;
    private readonly IMapper _mapper;

    public GetElementByIdQueryHandler(IElementsRepository elementsRepository, IMapper mapper)
    {
        _elementsRepository = elementsRepository;
        _mapper = mapper;
    }

    public async Task<Result<ElementResponse>> Handle(GetElementByIdQuery request, CancellationToken cancellationToken)
    {
        Element? element = await _elementsRepository.GetByIdAsync(request.ElemId, cancellationToken);

        // A null from the repository is the only failure case here, and it returns before any
        // mapping is attempted.
        if (element is null)
        {
            return Result.Failure<ElementResponse>(MajIcErrors.Element.NotFound(request.ElemId));
        }

        ElementResponse response = _mapper.Map<ElementResponse>(element);
        // Returning the response directly relies on the Result type converting an ElementResponse
        // into a successful result.
        return response;
    }
}
