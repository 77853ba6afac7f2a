// Stand-in for the maker's unpublished GallaTor application core library (GallaTor.Application.Core.Abstractions):
// the command and query contracts, carried by MediatR.
using GallaTor.Domain.Primitives;
using MediatR;

namespace GallaTor.Application.Core.Abstractions;

public interface IAppCommand : IRequest<Result>;

public interface IAppCommand<TResponse> : IRequest<TResponse>;

public interface IAppQuery<TResponse> : IRequest<TResponse>;

public interface IAppCommandHandler<TCommand, TResponse> : IRequestHandler<TCommand, TResponse>
    where TCommand : IRequest<TResponse>;

public interface IAppQueryHandler<TQuery, TResponse> : IRequestHandler<TQuery, TResponse>
    where TQuery : IRequest<TResponse>;
