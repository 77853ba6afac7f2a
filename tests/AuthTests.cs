/*
 * Exercises the authorization commands and queries end to end through Send, building applications,
 * roles, resources, permissions and users with small helpers and checking each result's Value or
 * Error.Code. The helpers read Value at once, so each assumes its create succeeds, and later steps
 * rely on the ids they return. The delete steps follow a fixed order: an entity still referenced
 * elsewhere is refused with IsUsed until that reference is removed. Passwords are checked through
 * IUserRepository from the test host, because UserResponse carries no password.
 */
using GallaTor.Domain.Authentication.DTOs;
using GallaTor.Domain.Authorization.StrongIds;
using Lordaren.Authentication.DTOs;
using Lordaren.Authentication.Repositories;
using Lordaren.InfraElevage.Auth.Applications;
using Lordaren.InfraElevage.Auth.Permissions;
using Lordaren.InfraElevage.Auth.Ressources;
using Lordaren.InfraElevage.Auth.Roles;
using Lordaren.InfraElevage.Auth.Users;
using Lordaren.InfraElevage.Persistence;
using Microsoft.EntityFrameworkCore;

namespace Lordaren.InfraElevage.Tests;

/// <summary>
/// Counts such as the 2 applications in Applications hold only if each test begins with empty
/// tables; xUnit builds a new instance of the class for every test.
/// </summary>
public class AuthTests : TestHost
{
    /// <summary>
    /// The name is "App " plus the code, so App("ELV") is named "App ELV", which the lookup in
    /// Applications checks.
    /// </summary>
    private async Task<ApplicationResponse> App(string code) =>
        (await Send(new CreateApplicationCommand(new ApplicationRequest($"App {code}", code)))).Value;

    private async Task<RoleResponse> Role(ApplicationResponse app, string code) =>
        (await Send(new CreateRoleCommand(new RoleRequest(app.Id.Value, code, null)))).Value;

    private async Task<RessourceResponse> Ressource(ApplicationResponse app, string code) =>
        (await Send(new CreateRessourceCommand(new RessourceRequest(app.Id.Value, code, null)))).Value;

    /// <summary>
    /// Grants only Acces and Visualisation; the other five flags start false, which
    /// UpdatePermissionCommand in Permissions flips.
    /// </summary>
    private async Task<PermissionResponse> Permission(RoleResponse role, RessourceResponse ressource) =>
        (await Send(new CreatePermissionCommand(new CreatePermissionRequest(role.Id.Value, ressource.Id.Value,
            true, true, false, false, false, false, false)))).Value;

    /// <summary>
    /// The short name is the login in upper case, so "jdoe" gets "JDOE"; with no AccountType the
    /// request makes a Local account with the given password.
    /// </summary>
    private async Task<UserResponse> User(string login, string password, params int[] roles) =>
        (await Send(new CreateUserCommand(new CreateUserRequest(login, login.ToUpperInvariant(), "Nom", null, roles, password)))).Value;

