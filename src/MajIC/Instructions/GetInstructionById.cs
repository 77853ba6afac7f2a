/*
 * Reads one instruction by id and maps it to an InstructionResponse. It returns a not-found
 * failure when the repository finds nothing. Unlike create and delete, no user id is taken or
 * checked.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using Lordaren.InfraElevage.MajIC.DTOs;
using Lordaren.InfraElevage.MajIC.Repositories;
using Lordaren.InfraElevage.MajIC.StrongIds;
using GallaTor.Mapping;
using Lordaren.InfraElevage.MajIC.Entities;
using Lordaren.InfraElevage.MajIC.Errors;

namespace Lordaren.InfraElevage.MajIC.Instructions;

#region "Query"
public sealed record GetInstructionByIdQuery(InstructionId InstructionId) : IAppQuery<Result<InstructionResponse>>;
#endregion

#region "Handler"

internal class GetInstructionByIdQueryHandler : IAppQueryHandler<GetInstructionByIdQuery, Result<InstructionResponse>>
{
    public GetInstructionByIdQueryHandler(IInstructionsRepository instructionsRepository, IMapper mapper)
    {
        _instructionsRepository = instructionsRepository;
        _mapper = mapper;
    }

    public async Task<Result<InstructionResponse>> Handle(GetInstructionByIdQuery request, CancellationToken cancellationToken)
    {
        // The is-not type pattern both rejects null and binds the non-null entity in one step, so
        // instructionEntity is only in scope as a real Instruction.
        if (await _instructionsRepository.GetByIdAsync(request.InstructionId, cancellationToken) is not Instruction instructionEntity)
            return Result.Failure<InstructionResponse>(MajIcErrors.Instruction.NotFound(request.InstructionId));

        InstructionResponse instructionResponse = _mapper.Map<InstructionResponse>(instructionEntity);

        // Returning the bare response compiles only through an implicit conversion from the value
        // to Result<InstructionResponse>, which produces a successful result.
        return instructionResponse;
    }
    private readonly IInstructionsRepository _instructionsRepository;
    private readonly IMapper _mapper;
}
#endregion
