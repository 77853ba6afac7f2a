using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Primitives;
using GallaTor.Mapping;
using Lordaren.Authentication.DTOs;
using Lordaren.Authentication.Repositories;

namespace Lordaren.InfraElevage.Auth.Permissions;

/// <summary>
/// Id is a plain int identifying the resource, not a strong id; the handler fails with NotFound
/// when the resource does not exist.
/// </summary>
public sealed record GetPermissionsFromRessourceQuery(int Id) : IAppQuery<Result<IReadOnlyCollection<PermissionResponse>>>;
