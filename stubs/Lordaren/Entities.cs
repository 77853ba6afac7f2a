// Stand-in for the maker's unpublished Lordaren.Authentication library (Lordaren.Authentication.Entities):
// applications, roles, resources, permissions and users.
using GallaTor.Domain.Authorization.StrongIds;
using GallaTor.Domain.Entities;

namespace Lordaren.Authentication.Entities;

public sealed class Application : Entity<ApplicationId>
{
    private Application() { }

    public string Nom { get; private set; } = null!;

    public string Code { get; private set; } = null!;

    public static Application Create(string nom, string code) => new() { Nom = nom, Code = code };

    public void Update(string nom, string code) => (Nom, Code) = (nom, code);
}

public sealed class Role : Entity<RoleId>
{
    private Role() { }

    public ApplicationId ApplicationId { get; private set; } = null!;

    public string Code { get; private set; } = null!;

    public string? Description { get; private set; }

    public static Role Create(ApplicationId applicationId, string code, string? description) =>
        new() { ApplicationId = applicationId, Code = code, Description = description };

    public void Update(ApplicationId applicationId, string code, string? description) =>
        (ApplicationId, Code, Description) = (applicationId, code, description);
}

public sealed class Ressource : Entity<RessourceId>
{
    private Ressource() { }

    public ApplicationId ApplicationId { get; private set; } = null!;

    public string Code { get; private set; } = null!;

    public string? Libelle { get; private set; }

    public static Ressource Create(ApplicationId applicationId, string code, string? libelle) =>
        new() { ApplicationId = applicationId, Code = code, Libelle = libelle };

    public void Update(ApplicationId applicationId, string code, string? libelle) =>
        (ApplicationId, Code, Libelle) = (applicationId, code, libelle);
}

public sealed class Permission : Entity<PermissionId>
{
    private Permission() { }

    public RoleId RoleId { get; private set; } = null!;

    public RessourceId RessourceId { get; private set; } = null!;

    public bool Acces { get; private set; }

    public bool Visualisation { get; private set; }

    public bool Execution { get; private set; }

    public bool Ajout { get; private set; }

    public bool Modification { get; private set; }

    public bool Suppression { get; private set; }

    public bool Special { get; private set; }

    public static Permission Create(RoleId roleId, RessourceId ressourceId, bool acces, bool visualisation, bool execution,
        bool ajout, bool modification, bool suppression, bool special)
    {
        var permission = new Permission { RoleId = roleId, RessourceId = ressourceId };
        permission.Update(acces, visualisation, execution, ajout, modification, suppression, special);
        return permission;
    }

    public void Update(bool acces, bool visualisation, bool execution, bool ajout, bool modification, bool suppression, bool special) =>
        (Acces, Visualisation, Execution, Ajout, Modification, Suppression, Special) =
        (acces, visualisation, execution, ajout, modification, suppression, special);
}

public sealed class User : Entity<UserId>
{
    private User() { }

    public string Login { get; private set; } = null!;

    public string? Domaine { get; private set; }

    /// <summary>"AD" for a directory account, "Local" otherwise.</summary>
    public string AccountType { get; private set; } = null!;

    public string NomCourt { get; private set; } = null!;

    public string Nom { get; private set; } = null!;

    public string? Prenom { get; private set; }

    public string? CdOrganisme { get; private set; }

    public string? AllowedOrganismes { get; private set; }

    public string? Courriel { get; private set; }

    public string? IdentifiantOctagri { get; private set; }

    public bool IsSystem { get; private set; }

    public bool Actif { get; private set; }

    /// <summary>The ids of the roles the user holds.</summary>
    public List<int> Roles { get; private set; } = [];

    public static User Create(string login, string nomCourt, string nom, string? prenom, string? cdOrganisme,
        string? allowedOrganismes, string? courriel, string? identifiantOctagri) =>
        Build(login, null, "Local", nomCourt, nom, prenom, cdOrganisme, allowedOrganismes, courriel, identifiantOctagri);

    public static User CreateFromAD(string login, string domaine, string nomCourt, string nom, string? prenom, string? cdOrganisme,
        string? allowedOrganismes, string? courriel, string? identifiantOctagri) =>
        Build(login, domaine, "AD", nomCourt, nom, prenom, cdOrganisme, allowedOrganismes, courriel, identifiantOctagri);

    private static User Build(string login, string? domaine, string accountType, string nomCourt, string nom, string? prenom,
        string? cdOrganisme, string? allowedOrganismes, string? courriel, string? identifiantOctagri)
    {
        var user = new User { Login = login, Domaine = domaine, AccountType = accountType, Actif = true };
        user.Update(nomCourt, nom, prenom, cdOrganisme, allowedOrganismes, courriel, identifiantOctagri, []);
        return user;
    }

    public void AddToRoles(IEnumerable<int> roles) => Roles = Roles.Union(roles).ToList();

    public void Update(string nomCourt, string nom, string? prenom, string? cdOrganisme, string? allowedOrganismes,
        string? courriel, string? identifiantOctagri, IEnumerable<int> roles)
    {
        (NomCourt, Nom, Prenom, CdOrganisme, AllowedOrganismes, Courriel, IdentifiantOctagri) =
            (nomCourt, nom, prenom, cdOrganisme, allowedOrganismes, courriel, identifiantOctagri);
        Roles = roles.Distinct().ToList();
    }

    public void Activate(bool enable) => Actif = enable;
}
