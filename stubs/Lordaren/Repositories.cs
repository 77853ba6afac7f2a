// Stand-in for the maker's unpublished Lordaren.Authentication library (Lordaren.Authentication.Repositories):
// the repository contracts of the authorization jobs.
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Repositories;
using Lordaren.Authentication.Entities;

namespace Lordaren.Authentication.Repositories;

public interface IApplicationRepository : IRepository<Application, ApplicationId>
{
    Task<Application?> GetByCodeAsync(string code, CancellationToken cancellationToken);

    Task<bool> CodeExistsAsync(string code, CancellationToken cancellationToken);

    Task<bool> CodeExistsAsync(string code, ApplicationId excludeId, CancellationToken cancellationToken);

    Task<bool> IsUsedAsync(ApplicationId id, CancellationToken cancellationToken);
}

public interface IRoleRepository : IRepository<Role, RoleId>
{
    Task<IReadOnlyCollection<Role>> GetAllByApplicationAsync(ApplicationId applicationId, CancellationToken cancellationToken);

    Task<bool> CodeExistsAsync(ApplicationId applicationId, string code, CancellationToken cancellationToken);

    Task<bool> CodeExistsAsync(ApplicationId applicationId, string code, RoleId excludeId, CancellationToken cancellationToken);

    Task<bool> IsUsedAsync(RoleId id, CancellationToken cancellationToken);
}

public interface IRessourceRepository : IRepository<Ressource, RessourceId>
{
    Task<IReadOnlyCollection<Ressource>> GetAllByApplicationAsync(ApplicationId applicationId, CancellationToken cancellationToken);

    /// <summary>The resources of the role's application on which the role has no permission yet.</summary>
    Task<IReadOnlyCollection<Ressource>> GetAllDispoForRoleAsync(Role role, CancellationToken cancellationToken);

    Task<bool> CodeExistsAsync(ApplicationId applicationId, string code, CancellationToken cancellationToken);

    Task<bool> CodeExistsAsync(ApplicationId applicationId, string code, RessourceId excludeId, CancellationToken cancellationToken);

    Task<bool> IsUsedAsync(RessourceId id, CancellationToken cancellationToken);
}

public interface IPermissionRepository : IRepository<Permission, PermissionId>
{
    Task<IReadOnlyCollection<Permission>> GetAllByRessourceAsync(RessourceId ressourceId, CancellationToken cancellationToken);

    Task<IReadOnlyCollection<Permission>> GetAllByRoleAsync(RoleId roleId, CancellationToken cancellationToken);

    /// <summary>The permissions of the user's roles on the resources of one application.</summary>
    Task<IReadOnlyCollection<Permission>> GetAllForAppAndUserAsync(UserId userId, ApplicationId applicationId, CancellationToken cancellationToken);

    Task<bool> PermissionExistsAsync(RoleId roleId, RessourceId ressourceId, CancellationToken cancellationToken);
}

public interface IUserRepository : IRepository<User, UserId>
{
    Task<bool> LoginExistsAsync(string login, CancellationToken cancellationToken);

    Task<bool> NomCourtExistsAsync(string nomCourt, CancellationToken cancellationToken);

    Task<bool> NomCourtExistsAsync(string nomCourt, UserId excludeId, CancellationToken cancellationToken);

    Task<bool> IsUsedAsync(UserId id, CancellationToken cancellationToken);

    Task<bool> UpdatePasswordAsync(UserId id, string password, CancellationToken cancellationToken);

    Task<bool> VerifyPasswordAsync(UserId id, string password, CancellationToken cancellationToken);

    Guid BeginTransaction();

    void CommitTransaction(Guid transactionId);

    void RollbackTransaction(Guid transactionId);
}
