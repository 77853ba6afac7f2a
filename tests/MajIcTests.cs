/*
 * Runs the MajIC elements, tables, instructions, programmes and programme-element links through
 * Send, each test on a fresh database from its own TestHost. Elements are created first, tables
 * hang on an element and instructions on a table, so tests build parents before children. Links
 * join a caller-chosen programme id to elements. Each request answers a Result whose Value or
 * Error.Code is asserted, so refusals show up as codes such as Element.NotFound or User.NoUser.
 * The last test checks that users recorded on a MajIC row can no longer be deleted.
 */
using GallaTor.Domain.Authorization.StrongIds;
using Lordaren.Authentication.DTOs;
using Lordaren.InfraElevage.Auth.Users;
using Lordaren.InfraElevage.Domain.Enums;
using Lordaren.InfraElevage.MajIC.DTOs;
using Lordaren.InfraElevage.MajIC.Elements;
using Lordaren.InfraElevage.MajIC.Entities;
using Lordaren.InfraElevage.MajIC.Instructions;
using Lordaren.InfraElevage.MajIC.ProgElements;
using Lordaren.InfraElevage.MajIC.Programmes;
using Lordaren.InfraElevage.MajIC.StrongIds;
using Lordaren.InfraElevage.MajIC.Tables;

namespace Lordaren.InfraElevage.Tests;

public class MajIcTests : TestHost
{
    /// <summary>
    /// Acting user sent with each create, update and put; null in its place is refused with
    /// User.NoUser.
    /// </summary>
    private static readonly UserId User = new(1);

    /// <summary>
    /// Creates a Procedure element at column 2, row 3 with every procedure field set and Partiel
    /// reload mode, and reads Value without checking IsSuccess first.
    /// </summary>
    private async Task<ElementResponse> NewElement(string titre = "Stocks") =>
        (await Send(new CreateElementCommand(new ElementCreateRequest((int)TypePanel.Procedure, titre, 2, 3, "Reload",
            "p_debut", "p_fin", (int)ModeRechargement.Partiel, "BD1", "BD2"), User))).Value;

    /// <summary>
    /// Each call creates a new parent element first, so every table made here has an element of its
    /// own; the nulls leave the optional table fields empty.
    /// </summary>
    private async Task<TableResponse> NewTable() =>
        (await Send(new CreateTableCommand(new TableCreateRequest((await NewElement()).Id.Value, "Lots", null, "p_charge", null,
            "LOTS", null, (int)ModeEffacement.Total, "LOCAL"), User))).Value;

    [Fact]
    public async Task Elements()
    {
        // A Titre panel given procedure text and Partiel mode: the next assertion expects those
        // fields dropped to null and the mode set to Complet, so title panels keep no reload
        // settings.
        var titre = await Send(new CreateElementCommand(new ElementCreateRequest((int)TypePanel.Titre, "Titre", 1, 1, "ignored",
            "ignored", ModeRechargement: (int)ModeRechargement.Partiel), User));
        Assert.Equal(new ElementResponse(titre.Value.Id, TypePanel.Titre, "Titre", 1, 1, null, null, null, ModeRechargement.Complet,
            null, null), titre.Value);
        var element = await NewElement();
        Assert.Equal(("Reload", "p_debut", "p_fin", ModeRechargement.Partiel, "BD1"),
            (element.Description, element.ProcDebut, element.ProcFin, element.ModeRechargement, element.BDProcDebut));
        // Two elements exist: the Titre one and the one from NewElement.
        Assert.Equal(2, (await Send(new GetElementsQuery())).Value.Count);
        Assert.Equal(element, (await Send(new GetElementByIdQuery(element.Id))).Value);
        // The update request carries no panel type, so the type stays Procedure, as the assertion
        // checks.
        var updated = await Send(new UpdateElementCommand(element.Id, new ElementUpdateRequest("Stocks 2", 4, 5, null, "p2", null,
            (int)ModeRechargement.Complet, null, null), User));
        Assert.Equal(("Stocks 2", 4, 5, "p2", TypePanel.Procedure),
            (updated.Value.Titre, updated.Value.NumColonne, updated.Value.NumLigne, updated.Value.ProcDebut, updated.Value.TypePanel));
        Assert.True((await Send(new DeleteElementCommand(element.Id))).IsSuccess);
        // Only the Titre element remains after the delete.
        Assert.Single((await Send(new GetElementsQuery())).Value);
    }

