/*
 * Lists every programme the repository returns as ProgrammeResponse objects, wrapped in a
 * read-only collection inside a Result. The query is a plain MediatR request rather than one of
 * the application query abstractions used by the single-programme lookup.
 */
using GallaTor.Domain.Primitives;
using GallaTor.Mapping;
using Lordaren.InfraElevage.MajIC.DTOs;
using Lordaren.InfraElevage.MajIC.Entities;
using Lordaren.InfraElevage.MajIC.Repositories;
using MediatR;

namespace Lordaren.InfraElevage.MajIC.Programmes;

using Responses = Result<IReadOnlyCollection<ProgrammeResponse>>;

public record GetProgrammesQuery() : IRequest<Responses>;

internal class GetProgrammesQueryHandler(IProgrammesRepository programmesRepository, IMapper mapper)
    : IRequestHandler<GetProgrammesQuery, Responses>
{
    private readonly IProgrammesRepository _programmes = programmesRepository;
    private readonly IMapper _mapper = mapper;

    public async Task<Responses> Handle(GetProgrammesQuery request,
                                            CancellationToken cancellationToken)
    {
        IReadOnlyCollection<Programme> programmes = await _programmes.GetAllAsync(cancellationToken);
        List<ProgrammeResponse> list = _mapper.MapList<ProgrammeResponse>(programmes);
        // AsReadOnly exposes the mapped list through a read-only wrapper so callers cannot add or
        // remove entries.
        return Result.Create<IReadOnlyCollection<ProgrammeResponse>>(list.AsReadOnly());
    }
}