    [Fact]
    public async Task Applications()
    {
        var app = await App("ELV");
        var other = await App("OTH");
        // A second application may not reuse the code ELV.
        Assert.Equal("Application.CodeExists", (await Send(new CreateApplicationCommand(new ApplicationRequest("x", "ELV")))).Error.Code);
        Assert.Equal(2, (await Send(new GetApplicationsQuery())).Value.Count);
        Assert.Equal("App ELV", (await Send(new GetApplicationByIdQuery(app.Id))).Value.Nom);
        Assert.Equal("Application.NotFound", (await Send(new GetApplicationByIdQuery(new ApplicationId(99)))).Error.Code);

        // Keeping its own code is allowed, so the uniqueness check leaves out the application
        // being updated; taking OTH from the other application is refused just below.
        var kept = await Send(new UpdateApplicationCommand(app.Id, new ApplicationRequest("Elevage", "ELV")));
        Assert.Equal(new ApplicationResponse(app.Id, "Elevage", "ELV"), kept.Value);
        Assert.Equal("Application.CodeExists", (await Send(new UpdateApplicationCommand(app.Id, new ApplicationRequest("x", "OTH")))).Error.Code);

        var role = await Role(app, "R");
        var ressource = await Ressource(other, "S");
        // Either a role (app) or a resource (other) marks an application as used.
        Assert.Equal("Application.IsUsed", (await Send(new DeleteApplicationCommand(app.Id))).Error.Code);
        Assert.Equal("Application.IsUsed", (await Send(new DeleteApplicationCommand(other.Id))).Error.Code);
        Assert.True((await Send(new DeleteRoleCommand(role.Id))).IsSuccess);
        Assert.True((await Send(new DeleteApplicationCommand(app.Id))).IsSuccess);
        // The second delete of the same id finds nothing.
        Assert.Equal("Application.NotFound", (await Send(new DeleteApplicationCommand(app.Id))).Error.Code);
        Assert.True((await Send(new DeleteRessourceCommand(ressource.Id))).IsSuccess);
        Assert.True((await Send(new DeleteApplicationCommand(other.Id))).IsSuccess);
    }

    [Fact]
    public async Task Roles()
    {
        var app = await App("A");
        var other = await App("B");
        var role = await Role(app, "ADMIN");
        Assert.Equal("Role.CodeExists", (await Send(new CreateRoleCommand(new RoleRequest(app.Id.Value, "ADMIN", null)))).Error.Code);
        // The same code in another application is accepted, so role codes are unique per
        // application only.
        await Role(other, "ADMIN");
        // A null application id lists roles of every application; an id narrows the list to that
        // application.
        Assert.Equal(2, (await Send(new GetRolesQuery(null))).Value.Count);
        Assert.Equal(role, Assert.Single((await Send(new GetRolesQuery(app.Id.Value))).Value));
        Assert.Equal("ADMIN", (await Send(new GetRoleByIdQuery(role.Id))).Value.Code);

        var edited = await Send(new EditRoleCommand(role.Id, new RoleRequest(app.Id.Value, "ADMIN", "Admins")));
        Assert.Equal("Admins", edited.Value.Description);
        // Moving the role into the application that already has ADMIN is refused, so the check
        // uses the target application, not the current one.
        Assert.Equal("Role.CodeExists", (await Send(new EditRoleCommand(role.Id, new RoleRequest(other.Id.Value, "ADMIN", null)))).Error.Code);
        Assert.Equal("Role.NotFound", (await Send(new EditRoleCommand(new RoleId(99), new RoleRequest(app.Id.Value, "X", null)))).Error.Code);

        // A user holding the role blocks its deletion.
        var user = await User("holder", "pw", role.Id.Value);
        Assert.Equal("Role.IsUsed", (await Send(new DeleteRoleCommand(role.Id))).Error.Code);
        // An update with an empty role list drops the role, yet the permission made next still
        // blocks the delete, so both kinds of reference count.
        await Send(new UpdateUserCommand(user.Id, new UpdateUserRequest(user.NomCourt, user.Nom, null, null, null, null, null, [])));
        var permission = await Permission(role, await Ressource(app, "RES"));
        Assert.Equal("Role.IsUsed", (await Send(new DeleteRoleCommand(role.Id))).Error.Code);
        await Send(new DeletePermissionCommand(permission.Id));
        Assert.True((await Send(new DeleteRoleCommand(role.Id))).IsSuccess);
        Assert.Equal("Role.NotFound", (await Send(new GetRoleByIdQuery(role.Id))).Error.Code);
    }

