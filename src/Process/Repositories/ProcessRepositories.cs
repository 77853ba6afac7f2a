/*
 * Repository contracts and implementations for the Process tables, with the model configuration.
 * The entity repositories inherit their reads and writes from the shared Repository. Every read is
 * untracked, and every write saves at once and answers null on a failed save. The two read-model
 * repositories are read-only and build each result in one database query. The interfaces
 * re-declare those base class members a caller needs beyond IRepository, and the base class
 * implements them.
 */
using System.Linq.Expressions;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Repositories;
using Lordaren.InfraElevage.Persistence;
using Lordaren.InfraElevage.Process.Entities;
using Lordaren.InfraElevage.Process.StrongIds;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Lordaren.InfraElevage.Process.Repositories;

public interface IJobTypesRepository : IRepository<JobType, JobTypeId>
{
    /// <summary>
    /// Job types are inserted under the id their caller gives, which the base class does by adding
    /// the entity as it stands.
    /// </summary>
    Task<JobType?> InsertGetEntityWithPkAsync(JobType entity, CancellationToken cancellationToken);

    /// <summary>Whether a schedule or a job refers to the job type.</summary>
    Task<bool> IsUsedAsync(JobTypeId id, CancellationToken cancellationToken);
}

public interface IJobTypeInfosRepository
{
    /// <summary>
    /// Null when no job type has the id.
    /// </summary>
    Task<JobTypeInfo?> GetByIdAsync(JobTypeId id, CancellationToken cancellationToken);

    Task<IReadOnlyCollection<JobTypeInfo>> GetAllAsync(CancellationToken cancellationToken);
}

public interface IJobSchedulesRepository : IRepository<JobSchedule, JobScheduleId>
{
    Task<IReadOnlyCollection<JobSchedule>> GetAllByActiveAsync(bool active, CancellationToken cancellationToken);

    /// <summary>
    /// The userId overloads let the base class stamp who created or changed the schedule; with a
    /// null userId no stamp is written.
    /// </summary>
    Task<JobSchedule?> InsertGetEntityAsync(JobSchedule entity, UserId? userId, CancellationToken cancellationToken);

    Task<JobSchedule?> UpdateGetEntityAsync(JobSchedule entity, UserId? userId, CancellationToken cancellationToken);
}

public interface IJobsRepository : IRepository<Job, JobId>
{
    /// <summary>The jobs in the given status created at or after <paramref name="from"/>.</summary>
    Task<IReadOnlyCollection<Job>> GetAllFromStatusAsync(JobStatus status, DateTime from, CancellationToken cancellationToken);

    /// <summary>The jobs the runner started and never finished.</summary>
    Task<IReadOnlyCollection<Job>> GetAllStaleJobsAsync(JobRunnerId runnerId, CancellationToken cancellationToken);
}

public interface IJobViewsRepository
{
    Task<JobView?> GetByIdAsync(JobId id, CancellationToken cancellationToken);
}

internal sealed class JobTypesRepository(InfraElevageDbContext db) : Repository<JobType, JobTypeId>(db), IJobTypesRepository
{
    /// <summary>
    /// The check is handed to the context's IsReferencedAsync.
    /// </summary>
    public Task<bool> IsUsedAsync(JobTypeId id, CancellationToken cancellationToken) => Db.IsReferencedAsync(id, cancellationToken);
}

/// <summary>Builds each job type's read model from the job type, schedule and job tables.</summary>
internal sealed class JobTypeInfosRepository(InfraElevageDbContext db) : IJobTypeInfosRepository
{
    public Task<JobTypeInfo?> GetByIdAsync(JobTypeId id, CancellationToken cancellationToken) =>
        Infos(t => t.Id == id).FirstOrDefaultAsync(cancellationToken);

    public async Task<IReadOnlyCollection<JobTypeInfo>> GetAllAsync(CancellationToken cancellationToken) =>
        await Infos(t => true).ToListAsync(cancellationToken);

