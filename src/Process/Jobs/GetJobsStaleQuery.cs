/*
 * Requests the jobs that the repository counts as stale for one runner, given by its JobRunnerId.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Primitives;
using Lordaren.InfraElevage.Process.DTOs;
using Lordaren.InfraElevage.Process.StrongIds;

namespace Lordaren.InfraElevage.Process.Jobs;
public sealed record GetJobsStaleQuery(JobRunnerId RunnerId) : IAppQuery<Result<IReadOnlyCollection<JobResponse>>>;