    [Fact]
    public async Task ElementsRefuseNoUserAndUnknownId()
    {
        var request = new ElementCreateRequest((int)TypePanel.Titre, "Titre", 1, 1);
        // A null user is refused before anything is stored; the update below is refused the same
        // way even for an existing element.
        Assert.Equal("User.NoUser", (await Send(new CreateElementCommand(request, null!))).Error.Code);
        var element = await NewElement();
        var update = new ElementUpdateRequest("X", 1, 1, null, null, null, 0, null, null);
        Assert.Equal("User.NoUser", (await Send(new UpdateElementCommand(element.Id, update, null!))).Error.Code);
        // No element has id 99 in this fresh database, so get, update and delete each answer
        // Element.NotFound.
        var unknown = new ElementId(99);
        Assert.Equal("Element.NotFound", (await Send(new GetElementByIdQuery(unknown))).Error.Code);
        Assert.Equal("Element.NotFound", (await Send(new UpdateElementCommand(unknown, update, User))).Error.Code);
        Assert.Equal("Element.NotFound", (await Send(new DeleteElementCommand(unknown))).Error.Code);
    }

    [Fact]
    public async Task Tables()
    {
        var table = await NewTable();
        Assert.Equal(("Lots", "p_charge", ModeEffacement.Total, "LOCAL"),
            (table.TitreTable, table.ProcChargement, table.ModeEffacement, table.BDLocale));
        Assert.Single((await Send(new GetTablesQuery())).Value);
        Assert.Equal(table, (await Send(new GetTableByIdQuery(table.Id))).Value);
        // Switches to Conditionnel with a condition string, which the response then carries in
        // CondEffacement.
        var updated = await Send(new UpdateTableCommand(table.Id, new TableUpdateRequest("Lots 2", null, "p_charge", "an = 2024",
            "LOTS", null, (int)ModeEffacement.Conditionnel, "LOCAL"), User));
        Assert.Equal(("Lots 2", "an = 2024", ModeEffacement.Conditionnel),
            (updated.Value.TitreTable, updated.Value.CondEffacement, updated.Value.ModeEffacement));
        Assert.True((await Send(new DeleteTableCommand(table.Id))).IsSuccess);
        Assert.Equal("Table.NotFound", (await Send(new GetTableByIdQuery(table.Id))).Error.Code);
    }

    [Fact]
    public async Task Instructions()
    {
        var table = await NewTable();
        var created = await Send(new CreateInstructionCommand(new InstructionCreateRequest(table.Id.Value,
            (int)ConnexionRechargement.Distante, "SELECT 1", 1, true, "35", 30), User));
        var instruction = created.Value;
        Assert.Equal((table.Id, ConnexionRechargement.Distante, "SELECT 1", "35"),
            (instruction.TableId, instruction.DbConnexion, instruction.SqlText, instruction.Departement));
        Assert.Single((await Send(new GetInstructionsQuery())).Value);
        Assert.Equal(instruction, (await Send(new GetInstructionByIdQuery(instruction.Id))).Value);
        var updated = await Send(new UpdateInstructionCommand(instruction.Id, new InstructionUpdateRequest(
            (int)ConnexionRechargement.Locale, "SELECT 2", 2, false, null, 60), User));
        // The with expression keeps Id and TableId from the created instruction, so the update
        // must change only the six fields given and leave the table link alone.
        Assert.Equal(instruction with { DbConnexion = ConnexionRechargement.Locale, SqlText = "SELECT 2", Ordre = 2,
            AvecDepartement = false, Departement = null, TimeOut = 60 }, updated.Value);
        Assert.True((await Send(new DeleteInstructionCommand(instruction.Id))).IsSuccess);
        // A second delete of the same id finds nothing.
        Assert.Equal("Instruction.NotFound", (await Send(new DeleteInstructionCommand(instruction.Id))).Error.Code);
    }

    [Fact]
    public async Task Programmes()
    {
        // Programme ids are chosen by the caller: the first put creates the row, the second put on
        // the same id replaces its name instead of adding a row.
        var id = new ProgrammeId(42);
        var created = await Send(new PutProgrammeCommand(id, new ProgrammeRequest("Nuit"), User));
        Assert.Equal(new ProgrammeResponse(id, "Nuit"), created.Value);
        var updated = await Send(new PutProgrammeCommand(id, new ProgrammeRequest("Nuit et jour"), User));
        Assert.Equal(new ProgrammeResponse(id, "Nuit et jour"), updated.Value);
        Assert.Equal([updated.Value], (await Send(new GetProgrammesQuery())).Value);
        Assert.Equal(updated.Value, (await Send(new GetProgrammeByIdQuery(id))).Value);
        Assert.True((await Send(new DeleteProgrammeCommand(id))).IsSuccess);
        Assert.Equal("Programme.NotFound", (await Send(new GetProgrammeByIdQuery(id))).Error.Code);
    }

