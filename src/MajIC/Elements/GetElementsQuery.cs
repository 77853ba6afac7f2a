/*
 * Reads every element from the repository and maps the whole set to ElementResponse objects,
 * returned as a read-only collection. Unlike the single-element query, it uses MediatR's IRequest
 * and IRequestHandler directly. The handler raises no error of its own, even when the repository
 * holds no elements.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Primitives;
using Lordaren.InfraElevage.MajIC.DTOs;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lordaren.InfraElevage.MajIC.Repositories;
using Lordaren.InfraElevage.MajIC.Entities;
using MediatR;
using GallaTor.Mapping;
using Lordaren.InfraElevage.MajIC.Errors;

namespace Lordaren.InfraElevage.MajIC.Elements;

public record GetElementsQuery
    : IRequest<Result<IReadOnlyCollection<ElementResponse>>>;

internal class GetElementsQueryHandler
    : IRequestHandler<GetElementsQuery, Result<IReadOnlyCollection<ElementResponse>>>
{
    private readonly IElementsRepository _elementsRepository;
    private readonly IMapper _mapper;

    public GetElementsQueryHandler(IElementsRepository elementsRepository, IMapper mapper)
    {
        _elementsRepository = elementsRepository;
        _mapper = mapper;
    }

    public async Task<Result<IReadOnlyCollection<ElementResponse>>> Handle(GetElementsQuery request, CancellationToken cancellationToken)
    {
        //On récupère les éléments
        IReadOnlyCollection<Element> elements = await _elementsRepository.GetAllAsync( cancellationToken);

        //On mappe
        List<ElementResponse> responses = _mapper.MapList<ElementResponse>(elements);

        // AsReadOnly wraps the mapped list in a read-only view, so callers cannot add or remove
        // entries through the returned collection.
        return Result.Create<IReadOnlyCollection<ElementResponse>>(responses.AsReadOnly());
    }
}
