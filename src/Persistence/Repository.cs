using GallaTor.Domain.Entities;
using GallaTor.Domain.Primitives;
using Microsoft.EntityFrameworkCore;

namespace Lordaren.InfraElevage.Persistence;

/// <summary>A repository of entities keyed by a strong id: the shared members, and the read and delete by id.</summary>
internal abstract class Repository<TEntity, TId>(InfraElevageDbContext db) : Repository<TEntity>(db)
    where TEntity : Entity<TId> where TId : StrongId
{
    public virtual Task<TEntity?> GetByIdAsync(TId id, CancellationToken cancellationToken) =>
        Query.FirstOrDefaultAsync(e => e.Id == id, cancellationToken);

    public async Task<bool> DeleteAsync(TId id, CancellationToken cancellationToken) =>
        await Db.Set<TEntity>().Where(e => e.Id == id).ExecuteDeleteAsync(cancellationToken) > 0;
}

/// <summary>
/// The members every repository shares, one over a composite key included. Reads are not tracked; each
/// write attaches the entity it is given (the one read or another under the same id), saves it and
/// forgets it, and answers null when the save failed.
/// </summary>
internal abstract class Repository<TEntity>(InfraElevageDbContext db) where TEntity : class
{
    protected InfraElevageDbContext Db { get; } = db;

    protected IQueryable<TEntity> Query => Db.Set<TEntity>().AsNoTracking();

    public async Task<IReadOnlyCollection<TEntity>> GetAllAsync(CancellationToken cancellationToken) =>
        await Query.ToListAsync(cancellationToken);

    public Task<TEntity?> InsertGetEntityAsync(TEntity entity, CancellationToken cancellationToken) =>
        InsertGetEntityAsync(entity, null, cancellationToken);

    public Task<TEntity?> InsertGetEntityAsync(TEntity entity, UserId? userId, CancellationToken cancellationToken)
    {
        Db.Add(entity);
        Stamp(entity, userId, Audit.CreatedBy, Audit.CreatedAt);
        return SaveAsync(entity, cancellationToken);
    }

    /// <summary>Inserts an entity under the id its caller gave it.</summary>
    public Task<TEntity?> InsertGetEntityWithPkAsync(TEntity entity, CancellationToken cancellationToken) =>
        InsertGetEntityAsync(entity, null, cancellationToken);

    public Task<TEntity?> InsertGetEntityWithPkAsync(TEntity entity, UserId? userId, CancellationToken cancellationToken) =>
        InsertGetEntityAsync(entity, userId, cancellationToken);

    public Task<TEntity?> UpdateGetEntityAsync(TEntity entity, CancellationToken cancellationToken) =>
        UpdateGetEntityAsync(entity, null, cancellationToken);

    public Task<TEntity?> UpdateGetEntityAsync(TEntity entity, UserId? userId, CancellationToken cancellationToken)
    {
        var entry = Db.Update(entity);
        // Columns the entity does not hold (who created the row, a password hash) keep their stored values.
        foreach (var shadow in entry.Properties.Where(p => p.Metadata.IsShadowProperty()))
        {
            shadow.IsModified = false;
        }

        Stamp(entity, userId, Audit.ModifiedBy, Audit.ModifiedAt);
        return SaveAsync(entity, cancellationToken);
    }

    private void Stamp(TEntity entity, UserId? userId, string byColumn, string atColumn)
    {
        var entry = Db.Entry(entity);
        if (userId is not null && entry.Metadata.FindProperty(byColumn) is not null)
        {
            entry.Property(byColumn).CurrentValue = userId;
            entry.Property(atColumn).CurrentValue = DateTime.Now;
        }
    }

    protected async Task<TEntity?> SaveAsync(TEntity entity, CancellationToken cancellationToken)
    {
        try
        {
            await Db.SaveChangesAsync(cancellationToken);
            return entity;
        }
        catch (DbUpdateException)
        {
            return null;
        }
        finally
        {
            Db.ChangeTracker.Clear();
        }
    }
}
