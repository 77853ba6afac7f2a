/*
 * Creates an instruction attached to an existing table and returns it as an InstructionResponse.
 * The handler checks in a fixed order: first the user, then the table named in the request data,
 * then the insert. Each failing check returns a failed Result instead of throwing, so a request
 * without a user fails before any repository call is made. The entity is built from the request
 * fields and inserted together with the user id, and the entity the repository returns is what
 * gets mapped into the response.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using Lordaren.InfraElevage.Domain.Enums;
using Lordaren.InfraElevage.MajIC.DTOs;
using Lordaren.InfraElevage.MajIC.Entities;
using Lordaren.InfraElevage.MajIC.Errors;
using Lordaren.InfraElevage.MajIC.Repositories;
using Lordaren.InfraElevage.MajIC.StrongIds;
using Lordaren.Authentication.Errors;
using GallaTor.Domain.Errors;
using GallaTor.Mapping;

namespace Lordaren.InfraElevage.MajIC.Instructions;

#region "Command"

public sealed record CreateInstructionCommand(
    InstructionCreateRequest Data,
    UserId? UserId
) : IAppCommand<Result<InstructionResponse>>;
#endregion

#region "Handler"

internal class CreateInstructionCommandHandler : IAppCommandHandler<CreateInstructionCommand, Result<InstructionResponse>>
{
    public CreateInstructionCommandHandler(IInstructionsRepository instructionsRepository, ITablesRepository tablesRepository, IMapper mapper)
    {
        _instructionsRepository = instructionsRepository;
        _tablesRepository = tablesRepository;
        _mapper = mapper;
    }

    public async Task<Result<InstructionResponse>> Handle(CreateInstructionCommand request, CancellationToken cancellationToken)
    {
        InstructionCreateRequest data = request.Data;
        UserId? userId = request.UserId;

        // The user id is needed for the insert further down, so it is checked before any lookup to
        // fail fast.
        if (userId is null)
            return Result.Failure<InstructionResponse>(AuthErrors.User.NoUser());

        // The request carries the raw table id, which is wrapped in the strong TableId type for
        // the lookup and for the new entity.
        TableId tableId = new(data.TableId);
        Table? table = await _tablesRepository.GetByIdAsync(tableId, cancellationToken);
        if (table is null)
            return Result.Failure<InstructionResponse>(MajIcErrors.Table.NotFound(tableId));

        // Create the new Instruction
        Instruction ins = Instruction.Create(tableId, (ConnexionRechargement)data.DbConnexion, data.SqlText, data.Ordre, data.AvecDepartement, data.Departement, data.TimeOut);
        // A null return means the insert did not produce an entity and is reported as a save error
        // carrying the unsaved entity.
        Instruction? insert = await _instructionsRepository.InsertGetEntityAsync(ins, userId, cancellationToken);
        if (insert is null)
            return Result.Failure<InstructionResponse>(EntityErrors.SaveError(RepositoryOperations.Save, ins));

        // The mapping uses the entity returned by the repository, not the local ins.
        return Result.Success(_mapper.Map<InstructionResponse>(insert));
    }

    private readonly IInstructionsRepository _instructionsRepository;
    private readonly ITablesRepository _tablesRepository;
    private readonly IMapper _mapper;
}
#endregion
