using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Primitives;
using Lordaren.InfraElevage.MajIC.DTOs;
using Lordaren.InfraElevage.MajIC.StrongIds;

namespace Lordaren.InfraElevage.MajIC.ProgElements;

/// <summary>
/// Carries only the programme, element and user ids; it holds no element data.
/// </summary>
public sealed record PutProgElementCommand
    (ProgrammeId ProgId, ElementId ElemId, UserId UserId)
    : IAppCommand<Result<ProgElementResponse>>;
