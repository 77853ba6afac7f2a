namespace Lordaren.InfraElevage.Domain.Enums;

/// <summary>The database connection an instruction of a reload runs on.</summary>
public enum ConnexionRechargement
{
    Locale,
    Distante,
}
