/*
 * Defines the Instruction entity: one SQL text of a table's reload, with its connection, order,
 * optional department and timeout. Create fixes the table once and sets the rest through
 * UpdateParametrage, which later edits reuse. Nothing sets TableId afterwards, so an instruction
 * stays with its table.
 */
using GallaTor.Domain.Entities;
using Lordaren.InfraElevage.Domain.Enums;
using Lordaren.InfraElevage.MajIC.StrongIds;

namespace Lordaren.InfraElevage.MajIC.Entities;

/// <summary>One SQL instruction of a table's reload, run in its order on a connection.</summary>
public sealed class Instruction : Entity<InstructionId>
{
    private Instruction() { }

    /// <summary>
    /// Set only in Create.
    /// </summary>
    public TableId TableId { get; private set; } = null!;

    public ConnexionRechargement DbConnexion { get; private set; }

    public string SqlText { get; private set; } = null!;

    /// <summary>
    /// Stored as given; nothing here sorts the instructions or keeps the order numbers unique.
    /// </summary>
    public int Ordre { get; private set; }

    public bool AvecDepartement { get; private set; }

    public string? Departement { get; private set; }

    /// <summary>
    /// No range check here: zero or a negative value is kept as given.
    /// </summary>
    public int TimeOut { get; private set; }

    public static Instruction Create(TableId tableId, ConnexionRechargement dbConnexion, string sqlText, int ordre,
        bool avecDepartement, string? departement, int timeOut)
    {
        var instruction = new Instruction { TableId = tableId };
        instruction.UpdateParametrage(dbConnexion, sqlText, ordre, avecDepartement, departement, timeOut);
        return instruction;
    }

    /// <summary>
    /// Replaces all six values together; a null department clears it, whatever AvecDepartement
    /// says.
    /// </summary>
    public void UpdateParametrage(ConnexionRechargement dbConnexion, string sqlText, int ordre, bool avecDepartement,
        string? departement, int timeOut) =>
        (DbConnexion, SqlText, Ordre, AvecDepartement, Departement, TimeOut) =
        (dbConnexion, sqlText, ordre, avecDepartement, departement, timeOut);
}
