/*
 * Carries the id of the application to change and the new request data; its handler answers with
 * the updated response or a failure.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using Lordaren.Authentication.DTOs;
using GallaTor.Domain.Entities;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using Lordaren.Authentication.Repositories;
using Lordaren.Authentication.Errors;
using MediatR;

namespace Lordaren.InfraElevage.Auth.Applications;

public sealed record UpdateApplicationCommand(ApplicationId Id, ApplicationRequest Data) : IAppCommand<Result<ApplicationResponse>>;