    [Fact]
    public async Task Ressources()
    {
        var app = await App("A");
        var other = await App("B");
        var troupeau = await Ressource(app, "TROUPEAU");
        var animal = await Ressource(app, "ANIMAL");
        Assert.Equal("Ressource.CodeExists", (await Send(new CreateRessourceCommand(new RessourceRequest(app.Id.Value, "TROUPEAU", null)))).Error.Code);
        // As with roles, resource codes need only be unique within one application: 3 resources in
        // all, 2 of them in app.
        await Ressource(other, "TROUPEAU");
        Assert.Equal(3, (await Send(new GetRessourcesQuery(null))).Value.Count);
        Assert.Equal(2, (await Send(new GetRessourcesQuery(app.Id.Value))).Value.Count);
        Assert.Equal(troupeau, (await Send(new GetRessourceByIdQuery(troupeau.Id))).Value);

        var updated = await Send(new UpdateRessourceCommand(troupeau.Id, new RessourceRequest(app.Id.Value, "TROUPEAU", "Troupeaux")));
        Assert.Equal("Troupeaux", updated.Value.Libelle);
        // Renaming TROUPEAU to ANIMAL, the code of its sibling, is refused.
        Assert.Equal("Ressource.CodeExists", (await Send(new UpdateRessourceCommand(troupeau.Id, new RessourceRequest(app.Id.Value, "ANIMAL", null)))).Error.Code);

        var role = await Role(app, "R");
        // With no permission yet, both resources of app are free for the role.
        Assert.Equal(2, (await Send(new GetRessourcesDispoRoleQuery(role.Id))).Value.Count);
        var permission = await Permission(role, troupeau);
        // The permission on troupeau takes it off the list, leaving only animal.
        Assert.Equal(animal.Id, Assert.Single((await Send(new GetRessourcesDispoRoleQuery(role.Id))).Value).Id);
        Assert.Equal("Role.NotFound", (await Send(new GetRessourcesDispoRoleQuery(new RoleId(99)))).Error.Code);

        Assert.Equal("Ressource.IsUsed", (await Send(new DeleteRessourceCommand(troupeau.Id))).Error.Code);
        await Send(new DeletePermissionCommand(permission.Id));
        Assert.True((await Send(new DeleteRessourceCommand(troupeau.Id))).IsSuccess);
        Assert.Equal("Ressource.NotFound", (await Send(new GetRessourceByIdQuery(troupeau.Id))).Error.Code);
    }