    [Fact]
    public async Task ProgElements()
    {
        var prog = new ProgrammeId(7);
        await Send(new PutProgrammeCommand(prog, new ProgrammeRequest("Matin"), User));
        // Tuple parts run left to right, so A is created before B and gets the lower id.
        var (first, second) = (await NewElement("A"), await NewElement("B"));
        var link = await Send(new PutProgElementCommand(prog, first.Id, User));
        Assert.Equal(new ProgElementResponse(prog, first.Id), link.Value);
        // Putting the same link again returns the same response, and B is the only other link
        // listed later, so links are not duplicated.
        Assert.Equal(link.Value, (await Send(new PutProgElementCommand(prog, first.Id, User))).Value);
        await Send(new PutProgElementCommand(prog, second.Id, User));
        // The query returns the linked elements themselves, in the order A then B.
        Assert.Equal([first, second], (await Send(new GetProgElementsQuery(prog))).Value);
        Assert.True((await Send(new DeleteProgElementCommand(prog, first.Id))).IsSuccess);
        Assert.Equal([second], (await Send(new GetProgElementsQuery(prog))).Value);
        // Removing every link of the programme leaves the programme in place, as the last
        // assertion checks.
        Assert.True((await Send(new DeleteProgElementsCommand(prog))).IsSuccess);
        Assert.Empty((await Send(new GetProgElementsQuery(prog))).Value);
        Assert.True((await Send(new GetProgrammeByIdQuery(prog))).IsSuccess);
    }

    [Fact]
    public async Task UnknownParentsAreRefused()
    {
        // Programme 7 is not put yet, so it is unknown until the put below.
        var (element, prog) = (await NewElement(), new ProgrammeId(7));
        Assert.Equal("Element.NotFound", (await Send(new CreateTableCommand(new TableCreateRequest(99, "T", null, null, null, null,
            null, 0, null), User))).Error.Code);
        Assert.Equal("Table.NotFound", (await Send(new CreateInstructionCommand(new InstructionCreateRequest(99, 0, "SELECT 1", 1,
            false, null, 30), User))).Error.Code);
        // The element exists here, so only the missing programme causes the refusal.
        Assert.Equal("Programme.NotFound", (await Send(new PutProgElementCommand(prog, element.Id, User))).Error.Code);
        Assert.Equal("Programme.NotFound", (await Send(new DeleteProgElementsCommand(prog))).Error.Code);
        await Send(new PutProgrammeCommand(prog, new ProgrammeRequest("Matin"), User));
        // With the programme now present, the unknown element is what is refused; the delete after
        // it fails because no link was ever made.
        Assert.Equal("Element.NotFound", (await Send(new PutProgElementCommand(prog, new ElementId(99), User))).Error.Code);
        Assert.Equal("ProgElement.NotFound", (await Send(new DeleteProgElementCommand(prog, element.Id))).Error.Code);
    }

    [Fact]
    public async Task UserRecordedOnMajIcRowIsUsed()
    {
        // Two real users: one creates programme 1 and the other renames it; both deletions are
        // refused, so the row keeps a reference to the creating user and to the updating one.
        var user = (await Send(new CreateUserCommand(new CreateUserRequest("mdupont", "MDU", "Dupont", null, [],
            Password: "pw")))).Value;
        var editor = (await Send(new CreateUserCommand(new CreateUserRequest("jdoe", "JDO", "Doe", null, [],
            Password: "pw")))).Value;
        await Send(new PutProgrammeCommand(new ProgrammeId(1), new ProgrammeRequest("Nuit"), user.Id));
        await Send(new PutProgrammeCommand(new ProgrammeId(1), new ProgrammeRequest("Nuit et jour"), editor.Id));
        Assert.Equal("User.IsUsed", (await Send(new DeleteUserCommand(user.Id))).Error.Code);
        Assert.Equal("User.IsUsed", (await Send(new DeleteUserCommand(editor.Id))).Error.Code);
    }
}
