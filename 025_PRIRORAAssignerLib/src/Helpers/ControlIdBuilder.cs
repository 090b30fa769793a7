/*
 * Keeps a dotted name prefix with a regularity, regular and index, so nested parts can derive
 * child builders and end by producing ControlId values. AppendName returns a new builder and
 * leaves this one unchanged, so one parent can be shared by several children.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib.Helpers;

/// <summary>
/// A class which builds control IDs.
/// </summary>
public class ControlIdBuilder
{
    private const char Separator = '.';
    public string Name { get; set; }
    public AssignerRegularity Regularity { get; set; }
    public int Regular { get; set; }
    public int Index { get; set; }

    public ControlIdBuilder(string name, AssignerRegularity regularity, int regular = 0, int index = 0)
    {
        Name = name;
        Regularity = regularity;
        Regular = regular;
        Index = index;
    }

    public ControlIdBuilder(ControlIdBuilder other)
    {
        PriroraAssert.Assert(other != null, "You must provide a valid ControlIdBuilder to copy.");
        Name = other.Name;
        Regularity = other.Regularity;
        Regular = other.Regular;
        Index = other.Index;
    }

    public ControlIdBuilder AppendName(string primaryName)
    {
        return new ControlIdBuilder(NameWithAppend(primaryName), Regularity, Regular, Index);
    }

    public ControlId ToControlId(string append)
    {
        return new ControlId(NameWithAppend(append), Regularity, Regular, Index);
    }

    private string NameWithAppend(string append)
    {
        // A null or empty Name yields just the appended part; otherwise, for example, Name "Eq"
        // with append "Gain" gives "Eq.Gain".
        return string.IsNullOrEmpty(Name) ? append : (Name + Separator + append);
    }
}
