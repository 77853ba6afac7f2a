/*
 * Reads one user by id and maps it to a UserResponse, or returns a NotFound failure when the
 * repository finds no user.
 */
using GallaTor.Application.Core.Abstractions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Primitives;
using Lordaren.Authentication.DTOs;
using Lordaren.Authentication.Errors;
using Lordaren.Authentication.Repositories;
using GallaTor.Mapping;

namespace Lordaren.InfraElevage.Auth.Users;

public sealed record GetUserByIdQuery(UserId UserId)
    : IAppQuery<Result<UserResponse>>;

public class GetUserByIdQueryHandler(IUserRepository userRepository, IMapper mapper) : IAppQueryHandler<GetUserByIdQuery, Result<UserResponse>> {

    public async Task<Result<UserResponse>> Handle(GetUserByIdQuery request, CancellationToken cancellationToken) {

        var user = await userRepository.GetByIdAsync(request.UserId, cancellationToken);

        if (user == null) {
            return Result.Failure<UserResponse>(AuthErrors.User.NotFound(request.UserId));
        }

        var dto = mapper.Map<UserResponse>(user);
        // The plain dto is returned. Turning it into Result<UserResponse> relies on an implicit
        // conversion from the value, the same form used at the end of user creation.
        return dto;
    }
}
