namespace Lordaren.InfraElevage.MajIC.StrongIds;

public sealed record ElementId : StrongId { public ElementId(int value) : base(value) { } }

public sealed record TableId : StrongId { public TableId(int value) : base(value) { } }

public sealed record InstructionId : StrongId { public InstructionId(int value) : base(value) { } }

public sealed record ProgrammeId : StrongId { public ProgrammeId(int value) : base(value) { } }

/// <summary>The key of a programme's link to an element: the pair of their ids.</summary>
public sealed record ProgElementId(ProgrammeId ProgId, ElementId ElemId);
