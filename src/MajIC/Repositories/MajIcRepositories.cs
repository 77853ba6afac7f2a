/*
 * Entity Framework Core repositories for the MajIC entities, together with their model
 * configuration. Four repositories only inherit the shared Repository base; ProgElementsRepository
 * adds its own lookups, since a link is keyed by a pair of ids and not by one strong id.
 * MajIcConfiguration adds the audit columns to all five entity types and gives links their
 * composite key.
 */
using Lordaren.InfraElevage.MajIC.Entities;
using Lordaren.InfraElevage.MajIC.StrongIds;
using Lordaren.InfraElevage.Persistence;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Lordaren.InfraElevage.MajIC.Repositories;

/// <summary>
/// Registration pairs each class with the interface named "I" plus its own name, so renaming either
/// one drops the repository from the container.
/// </summary>
internal sealed class ElementsRepository(InfraElevageDbContext db) : Repository<Element, ElementId>(db), IElementsRepository;

internal sealed class TablesRepository(InfraElevageDbContext db) : Repository<Table, TableId>(db), ITablesRepository;

internal sealed class InstructionsRepository(InfraElevageDbContext db)
    : Repository<Instruction, InstructionId>(db), IInstructionsRepository;

internal sealed class ProgrammesRepository(InfraElevageDbContext db)
    : Repository<Programme, ProgrammeId>(db), IProgrammesRepository;

/// <summary>
/// Based on Repository&lt;ProgElement&gt; with no id type, because a link has a composite key.
/// </summary>
internal sealed class ProgElementsRepository(InfraElevageDbContext db) : Repository<ProgElement>(db), IProgElementsRepository
{
    public Task<ProgElement?> GetByIdAsync(ProgElementId id, CancellationToken cancellationToken) =>
        Query.FirstOrDefaultAsync(p => p.ProgId == id.ProgId && p.ElemId == id.ElemId, cancellationToken);

    /// <summary>
    /// ExecuteDeleteAsync deletes in the database without loading the row; false means no link
    /// matched.
    /// </summary>
    public async Task<bool> DeleteAsync(ProgElementId id, CancellationToken cancellationToken) =>
        await Db.Set<ProgElement>().Where(p => p.ProgId == id.ProgId && p.ElemId == id.ElemId)
            .ExecuteDeleteAsync(cancellationToken) > 0;

    /// <summary>
    /// Elements are read without tracking, so changes to them are not saved by SaveChanges; the
    /// link test runs as a subquery inside the same query.
    /// </summary>
    public async Task<IReadOnlyCollection<Element>> GetAllByProgrammeAsync(ProgrammeId progId, CancellationToken cancellationToken) =>
        await Db.Set<Element>().AsNoTracking()
            .Where(e => Query.Any(p => p.ProgId == progId && p.ElemId == e.Id))
            .ToListAsync(cancellationToken);

    public async Task<bool> DeleteAllByProgrammeAsync(ProgrammeId progId, CancellationToken cancellationToken)
    {
        // The deleted count is discarded, so a programme with no links still reports success.
        await Db.Set<ProgElement>().Where(p => p.ProgId == progId).ExecuteDeleteAsync(cancellationToken);
        return true;
    }
}

/// <summary>The MajIC tables: each row records who created and last changed it.</summary>
internal sealed class MajIcConfiguration : IEntityTypeConfiguration<Element>, IEntityTypeConfiguration<Table>,
    IEntityTypeConfiguration<Instruction>, IEntityTypeConfiguration<Programme>, IEntityTypeConfiguration<ProgElement>
{
    public void Configure(EntityTypeBuilder<Element> builder) => builder.HasAudit();

    public void Configure(EntityTypeBuilder<Table> builder) => builder.HasAudit();

    public void Configure(EntityTypeBuilder<Instruction> builder) => builder.HasAudit();

    public void Configure(EntityTypeBuilder<Programme> builder) => builder.HasAudit();

    /// <summary>
    /// Without HasKey the type would have no key, having no Id property; the context only marks
    /// single-property keys as generated, so both ids stay as given.
    /// </summary>
    public void Configure(EntityTypeBuilder<ProgElement> builder) => builder.HasAudit().HasKey(p => new { p.ProgId, p.ElemId });
}
