/*
 * Requests the view form of one job by its JobId and expects a JobViewResponse result.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Primitives;
using Lordaren.InfraElevage.Process.DTOs;
using Lordaren.InfraElevage.Process.StrongIds;

namespace Lordaren.InfraElevage.Process.Jobs;
public sealed record GetJobViewByIdQuery(JobId JobId) : IAppQuery<Result<JobViewResponse>>;
