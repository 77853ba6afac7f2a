/*
 * Lists users: everything the repository's GetAllAsync returns is mapped to UserResponse and
 * wrapped as a read-only collection.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Primitives;
using Lordaren.Authentication.DTOs;
using Lordaren.Authentication.Entities;
using Lordaren.Authentication.Repositories;
using GallaTor.Mapping;

namespace Lordaren.InfraElevage.Auth.Users;

public sealed record GetUsersQuery()
    : IAppQuery<Result<IReadOnlyCollection<UserResponse>>>;

public class GetUsersQueryHandler(IUserRepository userRepository, IMapper mapper) : IAppQueryHandler<GetUsersQuery, Result<IReadOnlyCollection<UserResponse>>> {

    public async Task<Result<IReadOnlyCollection<UserResponse>>> Handle(GetUsersQuery request, CancellationToken cancellationToken) {

        var users = await userRepository.GetAllAsync(cancellationToken);

        var dtos = mapper.MapList<UserResponse>(users);
        // The query takes no filter, and this handler has no failure branch of its own; the result
        // comes straight from Result.Create.
        return Result.Create<IReadOnlyCollection<UserResponse>>(dtos.AsReadOnly());
    }
}
