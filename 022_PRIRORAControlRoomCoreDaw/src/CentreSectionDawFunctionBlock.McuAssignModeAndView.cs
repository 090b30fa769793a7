/*
 * Builds the centre section's assign-mode and view switch functions, one per DawControlMessage
 * constant in each group. Each creation method first looks up the legends for all of its messages
 * through DawCommandLegends. It then builds one SwitchLedDawAssignerFunction per message from
 * three parts: a FunctionId made of a text id, the regularity and the regular number; that
 * message's legends; and the message constant itself. Each function is handed to
 * StoreAssignerFunction with the same momentary-press LED colour type. The two methods read and
 * write no fields of their own, so the only thing tying their calls together is the regularity and
 * regular pair they are given.
 */
using PRIRORA.DawControl;
using PRIRORA.DawControlAssigner;
using PRIRORA.NetworkTypes;
using PRIRORA.ControlRoomCore.Daw.Init;
using PRIRORA.DawControlAssigner.DawAssignerFunctions;
using static PRIRORA.DawControl.DawControlMessage;

namespace PRIRORA.ControlRoomCore.Daw
{
    public partial class CentreSectionDawFunctionBlock : PerPortDawAssignerFunctionBlock
    {
        /// <summary>
        /// Creates sixteen assign-mode functions, one per Assign* message, all sharing the given
        /// regularity and regular number. For example, calling it with regular 2 gives sixteen
        /// FunctionIds that differ only in their text and all carry 2. A call with a different
        /// regular builds a second, separate set.
        /// </summary>
        private void CreateMcuAssignModeFunctions(AssignerRegularity regularity, int regular)
        {
            // Every lookup runs before the first store, so the legends for all sixteen modes are
            // in hand before any function is registered. AssignTrack and its neighbours are
            // DawControlMessage members reached through the using static directive.
            var assignTrack = DawCommandLegends.LookUpLegends(AssignTrack);

            // Adding a new assign mode takes two matching edits: a lookup here and a
            // StoreAssignerFunction call below that passes both this variable and the same
            // constant.
            var assignSend = DawCommandLegends.LookUpLegends(AssignSend);
            // The FunctionId text for this message is shortened to "AssignPanSur" below, so the id
            // text and the constant name cannot be assumed to match when renaming either.
            var assignPanSurround = DawCommandLegends.LookUpLegends(AssignPanSurround);
            var assignPlugin = DawCommandLegends.LookUpLegends(AssignPlugin);
            // The FunctionId text for this message is spelled "AssignEQ", with a capital Q, unlike
            // the AssignEq constant.
            var assignEq = DawCommandLegends.LookUpLegends(AssignEq);
            var assignInst = DawCommandLegends.LookUpLegends(AssignInst);
            var assignRouting = DawCommandLegends.LookUpLegends(AssignRouting);
            // The constant is AssignIO, and its FunctionId text below is also "AssignIO", with
            // both letters capitalised.
            var assignIO = DawCommandLegends.LookUpLegends(AssignIO);
            var assignDevice = DawCommandLegends.LookUpLegends(AssignDevice);
            var assignFxSends = DawCommandLegends.LookUpLegends(AssignFxSends);
            var assignIFxInserts = DawCommandLegends.LookUpLegends(AssignIFxInserts);
            var assignStrip = DawCommandLegends.LookUpLegends(AssignStrip);
            // This is one constant that covers sends, FX, IFX and the first insert together, and
            // it gets a single stored function like every other entry.
            var assignSendsFxIFx1stInsert = DawCommandLegends.LookUpLegends(AssignSendsFxIFx1stInsert);
            var assignVstInstruments = DawCommandLegends.LookUpLegends(AssignVstInstruments);
            var assignMasterInsert = DawCommandLegends.LookUpLegends(AssignMasterInsert);
            // This is the last lookup of the group; the matching AssignInsertBypass entry closes
            // the method.
            var assignInsertBypass = DawCommandLegends.LookUpLegends(AssignInsertBypass);

            // MCU Assign Mode...     
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("AssignTrack", regularity, regular),
                                                             assignTrack,
                                                             AssignTrack),
                                                             LedColourType.MomentaryPressProgressOnButton);


