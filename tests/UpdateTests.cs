/*
 * Exercises application versions on disk and in the database: Register writes files under
 * storage/ELV/version and sends the register command, which reads that folder and records a file
 * entry for each file. Later steps fetch, toggle, delete or download those versions and files, and
 * the update check compares a client's file list with the registered files. The storage settings
 * come from Configure and point inside the TestHost folder, so every file written here is removed
 * with it.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Update.DTOs;
using GallaTor.Domain.Update.StrongIds;
using Lordaren.Apps.BackendApi;
using Lordaren.Authentication.DTOs;
using Lordaren.InfraElevage.Auth.Applications;
using Lordaren.InfraElevage.Auth.Users;
using Lordaren.InfraElevage.Update;
using Lordaren.InfraElevage.Update.AppFiles;
using Lordaren.InfraElevage.Update.AppVersions;
using Microsoft.Extensions.DependencyInjection;

namespace Lordaren.InfraElevage.Tests;

public class UpdateTests : TestHost
{
    /// <summary>
    /// Acting user for the register and toggle commands.
    /// </summary>
    private static readonly UserId User = new(1);

    private string Storage => Path.Combine(Folder, "storage");

    /// <summary>
    /// Runs inside the TestHost constructor before the provider is built, so these settings hold
    /// for every request; the storage path sits under Folder.
    /// </summary>
    protected override void Configure(IServiceCollection services) => services.Configure<BackendApiSettings>(s =>
    {
        s.UpdateStoragePath = Storage;
        s.UpdaterStorageFolder = "updater";
        s.UpdaterArchive = "updater.zip";
        s.UpdaterExe = "Updater.exe";
    });

    /// <summary>
    /// The code ELV is also the folder name Register writes under.
    /// </summary>
    private async Task<ApplicationResponse> App() =>
        (await Send(new CreateApplicationCommand(new ApplicationRequest("Elevage", "ELV")))).Value;

    /// <summary>Writes files (paths relative to the version folder) and registers the version.</summary>
    private Task<Result<AppVersionResponse>> Register(string version, params string[] files)
    {
        foreach (var file in files)
        {
            // Each file's text is its own relative path, and missing subfolders are created first.
            var path = Path.Combine(Storage, "ELV", version, file);
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            File.WriteAllText(path, file);
        }

        return Send(new RegisterAppVersionCommand(new AppVersionRegisterRequest("ELV", version), User));
    }

    [Fact]
    public async Task RegisterGetAndDeleteVersion()
    {
        var app = await App();
        var version = await Register("1.0.0", "app.exe", "lib/core.dll", "lib/x/deep.txt");
        Assert.True(version.IsSuccess, version.Error.Message);
        Assert.Equal(app.Id, version.Value.ApplicationId);
        Assert.True(version.Value.IsAvailable);

        var got = (await Send(new GetAppVersionByIdQuery(version.Value.Id))).Value;
        Assert.Equal("1.0.0", got.Version);
        // Root files get CheminRelatif ".", nested ones their folder path with the platform
        // separator. In ordinal order "." sorts first, and "lib" plus a separator sorts before
        // "lib|" because both '/' and '\' are below '|'.
        Assert.Equal([".|app.exe", $"{Path.Combine("lib", "x")}|deep.txt", "lib|core.dll"],
            got.Files.Select(f => $"{f.CheminRelatif}|{f.FileFullName}").Order(StringComparer.Ordinal));

        Assert.True((await Send(new DeleteAppVersionCommand(got.Id))).IsSuccess);
        Assert.Equal("AppVersion.NotFound", (await Send(new GetAppVersionByIdQuery(got.Id))).Error.Code);
        // The files went with the version.
        Assert.Equal("AppFile.NotFound", (await Send(new DownloadAppFileByIdQuery(got.Files.First().Id))).Error.Code);
    }

    [Fact]
    public async Task RegisterRefusalsAndWhatAVersionUses()
    {
        var app = await App();
        Assert.Equal("Application.NotFound",
            (await Send(new RegisterAppVersionCommand(new AppVersionRegisterRequest("NOPE", "1.0.0"), User))).Error.Code);
        // No folder for 1.0.0 exists yet, so nothing can be registered.
        Assert.Equal("AppVersion.NoMatchingFolder", (await Register("1.0.0")).Error.Code);
        // A folder holding only an empty subfolder counts as empty: subfolders without files add
        // nothing.
        Directory.CreateDirectory(Path.Combine(Storage, "ELV", "1.0.0", "empty"));
        Assert.Equal("AppVersion.EmptyFolder", (await Register("1.0.0")).Error.Code);

        // The first user of the database is the one who registers (User).
        var user = await Send(new CreateUserCommand(new CreateUserRequest("jdoe", "JD", "Doe", null, [], Password: "pw")));
        Assert.Equal(User, user.Value.Id);
        // The same version cannot be registered twice, and once registered it keeps its
        // application and its registering user from being deleted.
        Assert.True((await Register("1.0.0", "app.exe")).IsSuccess);
        Assert.Equal("AppVersion.AlreadyReferenced", (await Register("1.0.0", "app.exe")).Error.Code);
        Assert.Equal("Application.IsUsed", (await Send(new DeleteApplicationCommand(app.Id))).Error.Code);
        Assert.Equal("User.IsUsed", (await Send(new DeleteUserCommand(User))).Error.Code);
    }

    [Fact]
    public async Task LatestVersion()
    {
        var app = await App();
        Assert.Equal("AppVersion.NoVersionFound", (await Send(new GetLatestAppVersionByAppIdQuery(app.Id, null))).Error.Code);
        // Registered out of order; the latest is picked by version value, not text, since 1.10.0
        // wins over 1.2.0 below.
        foreach (var version in new[] { "1.2.0", "1.10.0", "2.0.0-beta", "3.0.0" })
        {
            await Register(version, "app.exe");
        }

        var latest = await Send(new GetLatestAppVersionByAppIdQuery(app.Id, null));
        Assert.Equal("3.0.0", latest.Value.Version);
        // Once 3.0.0 is unavailable neither query returns it; passing true also passes over the
        // pre-release 2.0.0-beta.
        await Send(new ToggleAvailableAppVersionCommand(latest.Value.Id, false, User));
        Assert.Equal("2.0.0-beta", (await Send(new GetLatestAppVersionByAppIdQuery(app.Id, null))).Value.Version);
        Assert.Equal("1.10.0", (await Send(new GetLatestAppVersionByAppIdQuery(app.Id, true))).Value.Version);
    }

    [Fact]
    public async Task MakeAvailableOrUnavailable()
    {
        await App();
        var id = (await Register("1.0.0", "app.exe")).Value.Id;
        var unavailable = await Send(new ToggleAvailableAppVersionCommand(id, false, User));
        Assert.False(unavailable.Value.IsAvailable);
        Assert.Equal("AppVersion.IsAlreadyUnavailable", (await Send(new ToggleAvailableAppVersionCommand(id, false, User))).Error.Code);
        Assert.True((await Send(new ToggleAvailableAppVersionCommand(id, true, User))).Value.IsAvailable);
        Assert.Equal("AppVersion.IsAlreadyAvailable", (await Send(new ToggleAvailableAppVersionCommand(id, true, User))).Error.Code);
    }

    [Fact]
    public async Task DownloadAppFile()
    {
        await App();
        var file = (await Register("1.0.0", "app.exe", "lib/core.dll")).Value.Files.Single(f => f.FileFullName == "core.dll");
        var path = Path.Combine(Storage, "ELV", "1.0.0", "lib", "core.dll");
        var download = (await Send(new DownloadAppFileByIdQuery(file.Id))).Value;
        // The download carries the on-disk path, the bare file name and the file's last write
        // time.
        Assert.Equal((path, "core.dll", File.GetLastWriteTime(path)), (download.Path, download.FileDownloadName, download.LastModified));

        Assert.Equal("AppFile.NotFound", (await Send(new DownloadAppFileByIdQuery(new AppFileId(999)))).Error.Code);
        // The entry survives the file's removal, so the same id now gives FileMissing instead of
        // NotFound.
        File.Delete(path);
        Assert.Equal("AppFile.FileMissing", (await Send(new DownloadAppFileByIdQuery(file.Id))).Error.Code);
    }

    [Fact]
    public async Task DownloadUpdater()
    {
        // The updater archive is looked for at storage/updater/updater.zip, built from the folder
        // and archive settings.
        Assert.Equal("AppFile.UpdaterMissing", (await Send(new DownloadUpdaterQurey())).Error.Code);
        var path = Path.Combine(Storage, "updater", "updater.zip");
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, "zip");
        var download = (await Send(new DownloadUpdaterQurey())).Value;
        Assert.Equal((path, "updater.zip", File.GetLastWriteTime(path)), (download.Path, download.FileDownloadName, download.LastModified));
    }

    [Fact]
    public async Task UpdateCheck()
    {
        // The request id later serves as the key material for the start token.
        var requestId = Guid.NewGuid();
        // ReleaseOnly is true and the API base URL is given with each check.
        UpdateCheckCommand Check(params ClientFileDto[] files) =>
            new(new UpdateCheckRequest("ELV", requestId, ReleaseOnly: true, files), "https://host/api");
        // Before App no application has code ELV.
        Assert.Equal("Application.NotFound", (await Send(Check())).Error.Code);
        await App();
        // Client files are built from the registered entries with the same dates, keyed by file
        // name.
        var files = (await Register("1.0.0", "app.exe", "lib/core.dll", "lib/x/deep.txt")).Value.Files
            .Select(f => new ClientFileDto(f.CheminRelatif, f.FileFullName, f.DateModif)).ToDictionary(f => f.FileFullName);
        // Sending every file with its exact date means nothing is out of date.
        var upToDate = (await Send(Check([.. files.Values]))).Value;
        Assert.False(upToDate.NeedsUpdate);
        Assert.Empty(upToDate.Updates);
        // Both endpoints are the given base URL with /updater or /appfiles added; UpdaterExe comes
        // from the settings.
        Assert.Equal(("https://host/api/updater", "https://host/api/appfiles", "Updater.exe"),
            (upToDate.UpdaterEndpoint, upToDate.FilesEndpoint, upToDate.UpdaterExe));

        // The client lacks deep.txt and holds core.dll with another date.
        var core = files["core.dll"];
        var check = (await Send(Check(files["app.exe"], core with { DateModif = core.DateModif.AddDays(-1) }))).Value;
        Assert.True(check.NeedsUpdate);
        // Only the missing and the changed file are listed; app.exe, which matches, is not.
        Assert.Equal(["core.dll", "deep.txt"], check.Updates.Select(u => u.FileFullName).Order());
        // Each update's Id is an app file id that downloads.
        await Assert.AllAsync(check.Updates, async u => Assert.True((await Send(new DownloadAppFileByIdQuery(u.Id))).IsSuccess));

        // The start token: the application and the generic password, readable with the code and the request id.
        var token = Convert.FromBase64String(check.StartToken);
        using var aes = Aes.Create();
        // HKDF-SHA256 turns the request id bytes into a 32-byte AES key with the UTF-8 code as
        // salt; the token's first 16 bytes are the IV and the rest the CBC ciphertext, with PKCS7
        // padding by default.
        aes.Key = HKDF.DeriveKey(HashAlgorithmName.SHA256, requestId.ToByteArray(), 32, Encoding.UTF8.GetBytes("ELV"));
        var json = JsonDocument.Parse(aes.DecryptCbc(token[16..], token[..16])).RootElement;
        // The decrypted JSON holds the application object and the password set in TestHost.
        Assert.Equal("ELV", json.GetProperty("Application").GetProperty("Code").GetString());
        Assert.Equal("Generic-AD-1", json.GetProperty("AdGenericPassword").GetString());
    }
}
