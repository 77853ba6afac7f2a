/*
 * Carries the strong-typed id of the application to delete; its handler answers with a Result that
 * holds no value.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Entities;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using Lordaren.Authentication.Repositories;
using Lordaren.Authentication.Errors;
using MediatR;

namespace Lordaren.InfraElevage.Auth.Applications;

public sealed record DeleteApplicationCommand(ApplicationId ApplicationId) : IAppCommand<Result>;