    [Fact]
    public async Task Permissions()
    {
        var app = await App("A");
        var other = await App("B");
        var role = await Role(app, "R");
        var ressource = await Ressource(app, "S");
        var otherRessource = await Ressource(other, "S");
        var permission = await Permission(role, ressource);
        // The role belongs to app and otherRessource to other, and the create still succeeds; the
        // lookups by user below show how such a permission is sorted.
        var outside = await Permission(role, otherRessource);
        // Both ids are 99 and the error names the role, so the role is looked up before the
        // resource.
        Assert.Equal("Role.NotFound", (await Send(new CreatePermissionCommand(new CreatePermissionRequest(99, 99, true, true, true, true, true, true, true)))).Error.Code);
        Assert.Equal("Ressource.NotFound", (await Send(new CreatePermissionCommand(new CreatePermissionRequest(role.Id.Value, 99, true, true, true, true, true, true, true)))).Error.Code);
        // A role may have only one permission on a given resource.
        Assert.Equal("Permission.Exists", (await Send(new CreatePermissionCommand(new CreatePermissionRequest(role.Id.Value, ressource.Id.Value, true, true, true, true, true, true, true)))).Error.Code);
        Assert.Equal(permission, (await Send(new GetPermissionByIdQuery(permission.Id))).Value);

        var updated = await Send(new UpdatePermissionCommand(permission.Id, new UpdatePermissionRequest(false, false, true, true, true, true, true)));
        // Only the seven flags change; the id, role and resource stay those of the original
        // permission.
        Assert.Equal(permission with { Acces = false, Visualisation = false, Execution = true, Ajout = true, Modification = true, Suppression = true, Special = true }, updated.Value);

        Assert.Equal(2, (await Send(new GetPermissionsQuery())).Value.Count);
        Assert.Equal(permission.Id, Assert.Single((await Send(new GetPermissionsFromRessourceQuery(ressource.Id.Value))).Value).Id);
        Assert.Equal("Ressource.NotFound", (await Send(new GetPermissionsFromRessourceQuery(99))).Error.Code);
        Assert.Equal(2, (await Send(new GetPermissionsFromRoleQuery(role.Id.Value))).Value.Count);
        Assert.Equal("Role.NotFound", (await Send(new GetPermissionsFromRoleQuery(99))).Error.Code);

        var user = await User("jdoe", "pw", role.Id.Value);
        var stranger = await User("nobody", "pw");
        // The per-application lookup goes by the resource's application: permission (resource in
        // app) appears for app, outside (resource in other) for other, even though both come
        // through the same role.
        Assert.Equal(permission.Id, Assert.Single((await Send(new GetPermissionsFromUserQuery(user.Id.Value, app.Id.Value))).Value).Id);
        Assert.Equal(outside.Id, Assert.Single((await Send(new GetPermissionsFromUserQuery(user.Id.Value, other.Id.Value))).Value).Id);
        // A user with no roles gets an empty list, not an error.
        Assert.Empty((await Send(new GetPermissionsFromUserQuery(stranger.Id.Value, app.Id.Value))).Value);
        // The user is checked first, then the application.
        Assert.Equal("User.NotFound", (await Send(new GetPermissionsFromUserQuery(99, app.Id.Value))).Error.Code);
        Assert.Equal("Application.NotFound", (await Send(new GetPermissionsFromUserQuery(user.Id.Value, 99))).Error.Code);

        Assert.True((await Send(new DeletePermissionCommand(permission.Id))).IsSuccess);
        Assert.Equal("Permission.NotFound", (await Send(new DeletePermissionCommand(permission.Id))).Error.Code);
    }

    [Fact]
    public async Task Users()
    {
        var app = await App("A");
        var role = await Role(app, "R");
        var local = await User("jdoe", "Secret-1", role.Id.Value);
        Assert.Equal(("Local", true), (local.AccountType, local.Actif));
        Assert.Equal([role.Id.Value], local.Roles);
        // An AD account is made with AccountType "AD" and a Domaine, and with no password in the
        // request.
        var ad = (await Send(new CreateUserCommand(new CreateUserRequest("mdupont", "MDU", "Dupont", "Marie", [],
            AccountType: "AD", Domaine: "AGRI")))).Value;
        Assert.Equal(("AD", "AGRI"), (ad.AccountType, ad.Domaine));
        var users = Get<IUserRepository>();
        Assert.True(await users.VerifyPasswordAsync(local.Id, "Secret-1", default));
        // The AD account is expected to accept Generic-AD-1, the generic password every directory
        // account receives.
        Assert.True(await users.VerifyPasswordAsync(ad.Id, "Generic-AD-1", default));
        Assert.Equal("User.LoginExists", (await Send(new CreateUserCommand(new CreateUserRequest("jdoe", "X", "N", null, [], "pw")))).Error.Code);
        // MDU is the short name of the AD user made above.
        Assert.Equal("User.NomCourtExists", (await Send(new CreateUserCommand(new CreateUserRequest("x", "MDU", "N", null, [], "pw")))).Error.Code);

        // A failed insert rolls the transaction back: no user is left.
        var failed = await Send(new CreateUserCommand(new CreateUserRequest("broken", "BRK", null!, null, [], "pw")));
        // The null Nom, hidden from the compiler by null!, is what makes the save fail; the count
        // of 2 below is jdoe plus mdupont.
        Assert.Equal("User.SaveError", failed.Error.Code);
        Assert.Equal(2, (await Send(new GetUsersQuery())).Value.Count);
        Assert.Equal("jdoe", (await Send(new GetUserByIdQuery(local.Id))).Value.Login);
        Assert.Equal("User.NotFound", (await Send(new GetUserByIdQuery(new UserId(99)))).Error.Code);

        // The update replaces the role list outright, so an empty list clears it, and the password
        // stays as it was.
        var updated = await Send(new UpdateUserCommand(local.Id, new UpdateUserRequest("JDO", "Doe", "John", "ORG", "ORG;ORG2", "j@d.fr", "OCT", [])));
        Assert.Equal(("JDO", "John", "j@d.fr"), (updated.Value.NomCourt, updated.Value.Prenom, updated.Value.Courriel));
        Assert.Empty(updated.Value.Roles);
        Assert.True(await users.VerifyPasswordAsync(local.Id, "Secret-1", default));
        // Taking another user's short name is refused on update as well as on create.
        Assert.Equal("User.NomCourtExists", (await Send(new UpdateUserCommand(local.Id, new UpdateUserRequest("MDU", "Doe", null, null, null, null, null, [])))).Error.Code);

        Assert.False((await Send(new EnableUserCommand(local.Id, false))).Value.Actif);
        Assert.True((await Send(new EnableUserCommand(local.Id, true))).Value.Actif);

        // The shown code gives no command that sets IsSystem, so the test writes it straight to
        // the table; ExecuteSqlRawAsync turns {0} into a parameter rather than pasting the value
        // into the text.
        await Get<InfraElevageDbContext>().Database.ExecuteSqlRawAsync("UPDATE \"User\" SET \"IsSystem\" = 1 WHERE \"Id\" = {0}", ad.Id.Value);
        Assert.Equal("User.IsSystem", (await Send(new DeleteUserCommand(ad.Id))).Error.Code);
        Assert.True((await Send(new DeleteUserCommand(local.Id))).IsSuccess);
        Assert.Equal("User.NotFound", (await Send(new DeleteUserCommand(local.Id))).Error.Code);
    }

