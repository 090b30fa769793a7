/*
 * Makes a set of functions copy the base colour of a leading function. The constructor creates an
 * event control named after the leader, assigns it to the leader's network function id through the
 * shared assigner, and subscribes to its prepare events; each prepare then passes the received
 * base colour on to every follower.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib.Modifiers;

/// <summary>
/// A modifier which causes the base colour of a function or functions to match that of another function.
/// </summary>
public class BaseColourFollowModifier
{
    private readonly AssignerFunction[] m_colourFollowingFunctions;

    public BaseColourFollowModifier(AssignerFunction[] colourFollowingFunctions, string colourLeadingFunctionName, AssignerRegularity colourLeadingFunctionRegularity, int colourLeadingFunctionRegular, int colourLeadingFunctionIndex, AssignerFunctionLocation colourLeadingFunctionLocation)
    {
        this.m_colourFollowingFunctions = colourFollowingFunctions;

        EventAssignerControl colourLeadingControl = new EventAssignerControl($"{colourLeadingFunctionName}.Control", colourLeadingFunctionRegularity, colourLeadingFunctionRegular, colourLeadingFunctionIndex);
        var colourLeadingControlId = new NetworkFunctionId(colourLeadingFunctionName, colourLeadingFunctionRegularity, colourLeadingFunctionRegular, colourLeadingFunctionIndex, colourLeadingFunctionLocation);

        Assigner.TheAssigner.AssignById(colourLeadingControl, colourLeadingControlId);

        colourLeadingControl.PrepareChanged += colourLeadingControl_PrepareChanged;
    }

    private void colourLeadingControl_PrepareChanged(object? sender, PrepareEventArgs e)
    {
        foreach (var colourFollower in m_colourFollowingFunctions)
        {
            // Each follower takes the colour carried in the leader's prepare arguments; with an
            // empty follower array the handler does nothing.
            colourFollower.SetBaseColour(e.BaseColour, prepareAgain: false);
        }
    }
}
