/*
 * Plain MediatR request for all job type infos, answered as a read-only collection of responses.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Primitives;
using Lordaren.InfraElevage.Process.DTOs;
using MediatR;

namespace Lordaren.InfraElevage.Process.JobTypeInfos;

public record GetJobTypeInfosQuery 
    : IRequest<Result<IReadOnlyCollection<JobTypeInfoResponse>>>;
