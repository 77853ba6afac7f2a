/*
 * Deletes a table by id and reports the outcome as a Result. The table is loaded first, so an
 * unknown id gives a NotFound error and not a save error. A false return from DeleteAsync becomes
 * a Delete save error that carries both the loaded entity and the id.
 */
using Lordaren.InfraElevage.MajIC.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Errors;
using Lordaren.InfraElevage.MajIC.Entities;
using Lordaren.InfraElevage.MajIC.Repositories;
using Lordaren.InfraElevage.MajIC.StrongIds;

namespace Lordaren.InfraElevage.MajIC.Tables;

public sealed record DeleteTableCommand(TableId TableId) : IAppCommand<Result>;

internal class DeleteTableCommandHandler(ITablesRepository tablesRepository) : IAppCommandHandler<DeleteTableCommand, Result>
{
    public async Task<Result> Handle(DeleteTableCommand request, CancellationToken cancellationToken)
    {
        Table? tbl = await tablesRepository.GetByIdAsync(request.TableId, cancellationToken);
        if (tbl is null)
        {
            return Result.Failure(MajIcErrors.Table.NotFound(request.TableId));
        }

        // DeleteAsync reports failure by returning false, not null, unlike the insert and update
        // calls elsewhere.
        if (!await tablesRepository.DeleteAsync(request.TableId, cancellationToken))
        {
            return Result.Failure(EntityErrors.SaveError(RepositoryOperations.Delete, tbl, request.TableId));
        }
        return Result.Success();
    }
}
