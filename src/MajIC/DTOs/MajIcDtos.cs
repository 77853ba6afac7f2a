/*
 * Request and response records for the MajIC elements, tables, instructions, programmes and their
 * links. Requests carry enums and parent ids as plain ints, while responses carry the typed enums
 * and strong ids. Update requests leave out the entity's id, its parent and, for elements, its
 * kind, so an update only changes parameters.
 */
using Lordaren.InfraElevage.Domain.Enums;
using Lordaren.InfraElevage.MajIC.Entities;
using Lordaren.InfraElevage.MajIC.StrongIds;

namespace Lordaren.InfraElevage.MajIC.DTOs;

/// <summary>A new element; a title (TypePanel Titre) keeps only its title and position.</summary>
public sealed record ElementCreateRequest(int TypePanel, string Titre, int NumColonne, int NumLigne, string? Description = null,
    string? ProcDebut = null, string? ProcFin = null, int ModeRechargement = 0, string? BDProcDebut = null, string? BDProcFin = null);

/// <summary>
/// No TypePanel, so an update cannot turn a title into a procedure element or back.
/// </summary>
public sealed record ElementUpdateRequest(string Titre, int NumColonne, int NumLigne, string? Description, string? ProcDebut,
    string? ProcFin, int ModeRechargement, string? BDProcDebut, string? BDProcFin);

public sealed record ElementResponse(ElementId Id, TypePanel TypePanel, string Titre, int NumColonne, int NumLigne,
    string? Description, string? ProcDebut, string? ProcFin, ModeRechargement ModeRechargement, string? BDProcDebut, string? BDProcFin);

/// <summary>
/// ElementId is the number of the element that owns the table.
/// </summary>
public sealed record TableCreateRequest(int ElementId, string TitreTable, string? ProcDebut, string? ProcChargement,
    string? CondEffacement, string? NomTableLocale, string? ProcFin, int? ModeEffacement, string? BDLocale);

public sealed record TableUpdateRequest(string TitreTable, string? ProcDebut, string? ProcChargement, string? CondEffacement,
    string? NomTableLocale, string? ProcFin, int? ModeEffacement, string? BDLocale);

public sealed record TableResponse(TableId Id, ElementId ElementId, string TitreTable, string? ProcDebut, string? ProcChargement,
    string? CondEffacement, string? NomTableLocale, string? ProcFin, ModeEffacement ModeEffacement, string? BDLocale);

/// <summary>
/// DbConnexion is the ConnexionRechargement as a number in declaration order: 0 for Locale, 1 for
/// Distante.
/// </summary>
public sealed record InstructionCreateRequest(int TableId, int DbConnexion, string SqlText, int Ordre, bool AvecDepartement,
    string? Departement, int TimeOut);

public sealed record InstructionUpdateRequest(int DbConnexion, string SqlText, int Ordre, bool AvecDepartement,
    string? Departement, int TimeOut);

public sealed record InstructionResponse(InstructionId Id, TableId TableId, ConnexionRechargement DbConnexion, string SqlText,
    int Ordre, bool AvecDepartement, string? Departement, int TimeOut);

/// <summary>
/// Only the description; a programme's number is given separately, since Programme.Create takes its
/// id from the caller.
/// </summary>
public sealed record ProgrammeRequest(string Description);

public sealed record ProgrammeResponse(ProgrammeId Id, string Description);

/// <summary>
/// The two ids that together key one link of a programme to an element.
/// </summary>
public sealed record ProgElementResponse(ProgrammeId ProgId, ElementId ElemId);
