using Lordaren.InfraElevage.MajIC.StrongIds;

namespace Lordaren.InfraElevage.MajIC.Entities;

/// <summary>The link of a programme to one of its elements.</summary>
public sealed class ProgElement
{
    private ProgElement() { }

    public ProgrammeId ProgId { get; private set; } = null!;

    public ElementId ElemId { get; private set; } = null!;

    public static ProgElement Create(ProgrammeId progId, ElementId elemId) => new() { ProgId = progId, ElemId = elemId };
}
