using Lordaren.InfraElevage.Process.DTOs;
using Lordaren.InfraElevage.Process.Entities;
using Lordaren.InfraElevage.Process.Errors;
using Lordaren.InfraElevage.Process.Repositories;
using Lordaren.InfraElevage.Process.StrongIds;
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using GallaTor.Mapping;

namespace Lordaren.InfraElevage.Process.JobSchedules;

/// <summary>
/// Changement d'état d'activité de la planif de job
/// </summary>
/// <param name="Id">Identifiant de la planification</param>
/// <param name="Active">Nouvel état d'activité</param>
/// <param name="UserId">Utilisateur à l'origine de la commande</param>
public sealed record ToggleActiveJobScheduleCommand(
    JobScheduleId Id,
    bool Active,
    UserId UserId) : IAppCommand<Result<JobScheduleResponse>>;
