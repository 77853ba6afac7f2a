/*
 * Loads one table by its strongly typed id and maps it to a TableResponse. A missing table gives a
 * NotFound failure carrying the requested id. Nothing is changed, so repeating the query returns
 * the same outcome.
 */
using Lordaren.InfraElevage.MajIC.DTOs;
using GallaTor.Domain.Primitives;
using GallaTor.Application.Core.Abstractions;
using GallaTor.Mapping;
using Lordaren.InfraElevage.MajIC.Errors;
using Lordaren.InfraElevage.MajIC.Entities;
using Lordaren.InfraElevage.MajIC.Repositories;
using Lordaren.InfraElevage.MajIC.StrongIds;

namespace Lordaren.InfraElevage.MajIC.Tables;

public sealed record GetTableByIdQuery(TableId TableId) : IAppQuery<Result<TableResponse>>;

internal class GetTableByIdQueryHandler(ITablesRepository tablesRepository, IMapper mapper) : IAppQueryHandler<GetTableByIdQuery, Result<TableResponse>>
{
    public async Task<Result<TableResponse>> Handle(GetTableByIdQuery request, CancellationToken cancellationToken)
    {
        Table? table = await tablesRepository.GetByIdAsync(request.TableId, cancellationToken);
        if (table is null)
            return Result.Failure<TableResponse>(MajIcErrors.Table.NotFound(request.TableId));

        TableResponse tableResponse = mapper.Map<TableResponse>(table);
        // The mapped object is returned directly, which compiles only through an implicit
        // conversion to Result<TableResponse>.
        return tableResponse;
    }
}
