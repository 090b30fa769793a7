/*
 * Produces the standard transport group of eleven entries, from time position to the stop/play
 * toggle, in both a control form and a function form, so different surfaces can reuse it under
 * their own names. Both methods add entries in the same order, so the nth control matches the nth
 * function. For example, Transport.Rewind and Rw are fifth, and Transport.Loop and CycleOrLoopMode
 * are tenth.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    internal static class TransportGroupBuilderHelper
    {
        /// <summary>
        /// When passing in set the controlNamePrefix as optional
        /// </summary>
        internal static ControlGroup BuildTransportControlGroup(string controlNamePrefix, string groupPrefix)
        {
            // The group is named groupPrefix followed by TransportControls. Each control is named
            // controlNamePrefix followed by Transport. and the action. C# concatenation treats
            // null as empty, so a null or empty prefix gives plain names such as Transport.Play.
            var group = new ControlGroup(groupPrefix + "TransportControls");
            group.AddControl(controlNamePrefix + "Transport.TimePosition");
            group.AddControl(controlNamePrefix + "Transport.SmpteMode");
            group.AddControl(controlNamePrefix + "Transport.BarBeatsMode");
            group.AddControl(controlNamePrefix + "Transport.ToggleSmpteBeats");
            group.AddControl(controlNamePrefix + "Transport.Rewind");
            group.AddControl(controlNamePrefix + "Transport.Forward");
            group.AddControl(controlNamePrefix + "Transport.Stop");
            group.AddControl(controlNamePrefix + "Transport.Play");
            group.AddControl(controlNamePrefix + "Transport.Record");
            group.AddControl(controlNamePrefix + "Transport.Loop");
            group.AddControl(controlNamePrefix + "Transport.ToggleStopPlay");
            return group;
        }
        
        internal static FunctionGroup BuildTransportFunctionGroup(string functionNamePrefix, string groupPrefix)
        {
            // Function names are only functionNamePrefix plus the action, without the Transport.
            // segment that the control names carry.
            var group = new FunctionGroup(groupPrefix + "TransportFunctions");
            group.AddFunction(functionNamePrefix + "Timecode");
            group.AddFunction(functionNamePrefix + "SmpteMode");
            group.AddFunction(functionNamePrefix + "BarBeatsMode");
            group.AddFunction(functionNamePrefix + "SmpteBeats");
            group.AddFunction(functionNamePrefix + "Rw");
            group.AddFunction(functionNamePrefix + "Fw");
            group.AddFunction(functionNamePrefix + "Stop");
            group.AddFunction(functionNamePrefix + "Play");
            group.AddFunction(functionNamePrefix + "Rec");
            group.AddFunction(functionNamePrefix + "CycleOrLoopMode");
            group.AddFunction(functionNamePrefix + "ToggleStopPlay");
            return group;
        }
    }
}
