using GallaTor.Domain.Primitives;

namespace Lordaren.InfraElevage.Process.StrongIds;

public sealed record JobTypeId : StrongId { public JobTypeId(int value) : base(value) { } }

public sealed record JobScheduleId : StrongId { public JobScheduleId(int value) : base(value) { } }

public sealed record JobId : StrongId { public JobId(int value) : base(value) { } }

/// <summary>The runner (a process executing jobs) that started a job.</summary>
public sealed record JobRunnerId : StrongId { public JobRunnerId(int value) : base(value) { } }
