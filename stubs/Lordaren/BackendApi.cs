// Stand-in for the maker's unpublished Lordaren.Apps.BackendApi library: the back end's settings and the
// start token an application receives from the update check.
using Lordaren.Authentication.DTOs;

namespace Lordaren.Apps.BackendApi;

public sealed class BackendApiSettings
{
    /// <summary>The root of the versions' folders (root / application code / version).</summary>
    public string UpdateStoragePath { get; set; } = string.Empty;

    /// <summary>The updater's folder, under <see cref="UpdateStoragePath"/>.</summary>
    public string UpdaterStorageFolder { get; set; } = string.Empty;

    public string UpdaterArchive { get; set; } = string.Empty;

    public string UpdaterExe { get; set; } = string.Empty;
}

public sealed class StartTokenResponse
{
    public ApplicationResponse Application { get; set; } = null!;

    public string AdGenericPassword { get; set; } = string.Empty;
}
