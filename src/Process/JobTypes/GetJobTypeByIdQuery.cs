/*
 * Query message that carries one job type id and is answered with that job type's response or a
 * failure.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Primitives;
using Lordaren.InfraElevage.Process.DTOs;
using Lordaren.InfraElevage.Process.StrongIds;

namespace Lordaren.InfraElevage.Process.JobTypes;

public sealed record GetJobTypeByIdQuery
    (JobTypeId JobTypeId)
    : IAppQuery<Result<JobTypeResponse>>;
