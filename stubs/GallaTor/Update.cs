// Stand-in for the maker's unpublished GallaTor libraries, their update parts: the update strong ids,
// entities and DTOs (GallaTor.Domain.Update.*), the folder listing (GallaTor.Extensions), the token
// encryption (GallaTor.Cryptography), the update comparison (GallaTor.Update) and the error of an
// exception (GallaTor.Domain.Errors).
using System.IO.Abstractions;
using System.Security.Cryptography;
using System.Text;
using GallaTor.Domain.Entities;
using GallaTor.Domain.Primitives;
using GallaTor.Domain.Update.DTOs;
using GallaTor.Domain.Update.Entities;
using GallaTor.Domain.Update.StrongIds;

namespace GallaTor.Domain.Update.StrongIds
{
    public sealed record AppVersionId : StrongId { public AppVersionId(int value) : base(value) { } }
    public sealed record AppFileId : StrongId { public AppFileId(int value) : base(value) { } }
}

namespace GallaTor.Domain.Update.Entities
{
    /// <summary>A version of an application, with the files of its folder.</summary>
    public sealed class AppVersion : Entity<AppVersionId>
    {
        private AppVersion() { }

        public ApplicationId ApplicationId { get; private set; } = null!;

        public string Version { get; private set; } = null!;

        public bool IsAvailable { get; private set; }

        public List<AppFile> Files { get; private set; } = [];

        /// <summary>One AppFile per file, with its folder relative to the version folder ("." at its root).</summary>
        public static AppVersion Create(Lordaren.Authentication.Entities.Application application, string version, bool isAvailable,
            IDirectoryInfo versionFolder, IEnumerable<IFileInfo> files) => new()
        {
            ApplicationId = application.Id,
            Version = version,
            IsAvailable = isAvailable,
            Files = files.Select(f => AppFile.Create(f,
                versionFolder.FileSystem.Path.GetRelativePath(versionFolder.FullName, f.DirectoryName!))).ToList(),
        };

        public void MakeAvailable() => IsAvailable = true;

        public void MakeUnavailable() => IsAvailable = false;
    }

    public sealed class AppFile : Entity<AppFileId>
    {
        private AppFile() { }

        public AppVersionId AppVersionId { get; private set; } = null!;

        public string FileFullName { get; private set; } = null!;

        public string CheminRelatif { get; private set; } = null!;

        public DateTime DateModif { get; private set; }

        internal static AppFile Create(IFileInfo file, string cheminRelatif) =>
            new() { FileFullName = file.Name, CheminRelatif = cheminRelatif, DateModif = file.LastWriteTime };
    }
}

namespace GallaTor.Domain.Update.DTOs
{
    public sealed record AppVersionRegisterRequest(string ApplicationCode, string Version);

    public sealed record AppVersionResponse(AppVersionId Id, ApplicationId ApplicationId, string Version, bool IsAvailable,
        List<AppFile> Files);

    /// <summary>A file the client holds.</summary>
    public sealed record ClientFileDto(string CheminRelatif, string FileFullName, DateTime DateModif);

    public sealed record UpdateCheckRequest(string ApplicationCode, Guid RequestId, bool ReleaseOnly,
        IReadOnlyCollection<ClientFileDto> Files);

    /// <summary>A file the client must download (by its id, from the files endpoint).</summary>
    public sealed record UpdateFileInstructionDto(AppFileId Id, string CheminRelatif, string FileFullName, DateTime DateModif);

    public sealed class UpdateCheckResponse
    {
        public string UpdaterEndpoint { get; set; } = string.Empty;

        public string FilesEndpoint { get; set; } = string.Empty;

        public string UpdaterExe { get; set; } = string.Empty;

        public bool NeedsUpdate { get; set; }

        public List<UpdateFileInstructionDto> Updates { get; set; } = [];

        public string StartToken { get; set; } = string.Empty;
    }
}

namespace GallaTor.Extensions
{
    public static class FileSystemExtensions
    {
        public static IReadOnlyList<IFileInfo> ListFiles(this IDirectoryInfo directory, string searchPattern, SearchOption searchOption) =>
            directory.GetFiles(searchPattern, searchOption);
    }
}

namespace GallaTor.Cryptography
{
    public static class CryptographyExtensions
    {
        /// <summary>
        /// AES (CBC) with a key derived (HKDF-SHA256) from the request id, salted with the code; the result is
        /// the base 64 of the random IV followed by the cipher text.
        /// </summary>
        public static string Encrypt(this string plainText, string code, Guid requestId)
        {
            using var aes = Aes.Create();
            aes.Key = HKDF.DeriveKey(HashAlgorithmName.SHA256, requestId.ToByteArray(), 32, Encoding.UTF8.GetBytes(code));
            return Convert.ToBase64String([.. aes.IV, .. aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV)]);
        }
    }
}

namespace GallaTor.Update
{
    public static class UpdateHelper
    {
        /// <summary>The files of the version the client lacks or holds with another modification date.</summary>
        public static List<AppFile> BuildUpdates(IEnumerable<ClientFileDto> clientFiles, IEnumerable<AppFile> versionFiles)
        {
            var held = clientFiles.Select(f => (f.CheminRelatif, f.FileFullName, f.DateModif)).ToHashSet();
            return versionFiles.Where(f => !held.Contains((f.CheminRelatif, f.FileFullName, f.DateModif))).ToList();
        }
    }
}

namespace GallaTor.Domain.Errors
{
    public static class ApplicationErrors
    {
        public static Error ExceptionOccured(Exception exception) =>
            new("Error.ExceptionOccured", $"{exception.GetType().Name}: {exception.Message}");
    }
}
