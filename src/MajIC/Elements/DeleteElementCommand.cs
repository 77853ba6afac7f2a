/*
 * Deletes an element by its id after confirming that it exists. The handler loads the element
 * first, so a missing id yields a not-found failure. The loaded entity is also passed into the
 * save error when the repository delete returns false.
 */
using Lordaren.InfraElevage.MajIC.Errors;
using Lordaren.InfraElevage.MajIC.Repositories;
using Lordaren.InfraElevage.MajIC.StrongIds;

using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;

namespace Lordaren.InfraElevage.MajIC.Elements;
public sealed record DeleteElementCommand(ElementId ElemId)
: IAppCommand<Result>;

internal class DeleteElementCommandHandler(IElementsRepository elementsRepository)
	: IAppCommandHandler<DeleteElementCommand, Result>
{
	private readonly IElementsRepository _elementsRepository = elementsRepository;

	public async Task<Result> Handle(DeleteElementCommand request, CancellationToken cancellationToken)
	{
		// The lookup comes before the delete so that an unknown id is reported as not found rather
		// than as a failed save.
		var elem = await _elementsRepository.GetByIdAsync(request.ElemId, cancellationToken);

		if (elem is null)
		{
			return Result.Failure(MajIcErrors.Element.NotFound(request.ElemId));
		}

		// Proceed with the deletion
		var result = await _elementsRepository.DeleteAsync(request.ElemId, cancellationToken);
		if (!result)
		{
			return Result.Failure(EntityErrors.SaveError(RepositoryOperations.Delete, elem, request.ElemId));
		}

		return Result.Success();
	}
}
