/*
 * Defines the Element entity: a panel placed by column and row that is either a plain title or a
 * procedure panel with reload parameters. CreateTitre sets only the kind, title and position;
 * CreateElement also sets the parameters through UpdateParametrage, the same method later edits
 * use. Setters and the constructor are private, so the state changes only through the factories
 * and the three update methods.
 */
using GallaTor.Domain.Entities;
using Lordaren.InfraElevage.MajIC.StrongIds;

namespace Lordaren.InfraElevage.MajIC.Entities;

/// <summary>The kind of panel an element shows: a plain title, or a reload run by procedures.</summary>
public enum TypePanel
{
    /// <summary>
    /// Declared first, Titre has the value 0 and Procedure 1, the numbers ElementCreateRequest
    /// carries.
    /// </summary>
    Titre,
    Procedure,
}

/// <summary>How an element's tables are reloaded.</summary>
public enum ModeRechargement
{
    /// <summary>
    /// Complet is 0, the default, which a title element keeps since CreateTitre never sets the
    /// mode.
    /// </summary>
    Complet,
    Partiel,
}

/// <summary>A panel of the MajIC screen, at a column and row, that reloads its tables between two procedures.</summary>
public sealed class Element : Entity<ElementId>
{
    /// <summary>
    /// Private so that only the factories, and Entity Framework Core through reflection, build an
    /// element.
    /// </summary>
    private Element() { }

    public TypePanel TypePanel { get; private set; }

    /// <summary>
    /// Both factories set it; null! only silences the nullable warning before that.
    /// </summary>
    public string Titre { get; private set; } = null!;

    public int NumColonne { get; private set; }

    public int NumLigne { get; private set; }

    public string? Description { get; private set; }

    public string? ProcDebut { get; private set; }

    public string? ProcFin { get; private set; }

    public ModeRechargement ModeRechargement { get; private set; }

    public string? BDProcDebut { get; private set; }

    public string? BDProcFin { get; private set; }

    /// <summary>
    /// A title keeps null description, procedures and databases, and the mode stays Complet.
    /// </summary>
    public static Element CreateTitre(string titre, int numColonne, int numLigne) =>
        new() { TypePanel = TypePanel.Titre, Titre = titre, NumColonne = numColonne, NumLigne = numLigne };

    public static Element CreateElement(string titre, int numColonne, int numLigne, string? description, string? procDebut,
        string? procFin, ModeRechargement modeRechargement, string? bdProcDebut, string? bdProcFin)
    {
        var element = new Element { TypePanel = TypePanel.Procedure, Titre = titre, NumColonne = numColonne, NumLigne = numLigne };
        // Reuses the update method so creation and later edits set the same fields the same way.
        element.UpdateParametrage(description, procDebut, procFin, modeRechargement, bdProcDebut, bdProcFin);
        return element;
    }

    public void UpdateTitre(string titre) => Titre = titre;

    /// <summary>
    /// The tuple sets column and row together in one step.
    /// </summary>
    public void UpdatePosition(int numColonne, int numLigne) => (NumColonne, NumLigne) = (numColonne, numLigne);

    /// <summary>
    /// Replaces all six values together: a caller must pass unchanged values too, and a null clears
    /// its field. It does not check TypePanel, so a title can be given parameters.
    /// </summary>
    public void UpdateParametrage(string? description, string? procDebut, string? procFin, ModeRechargement modeRechargement,
        string? bdProcDebut, string? bdProcFin) =>
        (Description, ProcDebut, ProcFin, ModeRechargement, BDProcDebut, BDProcFin) =
        (description, procDebut, procFin, modeRechargement, bdProcDebut, bdProcFin);
}
