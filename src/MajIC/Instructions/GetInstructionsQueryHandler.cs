/*
 * Returns every instruction as a response DTO. The handler reads all instructions from the
 * repository, maps the list and wraps it in a successful Result. Nothing in the query object is
 * read.
 */
using Lordaren.InfraElevage.MajIC.DTOs;
using Lordaren.InfraElevage.MajIC.Repositories;

using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Primitives;

using MediatR;

namespace Lordaren.InfraElevage.MajIC.Instructions;
/// <summary>
/// This handler implements MediatR's IRequestHandler directly rather than the application's command
/// handler abstraction.
/// </summary>
internal class GetInstructionsQueryHandler(IInstructionsRepository instructionsRepository, GallaTor.Mapping.IMapper mapper)
	: IRequestHandler<GetInstructionsQuery, Result<IReadOnlyCollection<InstructionResponse>>>
{
	private readonly IInstructionsRepository _instructionsRepository = instructionsRepository;
	private readonly GallaTor.Mapping.IMapper _mapper = mapper;

	public async Task<Result<IReadOnlyCollection<InstructionResponse>>> Handle(GetInstructionsQuery request, CancellationToken cancellationToken)
	{
		var instructions = await _instructionsRepository.GetAllAsync(cancellationToken);
		var response = _mapper.MapList<InstructionResponse>(instructions);
		return Result.Create(response.AsReadOnly());
	}
}
