/*
 * Requests one job by its JobId and expects a Result wrapping a JobResponse.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Primitives;
using Lordaren.InfraElevage.Process.DTOs;
using Lordaren.InfraElevage.Process.StrongIds;

namespace Lordaren.InfraElevage.Process.Jobs;
public sealed record GetJobByIdQuery(JobId JobId) : IAppQuery<Result<JobResponse>>;
