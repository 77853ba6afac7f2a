/*
 * Applies a settings update to one table on behalf of an identified user and returns the saved
 * table as a TableResponse. A missing user fails before any repository access, then an unknown
 * table fails as not found. The entity is changed in memory through UpdateParametrage and
 * persisted with the user identifier, and the response is mapped from the entity the repository
 * hands back rather than from the in-memory copy.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using GallaTor.Mapping;
using Lordaren.Authentication.Errors;
using Lordaren.InfraElevage.MajIC.DTOs;
using Lordaren.InfraElevage.MajIC.Entities;
using Lordaren.InfraElevage.MajIC.Errors;
using Lordaren.InfraElevage.MajIC.Repositories;
using MediatR;

namespace Lordaren.InfraElevage.MajIC.Tables;

using Responses = Result<TableResponse>;
public sealed record UpdateTableCommand(StrongIds.TableId TableId,
                                        TableUpdateRequest Data,
                                        GallaTor.Domain.Authorization.StrongIds.UserId? UserId
                                       ) : IAppCommand<Responses>;

internal class UpdateTableCommandHandler(ITablesRepository tablesRepository, IMapper mapper)
    : IAppCommandHandler<UpdateTableCommand, Responses>
{
    private readonly ITablesRepository _tables = tablesRepository;
    private readonly IMapper _mapper = mapper;

    public async Task<Result<TableResponse>> Handle(UpdateTableCommand request,
                                                    CancellationToken cancellationToken)
    {
        TableUpdateRequest data = request.Data;
        GallaTor.Domain.Authorization.StrongIds.UserId? userId = request.UserId;

        if (userId == null)
        {
            return Result.Failure<TableResponse>(AuthErrors.User.NoUser());
        }

        Table? table = await _tables.GetByIdAsync(request.TableId, cancellationToken);
        if (table == null)
        {
            return Result.Failure<TableResponse>(MajIcErrors.Table.NotFound(request.TableId));
        }

        // ModeEffacement must be set in the request by this point; the null-forgiving operator
        // only silences the compiler warning and supplies no value, so the cast assumes one is
        // present.
        table.UpdateParametrage(data.TitreTable, data.ProcDebut,
                              data.ProcChargement, data.CondEffacement, data.NomTableLocale, data.ProcFin,
                              (Entities.ModeEffacement)data.ModeEffacement!,
                              data.BDLocale);
        // A null entity from the repository means the update was not saved, and it becomes a save
        // error naming the update operation.
        Table? entity = await _tables.UpdateGetEntityAsync(table, userId, cancellationToken);
        if (entity == null)
        {
            return Result.Failure<TableResponse>(EntityErrors.SaveError(RepositoryOperations.Update, table, request.TableId));
        }

        return _mapper.Map<TableResponse>(entity);
    }
}
