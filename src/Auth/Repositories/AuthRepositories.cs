/*
 * Repositories over Entity Framework Core for applications, roles, ressources, permissions and
 * users, each built on the shared Repository base and its Query and Db members. Code checks are
 * scoped to one application where the entity belongs to one, and an overload that excludes one id
 * lets an update keep its own code. The "is used" checks rely on the context's IsReferencedAsync,
 * which looks for other rows holding the id; roles also check users' role lists. UserRepository
 * also hashes and verifies passwords in a shadow column, and keeps open transactions keyed by a
 * Guid that must be ended on the same instance.
 */
using System.Security.Cryptography;
using Lordaren.Authentication.Entities;
using Lordaren.Authentication.Repositories;
using Lordaren.InfraElevage.Persistence;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;

namespace Lordaren.InfraElevage.Auth.Repositories;

internal sealed class ApplicationRepository(InfraElevageDbContext db)
    : Repository<Application, ApplicationId>(db), IApplicationRepository
{
    public Task<Application?> GetByCodeAsync(string code, CancellationToken cancellationToken) =>
        Query.FirstOrDefaultAsync(a => a.Code == code, cancellationToken);

    public Task<bool> CodeExistsAsync(string code, CancellationToken cancellationToken) =>
        Query.AnyAsync(a => a.Code == code, cancellationToken);

    /// <summary>
    /// Excluding the entity's own id lets an update keep its current code without counting as a
    /// duplicate of itself.
    /// </summary>
    public Task<bool> CodeExistsAsync(string code, ApplicationId excludeId, CancellationToken cancellationToken) =>
        Query.AnyAsync(a => a.Code == code && a.Id != excludeId, cancellationToken);

    public Task<bool> IsUsedAsync(ApplicationId id, CancellationToken cancellationToken) =>
        Db.IsReferencedAsync(id, cancellationToken);
}

internal sealed class RoleRepository(InfraElevageDbContext db) : Repository<Role, RoleId>(db), IRoleRepository
{
    public async Task<IReadOnlyCollection<Role>> GetAllByApplicationAsync(ApplicationId applicationId, CancellationToken cancellationToken) =>
        await Query.Where(r => r.ApplicationId == applicationId).ToListAsync(cancellationToken);

    public Task<bool> CodeExistsAsync(ApplicationId applicationId, string code, CancellationToken cancellationToken) =>
        Query.AnyAsync(r => r.ApplicationId == applicationId && r.Code == code, cancellationToken);

    public Task<bool> CodeExistsAsync(ApplicationId applicationId, string code, RoleId excludeId, CancellationToken cancellationToken) =>
        Query.AnyAsync(r => r.ApplicationId == applicationId && r.Code == code && r.Id != excludeId, cancellationToken);

    /// <summary>
    /// Users hold their roles as plain numbers, matched here with id.Value, and IsReferencedAsync
    /// only matches columns of the RoleId type, so both checks are needed.
    /// </summary>
    public async Task<bool> IsUsedAsync(RoleId id, CancellationToken cancellationToken) =>
        await Db.Set<User>().AnyAsync(u => u.Roles.Contains(id.Value), cancellationToken)
        || await Db.IsReferencedAsync(id, cancellationToken);
}

internal sealed class RessourceRepository(InfraElevageDbContext db) : Repository<Ressource, RessourceId>(db), IRessourceRepository
{
    public async Task<IReadOnlyCollection<Ressource>> GetAllByApplicationAsync(ApplicationId applicationId, CancellationToken cancellationToken) =>
        await Query.Where(r => r.ApplicationId == applicationId).ToListAsync(cancellationToken);

    /// <summary>
    /// Ressources of the role's application on which the role has no permission yet: with
    /// ressources A, B and C and a permission only on B, the result is A and C.
    /// </summary>
    public async Task<IReadOnlyCollection<Ressource>> GetAllDispoForRoleAsync(Role role, CancellationToken cancellationToken) =>
        await Query.Where(r => r.ApplicationId == role.ApplicationId
                && !Db.Set<Permission>().Any(p => p.RoleId == role.Id && p.RessourceId == r.Id))
            .ToListAsync(cancellationToken);

    public Task<bool> CodeExistsAsync(ApplicationId applicationId, string code, CancellationToken cancellationToken) =>
        Query.AnyAsync(r => r.ApplicationId == applicationId && r.Code == code, cancellationToken);

    public Task<bool> CodeExistsAsync(ApplicationId applicationId, string code, RessourceId excludeId, CancellationToken cancellationToken) =>
        Query.AnyAsync(r => r.ApplicationId == applicationId && r.Code == code && r.Id != excludeId, cancellationToken);

    public Task<bool> IsUsedAsync(RessourceId id, CancellationToken cancellationToken) =>
        Db.IsReferencedAsync(id, cancellationToken);
}

internal sealed class PermissionRepository(InfraElevageDbContext db) : Repository<Permission, PermissionId>(db), IPermissionRepository
{
    public async Task<IReadOnlyCollection<Permission>> GetAllByRessourceAsync(RessourceId ressourceId, CancellationToken cancellationToken) =>
        await Query.Where(p => p.RessourceId == ressourceId).ToListAsync(cancellationToken);

