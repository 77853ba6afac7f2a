// Stand-in for the maker's unpublished Lordaren.Authentication library (Lordaren.Authentication.Errors):
// the errors of the authorization jobs.
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Primitives;

namespace Lordaren.Authentication.Errors;

public static class AuthErrors
{
    public static class Application
    {
        public static Error NotFound(ApplicationId id) => new("Application.NotFound", $"No application has the id {id.Value}.");

        public static Error NotFound(string code) => new("Application.NotFound", $"No application has the code {code}.");

        public static Error CodeExists(string code) => new("Application.CodeExists", $"The code {code} is taken.");

        public static Error IsUsedCantDelete(ApplicationId id) => new("Application.IsUsed", $"The application {id.Value} is used.");
    }

    public static class Role
    {
        public static Error NotFound(RoleId id) => new("Role.NotFound", $"No role has the id {id.Value}.");

        public static Error CodeExists(ApplicationId applicationId, string code) =>
            new("Role.CodeExists", $"The code {code} is taken in the application {applicationId.Value}.");

        public static Error IsUsedCantDelete(RoleId id) => new("Role.IsUsed", $"The role {id.Value} is used.");
    }

    public static class Ressource
    {
        public static Error NotFound(RessourceId id) => new("Ressource.NotFound", $"No resource has the id {id.Value}.");

        public static Error CodeExists(ApplicationId applicationId, string code) =>
            new("Ressource.CodeExists", $"The code {code} is taken in the application {applicationId.Value}.");

        public static Error IsUsedCantDelete(RessourceId id) => new("Ressource.IsUsed", $"The resource {id.Value} is used.");
    }

    public static class Permission
    {
        public static Error NotFound(PermissionId id) => new("Permission.NotFound", $"No permission has the id {id.Value}.");

        public static Error Exists(RoleId roleId, RessourceId ressourceId) =>
            new("Permission.Exists", $"The role {roleId.Value} already has a permission on the resource {ressourceId.Value}.");
    }

    public static class User
    {
        public static Error NotFound(UserId id) => new("User.NotFound", $"No user has the id {id.Value}.");

        public static Error NoUser() => new("User.NoUser", "No user is given.");

        public static Error LoginExists(string login) => new("User.LoginExists", $"The login {login} is taken.");

        public static Error NomCourtExists(string nomCourt) => new("User.NomCourtExists", $"The short name {nomCourt} is taken.");

        public static Error IsSystemCantDelete() => new("User.IsSystem", "A system account cannot be deleted.");

        public static Error IsUsedCantDelete(UserId id) => new("User.IsUsed", $"The user {id.Value} is used.");

        public static Error PasswordChangeForbidden(UserId id) =>
            new("User.PasswordChangeForbidden", $"The password of the user {id.Value} cannot be changed here.");

        public static Error BadCredentials(UserId id) => new("User.BadCredentials", $"The password of the user {id.Value} is wrong.");

        public static Error NewPasswordMismatch(UserId id) =>
            new("User.NewPasswordMismatch", $"The new password of the user {id.Value} and its confirmation differ.");

        public static Error PasswordMustBeDifferent(UserId id) =>
            new("User.PasswordMustBeDifferent", $"The new password of the user {id.Value} equals the old one.");
    }
}
