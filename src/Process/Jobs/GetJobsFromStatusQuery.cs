/*
 * Requests jobs in a given status, passing a From time on to the repository query, and expects
 * read-only responses.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Primitives;
using Lordaren.InfraElevage.Process.DTOs;
using Lordaren.InfraElevage.Process.Entities;

namespace Lordaren.InfraElevage.Process.Jobs;
public sealed record GetJobsFromStatusQuery(JobStatus Status, DateTime From) : IAppQuery<Result<IReadOnlyCollection<JobResponse>>>;
