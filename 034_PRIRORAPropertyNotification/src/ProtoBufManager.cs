/*
 * Adds a GenerateProtoFile console command under the ProtoBufManager command level when
 * constructed. The handler picks an exporter from the product argument. With the list switch it
 * prints the transformed schema; otherwise the exporter writes its file.
 */
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;
using System;

namespace PRIRORA.PropertyNotification
{
    /// <summary>
    /// Provides generation of proto files from cs definitions for connection to c++ products from Console Interpreter.
    /// This section may migrate into a separate project over time, so that we can get better separation between the base
    /// framework and the typemirroring of the product specific aspects.
    /// </summary>
    public sealed class ProtoBufManager
    {

        public ProtoBufManager()
        {
            InitCommands();
        }

        private void InitCommands()
        {
            CmdLevel protoBufManagerLevel = Interp.Instance.FindOrAddLevel("ProtoBufManager", "Access to ProtoBuf Manager commands.");
            protoBufManagerLevel.AddCmd(new Cmd("GenerateProtoFile", "Generates a product specific proto file from which c++ protobuf parsers can be built through the protoc executable. Usage: gpf [ 360 | Plugin ] (add optional -l switch to print to screen instead).", GenerateProtoFileCmd,
                                                                  new MandatoryArgument("product", "The product that you wish to generate the proto file for. Options: [ 360 | Plugin ]"),
                                                                  new SwitchArgument('l', "list", "List the proto file to screen instead of writing to file.")
                                               )
            );

        }

        /// <summary>
        /// The product value must equal "360" or "Plugin" exactly, with matching case. Any other
        /// value only prints a message, leaving protoBuf null, so nothing is generated.
        /// </summary>
        private void GenerateProtoFileCmd(UserArgumentValues args)
        {
            string product;
            if (args.GetValueForArgument("product", out product))
            {
                ProtoBufExporter protoBuf = null;
                if (product == "360")
                {
                    protoBuf = new Prirora360ProtoBufExporter();
                }
                else if (product == "Plugin")
                {
                    protoBuf = new PluginProtoBufExporter();
                }
                else
                {
                    Console.WriteLine("Provided product '" + product + "' is not an option, please use '360' or 'Plugin'.");
                }

                if (protoBuf != null)
                {
                    // The printed text comes from GenerateProtoString, which has no syntax line or
                    // package lines. Those are added only by GenerateProtoFile.
                    if (args.ArgumentIsPresent("list"))
                    {
                        Console.WriteLine(protoBuf.GenerateProtoString());
                    }
                    else
                    {
                        protoBuf.GenerateProtoFile();
                    }
                }
            }
            else
            {
                // The product argument is mandatory, so the interpreter is expected to reject the
                // command before the handler runs without it.
                PriroraAssert.Fail("Mandatory argument was not supplied, CMD Interpreter should've filtered this out.");
            }
        }
    }
}
