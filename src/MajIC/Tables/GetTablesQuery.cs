/*
 * Declares a parameterless MediatR request that returns all tables read-only.
 */
using Lordaren.InfraElevage.MajIC.DTOs;
using GallaTor.Domain.Primitives;
using MediatR;

namespace Lordaren.InfraElevage.MajIC.Tables;

public record GetTablesQuery : IRequest<Result<IReadOnlyCollection<TableResponse>>>;
