/*
 * Handles deletion of a job schedule line by id. It first loads the line so that an unknown id
 * yields NotFound. It then asks the repository to delete that line and turns a false answer into a
 * save error.
 */
using Lordaren.InfraElevage.Process.Errors;
using Lordaren.InfraElevage.Process.Repositories;
using Lordaren.InfraElevage.Process.StrongIds;
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;

namespace Lordaren.InfraElevage.Process.JobSchedules;

/// <summary>
/// Suppression d'une ligne de planification de job
/// </summary>
/// <param name="Id">Identifiant de la ligne</param>
public sealed record DeleteJobScheduleCommand(
    JobScheduleId Id) : IAppCommand<Result>;

internal class DeleteJobScheduleCommandHandler : IAppCommandHandler<DeleteJobScheduleCommand, Result>
{
    private IJobSchedulesRepository _jobSchedulesRepository;

    public DeleteJobScheduleCommandHandler(
        IJobSchedulesRepository jobSchedulesRepository)
    {
        _jobSchedulesRepository = jobSchedulesRepository;
    }

    public async Task<Result> Handle(
    DeleteJobScheduleCommand request,
    CancellationToken cancellationToken)
    {
        var jobSchedule = await _jobSchedulesRepository.GetByIdAsync(request.Id, cancellationToken);
        // The lookup tells a missing line apart from a failed delete, and the loaded entity is
        // also passed into the save error below.
        if (jobSchedule is null) return Result.Failure(ProcessErrors.JobSchedule.NotFound(request.Id));
        bool deleted = await _jobSchedulesRepository.DeleteAsync(request.Id, cancellationToken);
        // A false result from DeleteAsync after a successful lookup is reported as a Delete save
        // error carrying both the entity and its id.
        if (!deleted) return Result.Failure(EntityErrors.SaveError(RepositoryOperations.Delete, jobSchedule, request.Id));
        return Result.Success();
    }
}