            // The legends variable and the trailing constant must refer to the same message.
            // Swapping them between entries would pair one message's legends with another
            // message's command.
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("AssignSend", regularity, regular),
                                                             assignSend,
                                                             AssignSend),
                                                             LedColourType.MomentaryPressProgressOnButton);
            // The id text is "AssignPanSur" while the legends and message come from
            // AssignPanSurround. This is the only assign-mode entry whose id is a shortened
            // constant name.
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("AssignPanSur", regularity, regular),
                                                             assignPanSurround,
                                                             AssignPanSurround),
                                                             LedColourType.MomentaryPressProgressOnButton);
            // This follows the same three-part pattern as the others: id text, legends looked up
            // above, and the constant again as the message.
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("AssignPlugin", regularity, regular),
                                                             assignPlugin,
                                                             AssignPlugin),
                                                             LedColourType.MomentaryPressProgressOnButton);
            // The id text is "AssignEQ" even though the legends and message use the AssignEq
            // constant.
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("AssignEQ", regularity, regular),
                                                             assignEq,
                                                             AssignEq),
                                                             LedColourType.MomentaryPressProgressOnButton);

            // Every entry passes LedColourType.MomentaryPressProgressOnButton. Changing the colour
            // type here affects only this one function, not the rest of the group.
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("AssignInst", regularity, regular),
                                                             assignInst,
                                                             AssignInst),
                                                             LedColourType.MomentaryPressProgressOnButton);

            // The regularity and regular arguments are forwarded untouched into each FunctionId.
            // The text id is therefore the only part that tells the sixteen functions of one call
            // apart.
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("AssignRouting", regularity, regular),
                                                               assignRouting,
                                                               AssignRouting),
                                                               LedColourType.MomentaryPressProgressOnButton);
            // This uses the assignIO legends and the AssignIO message, matching the lookup made
            // above.
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("AssignIO", regularity, regular),
                                                          assignIO,
                                                          AssignIO),
                                                          LedColourType.MomentaryPressProgressOnButton);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("AssignDevice", regularity, regular),
                                                          assignDevice,
                                                          AssignDevice),
                                                          LedColourType.MomentaryPressProgressOnButton);
            // AssignFxSends is a different constant from AssignSend and AssignSendsFxIFx1stInsert,
            // and each of the three has its own function.
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("AssignFxSends", regularity, regular),
                                                          assignFxSends,
                                                          AssignFxSends),
                                                          LedColourType.MomentaryPressProgressOnButton);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("AssignIFxInserts", regularity, regular),
                                                          assignIFxInserts,
                                                          AssignIFxInserts),
                                                          LedColourType.MomentaryPressProgressOnButton);
            // Each store call builds a new SwitchLedDawAssignerFunction. No instance is reused
            // between entries.
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("AssignStrip", regularity, regular),
                                                          assignStrip,
                                                          AssignStrip),
                                                          LedColourType.MomentaryPressProgressOnButton);
            // The id text is the full constant name, so this id is much longer than the others.
            // Nothing in this method shortens or checks it.
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("AssignSendsFxIFx1stInsert", regularity, regular),
                                                          assignSendsFxIFx1stInsert,
                                                          AssignSendsFxIFx1stInsert),
                                                          LedColourType.MomentaryPressProgressOnButton);
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("AssignVstInstruments", regularity, regular),
                                                          assignVstInstruments,
                                                          AssignVstInstruments),
                                                          LedColourType.MomentaryPressProgressOnButton);
            // This goes through the same constructor and colour type as the rest; the master
            // insert mode gets no special handling here.
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("AssignMasterInsert", regularity, regular),
                                                          assignMasterInsert,
                                                          AssignMasterInsert),
                                                          LedColourType.MomentaryPressProgressOnButton);
            // This is the final store, so functions are registered in the order written, from
            // AssignTrack through AssignInsertBypass. That order is the only sequence this method
            // imposes.
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("AssignInsertBypass", regularity, regular),
                                                         assignInsertBypass,
                                                         AssignInsertBypass),
                                                         LedColourType.MomentaryPressProgressOnButton);


        }

        /// <summary>
        /// Creates sixteen view functions, one per View* message, in the same way as the
        /// assign-mode method. Each FunctionId carries the given regularity and regular number, and
        /// every entry uses the same momentary-press LED colour type. Calling both methods with one
        /// regularity and regular pair gives thirty-two functions whose ids differ only in their
        /// text.
        /// </summary>
        private void CreateMcuViewFunctions(AssignerRegularity regularity, int regular)
        {
            // As in the assign-mode method, all view legends are fetched before any function is
            // stored. ViewMidiTracks and the other constants here come from DawControlMessage
            // through the using static directive.
            var viewMidiTracks = DawCommandLegends.LookUpLegends(ViewMidiTracks);
            var viewInputs = DawCommandLegends.LookUpLegends(ViewInputs);
            var viewAudioTracks = DawCommandLegends.LookUpLegends(ViewAudioTracks);
            // ViewAudioInst is its own message, separate from ViewAudioTracks, and its id text
            // below is "ViewAudioInst" to match.
            var viewAudioInst = DawCommandLegends.LookUpLegends(ViewAudioInst);
            var viewAux = DawCommandLegends.LookUpLegends(ViewAux);
            var viewBusses = DawCommandLegends.LookUpLegends(ViewBusses);
            var viewOutputs = DawCommandLegends.LookUpLegends(ViewOutputs);
            var viewUser = DawCommandLegends.LookUpLegends(ViewUser);
            // ViewFxChannels stands apart from the assign-mode FX constants and produces a
            // separate function in this view set.
            var viewFxChannels = DawCommandLegends.LookUpLegends(ViewFxChannels);
            var viewRemoteBanks = DawCommandLegends.LookUpLegends(ViewRemoteBanks);
            var viewProject = DawCommandLegends.LookUpLegends(ViewProject);
            var viewMixer = DawCommandLegends.LookUpLegends(ViewMixer);
            // The constant name ViewArrSS is used as it stands, both for the lookup and as the id
            // text "ViewArrSS" below.
            var viewArrSS = DawCommandLegends.LookUpLegends(ViewArrSS);
            var viewTrackClip = DawCommandLegends.LookUpLegends(ViewTrackClip);
            var viewBrowser = DawCommandLegends.LookUpLegends(ViewBrowser);
            // This is the last view lookup; the matching ViewDetail entry ends the method.
            var viewDetail = DawCommandLegends.LookUpLegends(ViewDetail);


            // MCU View...
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("ViewMidiTracks", regularity, regular),
                                                             viewMidiTracks,
                                                             ViewMidiTracks),
                                                             LedColourType.MomentaryPressProgressOnButton);

            // Every view entry's id text is identical to its constant name, unlike two of the
            // assign-mode ids.
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("ViewInputs", regularity, regular),
                                                             viewInputs,
                                                             ViewInputs),
                                                             LedColourType.MomentaryPressProgressOnButton);

            // Each entry repeats the constant twice, once for the legends lookup above and once as
            // the message, and the two must stay the same value.
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("ViewAudioTracks", regularity, regular),
                                                             viewAudioTracks,
                                                             ViewAudioTracks),
                                                             LedColourType.MomentaryPressProgressOnButton);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("ViewAudioInst", regularity, regular),
                                                             viewAudioInst,
                                                             ViewAudioInst),
                                                             LedColourType.MomentaryPressProgressOnButton);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("ViewAux", regularity, regular),
                                                             viewAux,
                                                             ViewAux),
                                                             LedColourType.MomentaryPressProgressOnButton);

            // Busses and Outputs are registered as separate functions, each with its own legends
            // and message.
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("ViewBusses", regularity, regular),
                                                             viewBusses,
                                                             ViewBusses),
                                                             LedColourType.MomentaryPressProgressOnButton);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("ViewOutputs", regularity, regular),
                                                             viewOutputs,
                                                             ViewOutputs),
                                                             LedColourType.MomentaryPressProgressOnButton);

            // This entry is built exactly like the others, with no extra arguments for the user
            // view.
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("ViewUser", regularity, regular),
                                                             viewUser,
                                                             ViewUser),
                                                             LedColourType.MomentaryPressProgressOnButton);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("ViewFxChannels", regularity, regular),
                                                             viewFxChannels,
                                                             ViewFxChannels),
                                                             LedColourType.MomentaryPressProgressOnButton);

            // The regular number passed in lands in this FunctionId unchanged, just as it does for
            // every other view entry.
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("ViewRemoteBanks", regularity, regular),
                                                             viewRemoteBanks,
                                                             ViewRemoteBanks),
                                                             LedColourType.MomentaryPressProgressOnButton);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("ViewProject", regularity, regular),
                                                             viewProject,
                                                             ViewProject),
                                                             LedColourType.MomentaryPressProgressOnButton);

            // ViewMixer shares the momentary-press colour type with all thirty-two functions
            // created across both methods.
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("ViewMixer", regularity, regular),
                                                             viewMixer,
                                                             ViewMixer),
                                                             LedColourType.MomentaryPressProgressOnButton);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("ViewArrSS", regularity, regular),
                                                             viewArrSS,
                                                             ViewArrSS),
                                                             LedColourType.MomentaryPressProgressOnButton);

            // The id text "ViewTrackClip" follows the constant name exactly, like every other view
            // entry.
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("ViewTrackClip", regularity, regular),
                                                             viewTrackClip,
                                                             ViewTrackClip),
                                                             LedColourType.MomentaryPressProgressOnButton);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("ViewBrowser", regularity, regular),
                                                             viewBrowser,
                                                             ViewBrowser),
                                                             LedColourType.MomentaryPressProgressOnButton);

            // This is the final view function, so the view set is stored in the order written,
            // from ViewMidiTracks to ViewDetail.
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(new FunctionId("ViewDetail", regularity, regular),
                                                             viewDetail,
                                                             ViewDetail),
                                                             LedColourType.MomentaryPressProgressOnButton);
        }
    }
}