    public async Task<IReadOnlyCollection<Permission>> GetAllByRoleAsync(RoleId roleId, CancellationToken cancellationToken) =>
        await Query.Where(p => p.RoleId == roleId).ToListAsync(cancellationToken);

    public async Task<IReadOnlyCollection<Permission>> GetAllForAppAndUserAsync(UserId userId, ApplicationId applicationId,
        CancellationToken cancellationToken)
    {
        // SingleAsync throws when no user has the id. The user's role numbers are wrapped as
        // RoleId so they compare with each permission's RoleId; roles [3, 5] give the permissions
        // of roles 3 and 5 on ressources of the given application.
        var roles = (await Db.Set<User>().Where(u => u.Id == userId).Select(u => u.Roles).SingleAsync(cancellationToken))
            .Select(role => new RoleId(role)).ToList();
        return await Query.Where(p => roles.Contains(p.RoleId)
                && Db.Set<Ressource>().Any(r => r.Id == p.RessourceId && r.ApplicationId == applicationId))
            .ToListAsync(cancellationToken);
    }

    public Task<bool> PermissionExistsAsync(RoleId roleId, RessourceId ressourceId, CancellationToken cancellationToken) =>
        Query.AnyAsync(p => p.RoleId == roleId && p.RessourceId == ressourceId, cancellationToken);
}

internal sealed class UserRepository(InfraElevageDbContext db) : Repository<User, UserId>(db), IUserRepository
{
    /// <summary>
    /// Shared by UpdatePasswordAsync and VerifyPasswordAsync; a stored hash only verifies while the
    /// salt size, hash size and iteration count stay the same.
    /// </summary>
    private const int SaltSize = 16, HashSize = 32, Iterations = 100_000;

    /// <summary>
    /// Per instance; with scoped registration, a transaction begun in one scope must be committed
    /// or rolled back on this same repository.
    /// </summary>
    private readonly Dictionary<Guid, IDbContextTransaction> _transactions = [];

    public Task<bool> LoginExistsAsync(string login, CancellationToken cancellationToken) =>
        Query.AnyAsync(u => u.Login == login, cancellationToken);

    public Task<bool> NomCourtExistsAsync(string nomCourt, CancellationToken cancellationToken) =>
        Query.AnyAsync(u => u.NomCourt == nomCourt, cancellationToken);

    public Task<bool> NomCourtExistsAsync(string nomCourt, UserId excludeId, CancellationToken cancellationToken) =>
        Query.AnyAsync(u => u.NomCourt == nomCourt && u.Id != excludeId, cancellationToken);

    public Task<bool> IsUsedAsync(UserId id, CancellationToken cancellationToken) => Db.IsReferencedAsync(id, cancellationToken);

    public async Task<bool> UpdatePasswordAsync(UserId id, string password, CancellationToken cancellationToken)
    {
        // A new random salt on each call means two users with the same password store different
        // values.
        var salt = RandomNumberGenerator.GetBytes(SaltSize);
        var hash = Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName.SHA256, HashSize);
        // Stored as "salt:hash", both in Base64; Base64 never contains ':', so VerifyPasswordAsync
        // can split it back into exactly two parts.
        var stored = $"{Convert.ToBase64String(salt)}:{Convert.ToBase64String(hash)}";
        // ExecuteUpdateAsync writes straight to the database, bypassing tracked entities; false
        // means no row had the id.
        return await Db.Set<User>().Where(u => u.Id == id)
            .ExecuteUpdateAsync(s => s.SetProperty(u => EF.Property<string>(u, InfraElevageDbContext.PasswordHash), stored),
                cancellationToken) > 0;
    }

    public async Task<bool> VerifyPasswordAsync(UserId id, string password, CancellationToken cancellationToken)
    {
        var stored = await Query.Where(u => u.Id == id)
            .Select(u => EF.Property<string?>(u, InfraElevageDbContext.PasswordHash)).FirstOrDefaultAsync(cancellationToken);
        // No user, no stored hash, or a value that does not split into exactly two parts all give
        // false.
        if (stored?.Split(':') is not [var salt, var hash])
        {
            return false;
        }

        // Derives again with the stored salt and the same parameters; FixedTimeEquals takes the
        // same time wherever the bytes differ.
        var given = Rfc2898DeriveBytes.Pbkdf2(password, Convert.FromBase64String(salt), Iterations, HashAlgorithmName.SHA256, HashSize);
        return CryptographicOperations.FixedTimeEquals(given, Convert.FromBase64String(hash));
    }

    /// <summary>
    /// The returned Guid is the only handle for CommitTransaction or RollbackTransaction.
    /// </summary>
    public Guid BeginTransaction()
    {
        var id = Guid.NewGuid();
        _transactions[id] = Db.Database.BeginTransaction();
        return id;
    }

    public void CommitTransaction(Guid transactionId)
    {
        // The id must come from BeginTransaction on this instance and be used once; otherwise
        // Remove leaves transaction null and the call throws.
        _transactions.Remove(transactionId, out var transaction);
        // The using block disposes the transaction after Commit, even when Commit throws.
        using (transaction) transaction!.Commit();
    }

    public void RollbackTransaction(Guid transactionId)
    {
        _transactions.Remove(transactionId, out var transaction);
        // Same rule as CommitTransaction: each id ends exactly one transaction.
        using (transaction) transaction!.Rollback();
    }
}
