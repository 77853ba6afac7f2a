/*
 * Parameterless query for every stored job, answered as a read-only list of responses.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Primitives;
using Lordaren.InfraElevage.Process.DTOs;

namespace Lordaren.InfraElevage.Process.Jobs;
public sealed record GetJobsQuery() : IAppQuery<Result<IReadOnlyCollection<JobResponse>>>;
