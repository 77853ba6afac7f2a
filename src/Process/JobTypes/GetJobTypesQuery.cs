/*
 * Plain MediatR request for every job type, answered as a read-only collection of responses.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Primitives;
using Lordaren.InfraElevage.Process.DTOs;
using MediatR;

namespace Lordaren.InfraElevage.Process.JobTypes;

public record GetJobTypesQuery
    : IRequest<Result<IReadOnlyCollection<JobTypeResponse>>>;
