using System.Collections.Concurrent;
using GallaTor.Domain.Primitives;
using Lordaren.Authentication.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Lordaren.InfraElevage.Persistence;

/// <summary>
/// The one database of the application layer. Each part adds its entities through an
/// <see cref="IEntityTypeConfiguration{TEntity}"/> of its own; the schema is created on first use.
/// </summary>
public sealed class InfraElevageDbContext : DbContext
{
    private static readonly ConcurrentDictionary<string, bool> Created = new();

    public InfraElevageDbContext(DbContextOptions<InfraElevageDbContext> options) : base(options)
    {
        Created.GetOrAdd(Database.GetConnectionString() ?? string.Empty, _ => Database.EnsureCreated() || true);
    }

    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
    {
        // Every strong id is stored as its number.
        foreach (var idType in new[] { typeof(StrongId).Assembly, typeof(InfraElevageDbContext).Assembly }
                     .SelectMany(a => a.GetTypes()).Where(t => !t.IsAbstract && t.IsSubclassOf(typeof(StrongId))))
        {
            configurationBuilder.Properties(idType).HaveConversion(typeof(StrongIdConverter<>).MakeGenericType(idType));
        }
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<Application>();
        modelBuilder.Entity<Role>();
        modelBuilder.Entity<Ressource>();
        modelBuilder.Entity<Permission>();
        modelBuilder.Entity<User>().Property<string>(PasswordHash);
        modelBuilder.ApplyConfigurationsFromAssembly(typeof(InfraElevageDbContext).Assembly);
        // A strong id key is numbered by the database unless its caller gives one.
        foreach (var entityType in modelBuilder.Model.GetEntityTypes())
        {
            if (entityType.FindPrimaryKey()?.Properties is [{ } key] && key.ClrType.IsSubclassOf(typeof(StrongId)))
            {
                key.ValueGenerated = Microsoft.EntityFrameworkCore.Metadata.ValueGenerated.OnAdd;
            }
        }
    }

    /// <summary>The shadow column holding a user's salted password hash.</summary>
    internal const string PasswordHash = nameof(PasswordHash);

    /// <summary>
    /// Whether a row of another table refers to the given id: any column of the id's type, outside the
    /// table the id is the key of.
    /// </summary>
    internal async Task<bool> IsReferencedAsync(StrongId id, CancellationToken cancellationToken)
    {
        foreach (var entityType in Model.GetEntityTypes())
        {
            var key = entityType.FindPrimaryKey()?.Properties;
            if (key is [{ } keyProperty] && keyProperty.ClrType == id.GetType())
            {
                continue;
            }

            foreach (var property in entityType.GetProperties().Where(p => p.ClrType == id.GetType()))
            {
                var sql = $"SELECT EXISTS(SELECT 1 FROM \"{entityType.GetTableName()}\" WHERE \"{property.GetColumnName()}\" = {{0}}) AS \"Value\"";
                if (await Database.SqlQueryRaw<bool>(sql, id.Value).SingleAsync(cancellationToken))
                {
                    return true;
                }
            }
        }

        return false;
    }

    private sealed class StrongIdConverter<TId>() : ValueConverter<TId, int>(
        id => id.Value, value => (TId)Activator.CreateInstance(typeof(TId), value)!) where TId : StrongId;
}

public static class EntityTypeBuilderExtensions
{
    /// <summary>Adds the columns that record who created and last changed a row, and when.</summary>
    public static EntityTypeBuilder<TEntity> HasAudit<TEntity>(this EntityTypeBuilder<TEntity> builder) where TEntity : class
    {
        builder.Property<UserId?>(Audit.CreatedBy);
        builder.Property<DateTime?>(Audit.CreatedAt);
        builder.Property<UserId?>(Audit.ModifiedBy);
        builder.Property<DateTime?>(Audit.ModifiedAt);
        return builder;
    }
}

internal static class Audit
{
    public const string CreatedBy = nameof(CreatedBy);
    public const string CreatedAt = nameof(CreatedAt);
    public const string ModifiedBy = nameof(ModifiedBy);
    public const string ModifiedAt = nameof(ModifiedAt);
}
