/*
 * Defines the Table entity: a local table of an element, with a title, procedures run before,
 * during and after loading, a deletion mode with an optional condition, and the local table and
 * database names. Create fixes the owning element and sets the rest through UpdateParametrage,
 * which later edits reuse. Nothing sets ElementId afterwards.
 */
using GallaTor.Domain.Entities;
using Lordaren.InfraElevage.MajIC.StrongIds;

namespace Lordaren.InfraElevage.MajIC.Entities;

/// <summary>How a local table is emptied before it is loaded again.</summary>
public enum ModeEffacement
{
    /// <summary>
    /// Aucun is 0, the default value of ModeEffacement.
    /// </summary>
    Aucun,
    Total,
    Conditionnel,
}

/// <summary>A local table an element reloads: its procedures, how it is emptied, where it lives.</summary>
public sealed class Table : Entity<TableId>
{
    private Table() { }

    public ElementId ElementId { get; private set; } = null!;

    public string TitreTable { get; private set; } = null!;

    public string? ProcDebut { get; private set; }

    public string? ProcChargement { get; private set; }

    /// <summary>
    /// Stored whatever the mode is; nothing here ties it to Conditionnel.
    /// </summary>
    public string? CondEffacement { get; private set; }

    public string? NomTableLocale { get; private set; }

    public string? ProcFin { get; private set; }

    public ModeEffacement ModeEffacement { get; private set; }

    public string? BDLocale { get; private set; }

    public static Table Create(ElementId elementId, string titreTable, string? procDebut, string? procChargement,
        string? condEffacement, string? nomTableLocale, string? procFin, ModeEffacement modeEffacement, string? bdLocale)
    {
        var table = new Table { ElementId = elementId };
        table.UpdateParametrage(titreTable, procDebut, procChargement, condEffacement, nomTableLocale, procFin, modeEffacement, bdLocale);
        return table;
    }

    /// <summary>
    /// Replaces all eight values together; an update must pass unchanged values too, and a null
    /// clears its field.
    /// </summary>
    public void UpdateParametrage(string titreTable, string? procDebut, string? procChargement, string? condEffacement,
        string? nomTableLocale, string? procFin, ModeEffacement modeEffacement, string? bdLocale) =>
        (TitreTable, ProcDebut, ProcChargement, CondEffacement, NomTableLocale, ProcFin, ModeEffacement, BDLocale) =
        (titreTable, procDebut, procChargement, condEffacement, nomTableLocale, procFin, modeEffacement, bdLocale);
}
