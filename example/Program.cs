// The host's part, in short: register the library on a local database file, set the settings,
// send a few requests through ISender and print what comes back.
using Lordaren.Authentication.DTOs;
using Lordaren.Core.Security;
using Lordaren.InfraElevage;
using Lordaren.InfraElevage.Auth.Applications;
using Lordaren.InfraElevage.Auth.Permissions;
using Lordaren.InfraElevage.Auth.Ressources;
using Lordaren.InfraElevage.Auth.Roles;
using Lordaren.InfraElevage.Auth.Users;
using GallaTor.Domain.Primitives;
using MediatR;
using Microsoft.Extensions.DependencyInjection;

// A new file name per run, from a Guid in "N" format without dashes, keeps each run on its own
// empty database.
var database = Path.Combine(Path.GetTempPath(), $"infraelevage-example-{Guid.NewGuid():N}.db");
var services = new ServiceCollection().AddInfraElevage($"Data Source={database}");
// Settings are registered on the collection before BuildServiceProvider, because a provider does
// not see registrations added after it is built.
services.Configure<SystemSettings>(s => s.AdGenericPassword = "Generic-AD-1");
using var provider = services.BuildServiceProvider();

// Each request gets its own scope, so scoped services such as the repositories and their context
// are new for every call and released right after it.
async Task<T> Send<T>(IRequest<Result<T>> request)
{
    using var scope = provider.CreateScope();
    var result = await scope.ServiceProvider.GetRequiredService<ISender>().Send(request);
    // Prints the value on success and the error otherwise, under the request's type name.
    Console.WriteLine($"{request.GetType().Name}: {(result.IsSuccess ? result.Value : result.Error)}");
    return result.Value;
}

// Each step feeds the next: role and ressource hang on the application's id, the permission joins
// role and ressource, and the user is given the role.
var app = await Send(new CreateApplicationCommand(new ApplicationRequest("Elevage", "ELV")));
var role = await Send(new CreateRoleCommand(new RoleRequest(app.Id.Value, "GESTION", "Gestionnaires")));
var ressource = await Send(new CreateRessourceCommand(new RessourceRequest(app.Id.Value, "TROUPEAU", "Troupeaux")));
await Send(new CreatePermissionCommand(new CreatePermissionRequest(role.Id.Value, ressource.Id.Value,
    Acces: true, Visualisation: true, Execution: false, Ajout: true, Modification: true, Suppression: false, Special: false)));
var user = await Send(new CreateUserCommand(new CreateUserRequest("mdupont", "MDU", "Dupont", "Marie", [role.Id.Value],
    Password: "Secret-1")));
// Asks for the user's permissions within the application created above, then prints each one.
var permissions = await Send(new GetPermissionsFromUserQuery(user.Id.Value, app.Id.Value));
foreach (var permission in permissions)
{
    Console.WriteLine($"  {permission}");
}
