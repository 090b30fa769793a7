/*
 * Defines the console command "Assign", which takes ten arguments naming a function and a control
 * by name, regularity, regular, index and location. It echoes both identities and then asks the
 * assigner to assign that function to that control by name.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib.Diagnostics
{
    internal sealed class MakeAssignmentCommand
    {
        public Cmd Cmd { get; }

        public MakeAssignmentCommand()
        {
            // The first five arguments describe the function and the last five describe the
            // control. Their names are the keys CmdCallback reads back, so a change to any of
            // these strings must be matched there.
            this.Cmd = new Cmd("Assign", "Assign a function to a control", CmdCallback,
                               new MandatoryArgument("function name", "Function name"),
                               new MandatoryArgument("function regularity", "Function regularity"),
                               new MandatoryArgument("function regular", "Function regular"),
                               new MandatoryArgument("function index", "Function index"),
                               new MandatoryArgument("function location", "Function location"),
                               new MandatoryArgument("control name", "Control name"),
                               new MandatoryArgument("control regularity", "Control regularity"),
                               new MandatoryArgument("control regular", "Control regular"),
                               new MandatoryArgument("control index", "Control index"),
                               new MandatoryArgument("control location", "Control location")
                               );
        }

        private static void CmdCallback(UserArgumentValues args)
        {
            string functionName;
            AssignerRegularity functionRegularity;
            int functionRegular;
            int functionIndex;
            AssignerFunctionLocation functionLocation;

            // Regularity and location are read as enum values, and regular and index are read as
            // 32-bit integers, matching the types AssignByName takes.
            args.GetValueForArgument("function name", out functionName);
            args.GetEnumValueForArgument("function regularity", out functionRegularity);
            args.GetInt32ValueForArgument("function regular", out functionRegular);
            args.GetInt32ValueForArgument("function index", out functionIndex);
            args.GetEnumValueForArgument("function location", out functionLocation);

            string controlName;
            AssignerRegularity controlRegularity;
            int controlRegular;
            int controlIndex;
            AssignerControlLocation controlLocation;

            args.GetValueForArgument("control name", out controlName);
            args.GetEnumValueForArgument("control regularity", out controlRegularity);
            args.GetInt32ValueForArgument("control regular", out controlRegular);
            args.GetInt32ValueForArgument("control index", out controlIndex);
            args.GetEnumValueForArgument("control location", out controlLocation);

            // Both identities are echoed before the call, in the same name, regularity, regular,
            // index and location order the user entered them.
            Console.WriteLine();
            Console.WriteLine("Function to assign: [{0} {1} {2} {3} {4}]", functionName, functionRegularity, functionRegular, functionIndex, functionLocation);
            Console.WriteLine("Control to assign to: [{0} {1} {2} {3} {4}]", controlName, controlRegularity, controlRegular, controlIndex, controlLocation);
            Console.WriteLine();

            // AssignByName takes the control's five values first and the function's five second,
            // which is the reverse of the order the command reads them in.
            Assigner.TheAssigner.AssignByName(controlName, controlRegularity, controlRegular, controlIndex, controlLocation,
                                              functionName, functionRegularity, functionRegular, functionIndex, functionLocation);
        }
    }
}
