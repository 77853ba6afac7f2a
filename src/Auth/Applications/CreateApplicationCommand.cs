/*
 * Declares a command record that carries an ApplicationRequest and is answered with a Result
 * wrapping an ApplicationResponse.
 */
using Lordaren.Authentication.DTOs;
using Lordaren.Authentication.Entities;
using Lordaren.Authentication.Errors;
using Lordaren.Authentication.Repositories;
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;

namespace Lordaren.InfraElevage.Auth.Applications;
public sealed record CreateApplicationCommand(ApplicationRequest Data) : IAppCommand<Result<ApplicationResponse>>;
