/*
 * Asks for a single application by its strong-typed id; the handler answers with the mapped
 * response or a not-found failure.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using Lordaren.Authentication.DTOs;
using GallaTor.Domain.Primitives;
using MediatR;
using GallaTor.Domain.Repositories;
using Lordaren.Authentication.Repositories;
using Lordaren.Authentication.Errors;
using GallaTor.Domain.Entities;

namespace Lordaren.InfraElevage.Auth.Applications;

public sealed record GetApplicationByIdQuery(ApplicationId ApplicationId) : IAppQuery<Result<ApplicationResponse>>;
