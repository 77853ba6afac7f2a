/*
 * Deletes an instruction by id. The handler loads the instruction first, so an unknown id gives a
 * not-found failure instead of a failed delete. It then asks the repository to delete, and turns a
 * false result into a save error that names both the loaded entity and the id. On success the
 * Result carries no value.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using Lordaren.InfraElevage.MajIC.Errors;
using Lordaren.InfraElevage.MajIC.Repositories;
using Lordaren.InfraElevage.MajIC.StrongIds;
using GallaTor.Domain.Errors;

namespace Lordaren.InfraElevage.MajIC.Instructions;

#region "Command"

public sealed record DeleteInstructionCommand(
    InstructionId InstructionId
) : IAppCommand<Result>;
#endregion

#region "Handler"

internal class DeleteInstructionCommandHandler : IAppCommandHandler<DeleteInstructionCommand, Result>
{
    public DeleteInstructionCommandHandler(IInstructionsRepository instructionsRepository)
    {
        _instructionsRepository = instructionsRepository;
    }

    public async Task<Result> Handle(DeleteInstructionCommand request, CancellationToken cancellationToken)
    {
        // The loaded entity is used only for this existence check and to describe the entity in
        // the delete error below.
        var instr = await _instructionsRepository.GetByIdAsync(request.InstructionId, cancellationToken);
        if (instr is null)
        {
            return Result.Failure(MajIcErrors.Instruction.NotFound(request.InstructionId));
        }

        // False means the repository did not delete the row, even though it existed a moment
        // earlier.
        bool result = await _instructionsRepository.DeleteAsync(request.InstructionId, cancellationToken);
        if (!result)
        {
            return Result.Failure(EntityErrors.SaveError(RepositoryOperations.Delete, instr, request.InstructionId));
        }

        return Result.Success();
    }
    private readonly IInstructionsRepository _instructionsRepository;
}

#endregion
