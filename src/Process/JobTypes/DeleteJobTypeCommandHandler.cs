/*
 * Deletes a job type after two checks that run in order: it must exist, and the repository must
 * not report it as used. Each check returns its own failure. A false result from the delete call
 * becomes a save error.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Errors;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;
using Lordaren.InfraElevage.Process.Entities;
using Lordaren.InfraElevage.Process.Errors;
using Lordaren.InfraElevage.Process.Repositories;

namespace Lordaren.InfraElevage.Process.JobTypes;

internal class DeleteJobTypeCommandHandler
    (IJobTypesRepository jobTypesRepository)
    : IAppCommandHandler<DeleteJobTypeCommand, Result>
{
    public async Task<Result> Handle(DeleteJobTypeCommand request, CancellationToken cancellationToken)
    {
        var jobType = await jobTypesRepository.GetByIdAsync(request.Id, cancellationToken);

        if (jobType is null) return Result.Failure(ProcessErrors.JobType.NotFound(request.Id));

        // Deletion is refused while the repository reports this id as used.
        if (await jobTypesRepository.IsUsedAsync(request.Id, cancellationToken))
            return Result.Failure(ProcessErrors.JobType.IsUsedCantDelete(request.Id));

        var result = await jobTypesRepository.DeleteAsync(request.Id, cancellationToken);

        // The loaded entity is passed along only so the save error can describe what failed to
        // delete.
        return result ? Result.Success() : Result.Failure(EntityErrors.SaveError<JobType>(RepositoryOperations.Delete, jobType, request.Id));
    }
}
