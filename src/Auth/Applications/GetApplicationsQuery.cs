/*
 * Parameterless request for every application; its handler answers with a read-only collection of
 * mapped responses inside a Result.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using Lordaren.Authentication.DTOs;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using Lordaren.Authentication.Repositories;
using Lordaren.Authentication.Errors;

namespace Lordaren.InfraElevage.Auth.Applications;

public sealed record GetApplicationsQuery() : IAppQuery<Result<IReadOnlyCollection<ApplicationResponse>>>;
