/*
 * Builds the not-found Error for each MajIC entity kind from the id that was looked up. Each code
 * has the form "Kind.NotFound" and the message gives the number. The nested classes carry the
 * entity names, so a call reads MajIcErrors.Element.NotFound(id).
 */
using Lordaren.InfraElevage.MajIC.StrongIds;

namespace Lordaren.InfraElevage.MajIC.Errors;

public static class MajIcErrors
{
    public static class Element
    {
        public static Error NotFound(ElementId id) => new("Element.NotFound", $"No element has the id {id.Value}.");
    }

    public static class Table
    {
        public static Error NotFound(TableId id) => new("Table.NotFound", $"No table has the id {id.Value}.");
    }

    public static class Instruction
    {
        public static Error NotFound(InstructionId id) => new("Instruction.NotFound", $"No instruction has the id {id.Value}.");
    }

    public static class Programme
    {
        public static Error NotFound(ProgrammeId id) => new("Programme.NotFound", $"No programme has the id {id.Value}.");
    }

    public static class ProgElement
    {
        /// <summary>
        /// A link is keyed by a pair, so the message gives both numbers: programme 4 and element 9
        /// give "The programme 4 has no element 9."
        /// </summary>
        public static Error NotFound(ProgElementId id) =>
            new("ProgElement.NotFound", $"The programme {id.ProgId.Value} has no element {id.ElemId.Value}.");
    }
}
