/*
 * Declares a query for resource responses as a read-only collection. It takes an application id
 * that can be null.
 */
using Lordaren.Authentication.DTOs;
using Lordaren.Authentication.Repositories;
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using GallaTor.Mapping;

namespace Lordaren.InfraElevage.Auth.Ressources;

public sealed record GetRessourcesQuery(int? ApplicationId) : IAppQuery<Result<IReadOnlyCollection<RessourceResponse>>>
{
}
