using GallaTor.Domain.Authorization.StrongIds;
using Lordaren.Authentication.DTOs;
using Lordaren.InfraElevage.Auth.Applications;
using Lordaren.InfraElevage.Auth.Roles;
using Lordaren.InfraElevage.Auth.Users;

namespace Lordaren.InfraElevage.Tests;

public class AuthTests : TestHost
{
    [Fact]
    public async Task Smoke()
    {
        var app = await Send(new CreateApplicationCommand(new ApplicationRequest("Elevage", "ELV")));
        Assert.True(app.IsSuccess, app.Error.Message);
        var dup = await Send(new CreateApplicationCommand(new ApplicationRequest("Elevage 2", "ELV")));
        Assert.Equal("Application.CodeExists", dup.Error.Code);
        var got = await Send(new GetApplicationByIdQuery(app.Value.Id));
        Assert.Equal("ELV", got.Value.Code);
        var role = await Send(new CreateRoleCommand(new RoleRequest(app.Value.Id.Value, "ADMIN", "Admins")));
        Assert.True(role.IsSuccess, role.Error.Message);
        var upd = await Send(new UpdateApplicationCommand(app.Value.Id, new ApplicationRequest("Elevage X", "ELV")));
        Assert.Equal("Elevage X", upd.Value.Nom);
        var user = await Send(new CreateUserCommand(new CreateUserRequest("jdoe", "JD", "Doe", "John", [role.Value.Id.Value], Password: "pw1")));
        Assert.True(user.IsSuccess, user.Error.Message);
        Assert.Equal("Role.IsUsed", (await Send(new DeleteRoleCommand(role.Value.Id))).Error.Code);
        Assert.Equal("Application.IsUsed", (await Send(new DeleteApplicationCommand(app.Value.Id))).Error.Code);
        var pwd = await Send(new ChangeUserPasswordCommand(user.Value.Id, new("pw1", "pw2", "pw2")));
        Assert.True(pwd.IsSuccess, pwd.Error.Message);
        var users = await Send(new GetUsersQuery());
        Assert.Single(users.Value);
    }
}
