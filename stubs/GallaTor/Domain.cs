// Stand-in for the maker's unpublished GallaTor domain library: entity base, repository operations,
// entity errors, the authorization strong ids and the password change request.
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Repositories;

namespace GallaTor.Domain.Entities
{
    public abstract class Entity<TId> where TId : StrongId
    {
        public TId Id { get; protected set; } = null!;
    }
}

namespace GallaTor.Domain.Repositories
{
    public enum RepositoryOperations { Create, Insert, Update, Modify, Save, Finish, Delete, DeleteAll }
}

namespace GallaTor.Domain.Errors
{
    public static class EntityErrors
    {
        public static Error SaveError<TEntity>(RepositoryOperations operation, TEntity? entity, object? entityKey = null) =>
            new($"{typeof(TEntity).Name}.SaveError",
                $"{operation} of {typeof(TEntity).Name}{(entityKey is null ? string.Empty : $" {entityKey}")} was not saved.");
    }
}

namespace GallaTor.Domain.Authorization.StrongIds
{
    public sealed record ApplicationId : StrongId { public ApplicationId(int value) : base(value) { } }
    public sealed record RoleId : StrongId { public RoleId(int value) : base(value) { } }
    public sealed record RessourceId : StrongId { public RessourceId(int value) : base(value) { } }
    public sealed record PermissionId : StrongId { public PermissionId(int value) : base(value) { } }
    public sealed record UserId : StrongId { public UserId(int value) : base(value) { } }
}

namespace GallaTor.Domain.Authentication.DTOs
{
    public sealed record ChangePasswordRequest(string OldPassword, string NewPassword, string ConfirmPassword);
}

namespace GallaTor.Domain.Repositories
{
    /// <summary>The members every entity repository has: read, insert, update and delete.</summary>
    public interface IRepository<TEntity, TId> where TEntity : class
    {
        Task<TEntity?> GetByIdAsync(TId id, CancellationToken cancellationToken);

        Task<IReadOnlyCollection<TEntity>> GetAllAsync(CancellationToken cancellationToken);

        Task<TEntity?> InsertGetEntityAsync(TEntity entity, CancellationToken cancellationToken);

        Task<TEntity?> UpdateGetEntityAsync(TEntity entity, CancellationToken cancellationToken);

        Task<bool> DeleteAsync(TId id, CancellationToken cancellationToken);
    }
}
