/*
 * Fetches one programme by its strongly typed identifier and maps it to a ProgrammeResponse,
 * returning a not-found failure that carries the requested identifier when the repository finds
 * nothing.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Primitives;
using GallaTor.Mapping;
using Lordaren.InfraElevage.MajIC.DTOs;
using Lordaren.InfraElevage.MajIC.Entities;
using Lordaren.InfraElevage.MajIC.Errors;
using Lordaren.InfraElevage.MajIC.Repositories;
using MediatR;

namespace Lordaren.InfraElevage.MajIC.Programmes;

using Responses = Result<ProgrammeResponse>;

public sealed record GetProgrammeByIdQuery(StrongIds.ProgrammeId ProgId) : IAppQuery<Responses>;

internal class GetProgrammeByIdQueryHandler(IProgrammesRepository programmesRepository, IMapper mapper)
    : IAppQueryHandler<GetProgrammeByIdQuery, Responses>
{
    private readonly IProgrammesRepository _programmes = programmesRepository;
    private readonly IMapper _mapper = mapper;

    public async Task<Responses> Handle(GetProgrammeByIdQuery request,
                                        CancellationToken cancellationToken)
    {
        Programme? programme = await _programmes.GetByIdAsync(request.ProgId, cancellationToken);
        if (programme == null)
        {
            return Result.Failure<ProgrammeResponse>(MajIcErrors.Programme.NotFound(request.ProgId));
        }

        // The mapped response is returned directly, relying on an implicit conversion from
        // ProgrammeResponse to the Result type named by the Responses alias.
        return _mapper.Map<ProgrammeResponse>(programme);
    }
}
