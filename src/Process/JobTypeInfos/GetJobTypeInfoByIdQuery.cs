/*
 * Query message that carries one strongly typed job type id and is answered with that job type's
 * info response or a failure.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Primitives;
using Lordaren.InfraElevage.Process.DTOs;
using Lordaren.InfraElevage.Process.StrongIds;

namespace Lordaren.InfraElevage.Process.JobTypeInfos;

public sealed record GetJobTypeInfoByIdQuery
    (JobTypeId JobTypeId)
    : IAppQuery<Result<JobTypeInfoResponse>>;