    /// <summary>
    /// The counts are subqueries within the one query, so no schedule or job is loaded. Only active
    /// schedules are counted, while jobs are counted in any status. For example, a type with two
    /// active schedules out of three and five jobs gives (type, 2, 5).
    /// </summary>
    private IQueryable<JobTypeInfo> Infos(Expression<Func<JobType, bool>> which) =>
        db.Set<JobType>().AsNoTracking().Where(which).Select(t => new JobTypeInfo(t,
            db.Set<JobSchedule>().Count(s => s.JobTypeId == t.Id && s.Active),
            db.Set<Job>().Count(j => j.JobTypeId == t.Id)));
}

internal sealed class JobSchedulesRepository(InfraElevageDbContext db)
    : Repository<JobSchedule, JobScheduleId>(db), IJobSchedulesRepository
{
    public async Task<IReadOnlyCollection<JobSchedule>> GetAllByActiveAsync(bool active, CancellationToken cancellationToken) =>
        await Query.Where(s => s.Active == active).ToListAsync(cancellationToken);
}

internal sealed class JobsRepository(InfraElevageDbContext db) : Repository<Job, JobId>(db), IJobsRepository
{
    public async Task<IReadOnlyCollection<Job>> GetAllFromStatusAsync(JobStatus status, DateTime from,
        CancellationToken cancellationToken)
    {
        // The bound is inclusive, and CreationTime is set from DateTime.Now (local time) and
        // compared with from as is. Any status other than Waiting or Running, Finished included,
        // falls to the last arm of the switch below.
        var created = Query.Where(j => j.CreationTime >= from);
        // The same rule as Job.Status, written so the database applies it.
        var inStatus = status switch
        {
            JobStatus.Waiting => created.Where(j => j.StartTime == null),
            JobStatus.Running => created.Where(j => j.StartTime != null && j.EndTime == null),
            _ => created.Where(j => j.StartTime != null && j.EndTime != null),
        };
        return await inStatus.ToListAsync(cancellationToken);
    }

    /// <summary>
    /// Returns jobs started by this runner and not finished, whatever their start time; a job
    /// started by another runner is never returned.
    /// </summary>
    public async Task<IReadOnlyCollection<Job>> GetAllStaleJobsAsync(JobRunnerId runnerId, CancellationToken cancellationToken) =>
        await Query.Where(j => j.StartRunnerId == runnerId && j.StartTime != null && j.EndTime == null)
            .ToListAsync(cancellationToken);
}

/// <summary>Builds a job's read model by joining the job to its job type.</summary>
internal sealed class JobViewsRepository(InfraElevageDbContext db) : IJobViewsRepository
{
    /// <summary>
    /// An inner join: a job whose type row is missing gives null, just as a missing job does. Only
    /// the job set is marked untracked, and only the name is read from the type.
    /// </summary>
    public Task<JobView?> GetByIdAsync(JobId id, CancellationToken cancellationToken) =>
        (from j in db.Set<Job>().AsNoTracking()
         join t in db.Set<JobType>() on j.JobTypeId equals t.Id
         where j.Id == id
         select new JobView(j, t.Name)).FirstOrDefaultAsync(cancellationToken);
}

/// <summary>The Process tables; a schedule records who created and last changed it.</summary>
internal sealed class ProcessModel : IEntityTypeConfiguration<JobType>, IEntityTypeConfiguration<JobSchedule>,
    IEntityTypeConfiguration<Job>
{
    /// <summary>
    /// Job types and jobs take the model conventions only, and only schedules are configured with
    /// HasAudit. The base Repository's Stamp looks the audit column up in the model and skips any
    /// entity without it.
    /// </summary>
    public void Configure(EntityTypeBuilder<JobType> builder) { }

    public void Configure(EntityTypeBuilder<JobSchedule> builder) => builder.HasAudit();

    public void Configure(EntityTypeBuilder<Job> builder) { }
}
