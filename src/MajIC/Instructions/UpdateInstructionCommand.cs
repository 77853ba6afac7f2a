/*
 * Applies new settings to an existing instruction and saves them on behalf of a user. The handler
 * rejects a missing user, then loads the instruction by id and applies the request values through
 * UpdateParametrage. It saves with the user id and maps the entity the repository returns. Because
 * of this order, nothing is written when the user or the instruction is missing.
 */
using Lordaren.Authentication.Errors;
using Lordaren.InfraElevage.MajIC.DTOs;
using Lordaren.InfraElevage.MajIC.Errors;
using Lordaren.InfraElevage.MajIC.Repositories;
using Lordaren.InfraElevage.MajIC.StrongIds;

using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using GallaTor.Mapping;

namespace Lordaren.InfraElevage.MajIC.Instructions;

public sealed record UpdateInstructionCommand(InstructionId InstructionId,
											  InstructionUpdateRequest Data, UserId UserId)
: IAppCommand<Result<InstructionResponse>>;

internal class UpdateInstructionCommandHandler(IInstructionsRepository instructionsRepository, IMapper mapper)
	: IAppCommandHandler<UpdateInstructionCommand, Result<InstructionResponse>>
{
	private readonly IInstructionsRepository _instructionsRepository = instructionsRepository;
	private readonly IMapper _mapper = mapper;

	public async Task<Result<InstructionResponse>> Handle(UpdateInstructionCommand request, CancellationToken cancellationToken)
	{
		var data = request.Data;
		var userId = request.UserId;

		if (userId is null)
		{
			return Result.Failure<InstructionResponse>(AuthErrors.User.NoUser());
		}

		// DbConnexion is cast from its numeric request value to ConnexionRechargement below. The
		// cast itself does not reject numbers outside the defined values.
		var instruction = await _instructionsRepository.GetByIdAsync(request.InstructionId, cancellationToken);
		if (instruction is null)
		{
			return Result.Failure<InstructionResponse>(MajIcErrors.Instruction.NotFound(request.InstructionId));
		}

		// Update the instruction properties
		instruction.UpdateParametrage(
			dbConnexion: (ConnexionRechargement)data.DbConnexion,
			sqlText: data.SqlText,
			ordre: data.Ordre,
			avecDepartement: data.AvecDepartement,
			departement: data.Departement,
			timeOut: data.TimeOut
		);

		// Null means the update was not saved. Otherwise the repository's returned entity, not the
		// locally modified one, is what gets mapped.
		var result = await _instructionsRepository.UpdateGetEntityAsync(instruction, userId, cancellationToken);
		if (result is null)
		{
			return Result.Failure<InstructionResponse>(EntityErrors.SaveError(RepositoryOperations.Update, instruction, request.InstructionId));
		}

		// The mapped response is returned as is, so this relies on a conversion from
		// InstructionResponse to a successful Result.
		return _mapper.Map<InstructionResponse>(result);
	}
}
