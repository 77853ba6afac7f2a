// Stand-in for the maker's unpublished Lordaren.Authentication library (Lordaren.Authentication.DTOs):
// the requests and responses of the authorization jobs.
using GallaTor.Domain.Authorization.StrongIds;

namespace Lordaren.Authentication.DTOs;

public sealed record ApplicationRequest(string Nom, string Code);

public sealed record ApplicationResponse(ApplicationId Id, string Nom, string Code);

public sealed record RoleRequest(int ApplicationId, string Code, string? Description);

public sealed record RoleResponse(RoleId Id, ApplicationId ApplicationId, string Code, string? Description);

public sealed record RessourceRequest(int ApplicationId, string Code, string? Libelle);

public sealed record RessourceResponse(RessourceId Id, ApplicationId ApplicationId, string Code, string? Libelle);

public sealed record CreatePermissionRequest(int RoleId, int RessourceId, bool Acces, bool Visualisation, bool Execution,
    bool Ajout, bool Modification, bool Suppression, bool Special);

public sealed record UpdatePermissionRequest(bool Acces, bool Visualisation, bool Execution, bool Ajout, bool Modification,
    bool Suppression, bool Special);

public sealed record PermissionResponse(PermissionId Id, RoleId RoleId, RessourceId RessourceId, bool Acces, bool Visualisation,
    bool Execution, bool Ajout, bool Modification, bool Suppression, bool Special);

public sealed record CreateUserRequest(string Login, string NomCourt, string Nom, string? Prenom, IReadOnlyCollection<int> Roles,
    string? Password = null, string? AccountType = null, string? Domaine = null, string? CdOrganisme = null,
    string? AllowedOrganismes = null, string? Courriel = null, string? IdentifiantOctagri = null);

public sealed record UpdateUserRequest(string NomCourt, string Nom, string? Prenom, string? CdOrganisme, string? AllowedOrganismes,
    string? Courriel, string? IdentifiantOctagri, IReadOnlyCollection<int> Roles);

public sealed record UserResponse(UserId Id, string Login, string? Domaine, string AccountType, string NomCourt, string Nom,
    string? Prenom, string? CdOrganisme, string? AllowedOrganismes, string? Courriel, string? IdentifiantOctagri,
    bool IsSystem, bool Actif, List<int> Roles);
