/*
 * Carries the job to start and the runner starting it, expecting the updated job back.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Primitives;
using Lordaren.InfraElevage.Process.StrongIds;

namespace Lordaren.InfraElevage.Process.Jobs;

public sealed record StartJobCommand(JobId JobId, JobRunnerId StartRunnerId) : IAppCommand<Result<Process.DTOs.JobResponse>>;
