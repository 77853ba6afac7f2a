namespace Lordaren.InfraElevage.Update;

/// <summary>A file for the host to send: where it is on disk, the name to give it and its date.</summary>
public sealed class FileResult
{
    public required string Path { get; init; }

    public required string FileDownloadName { get; init; }

    public DateTime LastModified { get; init; }
}
