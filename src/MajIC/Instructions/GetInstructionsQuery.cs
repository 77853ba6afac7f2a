/*
 * Declares a parameterless MediatR request answered with a Result wrapping a read-only collection
 * of InstructionResponse.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Primitives;
using Lordaren.InfraElevage.MajIC.DTOs;
using MediatR;
using Microsoft.Extensions.Logging;

namespace Lordaren.InfraElevage.MajIC.Instructions;

#region "Query"

public record GetInstructionsQuery() : IRequest<Result<IReadOnlyCollection<InstructionResponse>>>;

#endregion
