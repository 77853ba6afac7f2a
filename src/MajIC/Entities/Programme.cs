/*
 * Defines the Programme entity: its id comes from the caller through Create, not from the
 * database, and afterwards only the description changes.
 */
using GallaTor.Domain.Entities;
using Lordaren.InfraElevage.MajIC.StrongIds;

namespace Lordaren.InfraElevage.MajIC.Entities;

/// <summary>A programme, numbered by its caller, that groups elements.</summary>
public sealed class Programme : Entity<ProgrammeId>
{
    private Programme() { }

    public string Description { get; private set; } = null!;

    /// <summary>
    /// Setting Id here is what lets the repository insert the programme under the caller's number.
    /// </summary>
    public static Programme Create(ProgrammeId id, string description) => new() { Id = id, Description = description };

    public void Update(string description) => Description = description;
}
