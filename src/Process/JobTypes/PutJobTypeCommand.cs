/*
 * Command to create or replace the job type with the given id from the request data, answered with
 * the stored job type.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Primitives;
using Lordaren.InfraElevage.Process.DTOs;
using Lordaren.InfraElevage.Process.StrongIds;

namespace Lordaren.InfraElevage.Process.JobTypes;

public sealed record PutJobTypeCommand
    (JobTypeId Id, JobTypeRequest Data)
    : IAppCommand<Result<JobTypeResponse>>;
