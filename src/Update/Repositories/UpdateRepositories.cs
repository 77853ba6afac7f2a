/*
 * Repositories of application versions and files, and the version's model configuration. Version
 * reads use the shared Repository's untracked Query, and because Files is auto-included, each
 * version read brings its files.
 */
using GallaTor.Domain.Update.Entities;
using GallaTor.Domain.Update.StrongIds;
using Lordaren.InfraElevage.Persistence;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Lordaren.InfraElevage.Update.Repositories;

public interface IAppVersionsRepository : IRepository<AppVersion, AppVersionId>
{
    Task<AppVersion?> GetByAppAndVersionAsync(ApplicationId applicationId, string version, CancellationToken cancellationToken);

    /// <summary>
    /// The available version with the highest number (a release before its pre-releases); with
    /// <paramref name="releaseOnly"/>, versions with a pre-release suffix ("-...") are left out.
    /// </summary>
    Task<AppVersion?> GetLatestByAppIdAsync(ApplicationId applicationId, bool releaseOnly, CancellationToken cancellationToken);

    Task<AppVersion?> InsertGetEntityAsync(AppVersion entity, UserId? userId, CancellationToken cancellationToken);

    Task<AppVersion?> UpdateGetEntityAsync(AppVersion entity, UserId? userId, CancellationToken cancellationToken);
}

public interface IAppFilesRepository : IRepository<AppFile, AppFileId>;

internal sealed class AppVersionsRepository(InfraElevageDbContext db)
    : Repository<AppVersion, AppVersionId>(db), IAppVersionsRepository
{
    /// <summary>
    /// The version string must match as stored; no parsing is done here.
    /// </summary>
    public Task<AppVersion?> GetByAppAndVersionAsync(ApplicationId applicationId, string version, CancellationToken cancellationToken) =>
        Query.FirstOrDefaultAsync(v => v.ApplicationId == applicationId && v.Version == version, cancellationToken);

    public async Task<AppVersion?> GetLatestByAppIdAsync(ApplicationId applicationId, bool releaseOnly, CancellationToken cancellationToken)
    {
        // The ordering below parses version strings, so it runs in memory over this list.
        var versions = await Query.Where(v => v.ApplicationId == applicationId && v.IsAvailable).ToListAsync(cancellationToken);
        // Ranks by the number before the first '-' and then by being a release; tuples compare
        // item by item, and true ranks above false. With "1.2.0", "1.2.0-beta" and "1.10.0-rc",
        // "1.10.0-rc" wins, since 1.10 beats 1.2 as a number. With releaseOnly it is dropped and
        // "1.2.0" wins. A one-part number such as "2" does not parse and counts as 0.0. Two
        // pre-releases of one number tie, and MaxBy keeps the first one read. An empty list gives
        // null.
        return versions.Where(v => !releaseOnly || !IsPreRelease(v))
            .MaxBy(v => (Version.TryParse(v.Version.Split('-')[0], out var number) ? number : new Version(), !IsPreRelease(v)));

        // A '-' anywhere in the string marks a pre-release.
        static bool IsPreRelease(AppVersion version) => version.Version.Contains('-');
    }
}

internal sealed class AppFilesRepository(InfraElevageDbContext db) : Repository<AppFile, AppFileId>(db), IAppFilesRepository;

/// <summary>A version is stored with its files (read with it, removed with it by the database's cascade).</summary>
internal sealed class AppVersionConfiguration : IEntityTypeConfiguration<AppVersion>
{
    public void Configure(EntityTypeBuilder<AppVersion> builder)
    {
        builder.HasAudit();
        // The file side has no navigation back to its version; it is linked only through
        // AppVersionId.
        builder.HasMany(v => v.Files).WithOne().HasForeignKey(f => f.AppVersionId).OnDelete(DeleteBehavior.Cascade);
        builder.Navigation(v => v.Files).AutoInclude();
    }
}
