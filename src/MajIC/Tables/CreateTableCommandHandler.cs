/*
 * Creates a table entry under an existing element and returns it as a TableResponse. The handler
 * first rejects a request without a user, then loads the element so that a table is never created
 * for an unknown element id. It builds the entity with Table.Create and inserts it through the
 * repository with the user passed along. A null result from the insert becomes a save error, so
 * every failure comes back as a Result and is not thrown.
 */
using Lordaren.InfraElevage.MajIC.DTOs;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using GallaTor.Application.Core.Abstractions;
using GallaTor.Mapping;
using Lordaren.InfraElevage.MajIC.Errors;
using Lordaren.InfraElevage.MajIC.Entities;
using GallaTor.Domain.Errors;
using Lordaren.Authentication.Errors;
using Lordaren.InfraElevage.MajIC.Repositories;
using Lordaren.InfraElevage.MajIC.StrongIds;

namespace Lordaren.InfraElevage.MajIC.Tables;

public sealed record CreateTableCommand(TableCreateRequest Data, UserId UserId) : IAppCommand<Result<TableResponse>>;

internal class CreateTableCommandHandler(ITablesRepository tablesRepository, IElementsRepository elementsRepository, IMapper mapper) : IAppCommandHandler<CreateTableCommand, Result<TableResponse>>
{
    public async Task<Result<TableResponse>> Handle(CreateTableCommand request, CancellationToken cancellationToken)
    {
        var data = request.Data;
        // The record declares UserId as non-nullable, but a caller can still pass null, so it is
        // checked here before any repository call.
        UserId? user = request.UserId;
        if (user is null)
            return Result.Failure<TableResponse>(AuthErrors.User.NoUser());

        ElementId elementId = new(data.ElementId);
        Element? element = await elementsRepository.GetByIdAsync(elementId, cancellationToken);
        if (element is null)
            return Result.Failure<TableResponse>(MajIcErrors.Element.NotFound(elementId));
        // The null-forgiving operator only silences the compiler and performs no check, so nothing
        // here handles a missing ModeEffacement.
        ModeEffacement modeEffacement = (ModeEffacement)data.ModeEffacement!;
        Table table = Table.Create(elementId, data.TitreTable, data.ProcDebut, data.ProcChargement,
            data.CondEffacement, data.NomTableLocale, data.ProcFin, modeEffacement, data.BDLocale);
        // The repository returns the stored entity, or null when saving fails.
        Table? tableCreated = await tablesRepository.InsertGetEntityAsync(table, user, cancellationToken);
        if (tableCreated is null)
            return Result.Failure<TableResponse>(EntityErrors.SaveError(RepositoryOperations.Create, table));
        // The response is mapped from the entity the repository returned, not from the local
        // instance.
        TableResponse tableResponse = mapper.Map<TableResponse>(tableCreated);
        return Result.Success(tableResponse);
    }
}
