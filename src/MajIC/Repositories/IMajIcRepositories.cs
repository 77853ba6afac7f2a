using Lordaren.InfraElevage.MajIC.Entities;
using Lordaren.InfraElevage.MajIC.StrongIds;

namespace Lordaren.InfraElevage.MajIC.Repositories;

/// <summary>A MajIC repository: its writes record the user who made them.</summary>
public interface IMajIcRepository<TEntity, TId> : IRepository<TEntity, TId> where TEntity : class
{
    Task<TEntity?> InsertGetEntityAsync(TEntity entity, UserId? userId, CancellationToken cancellationToken);

    Task<TEntity?> UpdateGetEntityAsync(TEntity entity, UserId? userId, CancellationToken cancellationToken);
}

public interface IElementsRepository : IMajIcRepository<Element, ElementId>;

public interface ITablesRepository : IMajIcRepository<Table, TableId>;

public interface IInstructionsRepository : IMajIcRepository<Instruction, InstructionId>;

public interface IProgrammesRepository : IMajIcRepository<Programme, ProgrammeId>
{
    /// <summary>Inserts a programme under the id its caller gave it.</summary>
    Task<Programme?> InsertGetEntityWithPkAsync(Programme entity, UserId? userId, CancellationToken cancellationToken);
}

public interface IProgElementsRepository
{
    Task<ProgElement?> GetByIdAsync(ProgElementId id, CancellationToken cancellationToken);

    Task<ProgElement?> InsertGetEntityWithPkAsync(ProgElement entity, UserId? userId, CancellationToken cancellationToken);

    Task<bool> DeleteAsync(ProgElementId id, CancellationToken cancellationToken);

    /// <summary>The elements the programme links to.</summary>
    Task<IReadOnlyCollection<Element>> GetAllByProgrammeAsync(ProgrammeId progId, CancellationToken cancellationToken);

    /// <summary>Removes every link of the programme; true once done, whether or not there were any.</summary>
    Task<bool> DeleteAllByProgrammeAsync(ProgrammeId progId, CancellationToken cancellationToken);
}
