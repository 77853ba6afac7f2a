/*
 * Command to delete the job type with this id; its result carries only success or failure.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Primitives;
using Lordaren.InfraElevage.Process.StrongIds;

namespace Lordaren.InfraElevage.Process.JobTypes;

public sealed record DeleteJobTypeCommand
    (JobTypeId Id)
    : IAppCommand<Result>;
