/*
 * Factories of the update errors for application versions and their files. Each builds a new Error
 * from a code and a message. A version or file is named by its id number where there is one;
 * otherwise the message uses the application code and version string, or a file's full path.
 */
using System.IO.Abstractions;
using GallaTor.Domain.Update.StrongIds;

namespace Lordaren.InfraElevage.Update.Errors;

public static class UpdateErrors
{
    public static class AppVersion
    {
        public static Error NotFound(AppVersionId id) => new("AppVersion.NotFound", $"No version has the id {id.Value}.");

        /// <summary>
        /// With releaseOnly the message reads "no available release version", otherwise "no
        /// available version".
        /// </summary>
        public static Error NoVersionFound(ApplicationId applicationId, bool releaseOnly) =>
            new("AppVersion.NoVersionFound",
                $"The application {applicationId.Value} has no available {(releaseOnly ? "release " : string.Empty)}version.");

        public static Error AlreadyReferenced(string applicationCode, string version) =>
            new("AppVersion.AlreadyReferenced", $"The version {version} of {applicationCode} is already registered.");

        /// <summary>
        /// Takes the application entity only to print its Code.
        /// </summary>
        public static Error NoMatchingFolder(Lordaren.Authentication.Entities.Application application, string version) =>
            new("AppVersion.NoMatchingFolder", $"No folder holds the version {version} of {application.Code}.");

        public static Error EmptyFolder(Lordaren.Authentication.Entities.Application application, string version) =>
            new("AppVersion.EmptyFolder", $"The folder of the version {version} of {application.Code} holds no file.");

        public static Error IsAlreadyAvailable(AppVersionId id) =>
            new("AppVersion.IsAlreadyAvailable", $"The version {id.Value} is already available.");

        public static Error IsAlreadyUnavailable(AppVersionId id) =>
            new("AppVersion.IsAlreadyUnavailable", $"The version {id.Value} is already unavailable.");
    }

    public static class AppFile
    {
        public static Error NotFound(AppFileId id) => new("AppFile.NotFound", $"No application file has the id {id.Value}.");

        /// <summary>
        /// The message holds both the file's id and the full path of the file given.
        /// </summary>
        public static Error FileMissing(AppFileId id, IFileInfo file) =>
            new("AppFile.FileMissing", $"The application file {id.Value} is missing: {file.FullName}.");

        public static Error UpdaterMissing(IFileInfo file) => new("AppFile.UpdaterMissing", $"The updater is missing: {file.FullName}.");
    }
}
