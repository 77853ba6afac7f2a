/*
 * Lists every table from the repository as TableResponse objects, following the same load, map-all
 * and wrap steps as the programme listing. The result holds a read-only view over the mapped list,
 * and the handler adds no filtering or failure path of its own.
 */
using GallaTor.Domain.Primitives;
using GallaTor.Mapping;
using Lordaren.InfraElevage.MajIC.DTOs;
using Lordaren.InfraElevage.MajIC.Entities;
using Lordaren.InfraElevage.MajIC.Repositories;
using MediatR;

namespace Lordaren.InfraElevage.MajIC.Tables;

using Responses = Result<IReadOnlyCollection<TableResponse>>;

internal class GetTablesQueryHandler(ITablesRepository tablesRepository, IMapper mapper)
    : IRequestHandler<GetTablesQuery, Responses>
{
    private readonly ITablesRepository _tables = tablesRepository;
    private readonly IMapper _mapper = mapper;

    public async Task<Responses> Handle(GetTablesQuery request,
                                            CancellationToken cancellationToken)
    {
        IReadOnlyCollection<Table> tables = await _tables.GetAllAsync(cancellationToken);
        List<TableResponse> list = _mapper.MapList<TableResponse>(tables);
        return Result.Create<IReadOnlyCollection<TableResponse>>(list.AsReadOnly());
    }
}