    [Fact]
    public async Task ChangePassword()
    {
        var user = await User("jdoe", "Old-1");
        // Returns only the error code, so one helper serves both the failing and the passing
        // calls.
        async Task<string> Change(UserId id, string old, string @new, string confirm) =>
            (await Send(new ChangeUserPasswordCommand(id, new ChangePasswordRequest(old, @new, confirm)))).Error.Code;

        // Each call below gets exactly one thing wrong: the old password, the confirmation, a new
        // password equal to the old, a forbidden account, then an unknown id.
        Assert.Equal("User.BadCredentials", await Change(user.Id, "wrong", "New-1", "New-1"));
        Assert.Equal("User.NewPasswordMismatch", await Change(user.Id, "Old-1", "New-1", "New-2"));
        Assert.Equal("User.PasswordMustBeDifferent", await Change(user.Id, "Old-1", "Old-1", "Old-1"));
        // A user with login "system" is refused even with the right old password.
        Assert.Equal("User.PasswordChangeForbidden", await Change((await User("system", "Sys-1")).Id, "Sys-1", "New-1", "New-1"));
        var ad = (await Send(new CreateUserCommand(new CreateUserRequest("ad", "AD", "N", null, [], AccountType: "AD")))).Value;
        // An AD account is refused even when given its generic password.
        Assert.Equal("User.PasswordChangeForbidden", await Change(ad.Id, "Generic-AD-1", "New-1", "New-1"));
        Assert.Equal("User.NotFound", await Change(new UserId(99), "Old-1", "New-1", "New-1"));

        // A successful change is recognized by an empty error code.
        Assert.Equal(string.Empty, await Change(user.Id, "Old-1", "New-1", "New-1"));
        var users = Get<IUserRepository>();
        Assert.True(await users.VerifyPasswordAsync(user.Id, "New-1", default));
        // The old password no longer verifies, so the change replaced it rather than adding a
        // second one.
        Assert.False(await users.VerifyPasswordAsync(user.Id, "Old-1", default));
    }
}
