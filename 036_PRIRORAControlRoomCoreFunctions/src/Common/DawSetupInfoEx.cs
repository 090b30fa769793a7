/*
 * Provides static setup-instruction text per LayerOption for the two product layers, read by
 * DawSetupInfoAssignerFunction. Each table maps a LayerOption to the lines that the function
 * displays. GetSetupInfoForProductLayerRegularity chooses which table to use from the assigner
 * regularity. The two tables currently hold identical entries, so any text change has to be made
 * in both if they are to stay in step.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System.Collections.Generic;

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    public static class DawSetupInfoEx
    {
        /// <summary>
        /// A single list object serves as the None entry in both tables and as the function's
        /// default value, so changing its contents changes all three.
        /// </summary>
        public static readonly List<string> DefaultSetupInfo = new List<string> { "--" };

        /// <summary>
        /// Lookup for ProductLayerUf8; for example, LayerOption.Hui yields four lines, one per HUI
        /// instance, each naming the same receive and send port from 5 to 8. Options missing from
        /// this table have no entry, and the assigner function then sends nothing for them.
        /// </summary>
        private static readonly Dictionary<LayerOption, List<string>> s_Uf8dawSetupInfoByLayerOption =
            new Dictionary<LayerOption, List<string>>
            {
                { LayerOption.None, DefaultSetupInfo },
                { LayerOption.Hui, new List<string> {
                        "HUI #1 Receive Port 5, Send to Port 5",
                        "HUI #2 Receive Port 6, Send to Port 6",
                        "HUI #3 Receive Port 7, Send to Port 7",
                        "HUI #4 Receive Port 8, Send to Port 8"
                    }
                },
                { LayerOption.NuendoNucleus2, new List<string> {
                        "Logic X > Control Surfaces >",
                        "Setup > New > Install",
                        "> Nucleus X"
                    }
                },
                { LayerOption.CubaseNucleus2, new List<string> {
                        "N/A"
                    }
                },
                { LayerOption.ProtoolsNucleus2, new List<string> {
                        "N/A"
                    }
                },
                { LayerOption.McuAsUF8, new List<string> {
                        "N/A"
                    }
                },
                { LayerOption.FaderPack, new List<string> {
                        "N/A"
                     }
                },
                { LayerOption.McuNucleus2, new List<string> {
                        "N/A"
                    }
                },
                { LayerOption.PushAsUf8, new List<string> {
                        "N/A"
                    }
                },
                { LayerOption.LiveAsUf8, new List<string> {
                        "N/A"
                    }
                }
            };

        /// <summary>
        /// Lookup for ProductLayerUf1, with the same keys and text as the UF8 table.
        /// </summary>
        private static readonly Dictionary<LayerOption, List<string>> s_Uf1dawSetupInfoByLayerOption =
            new Dictionary<LayerOption, List<string>>
            {
                { LayerOption.None, DefaultSetupInfo },
                { LayerOption.Hui, new List<string> {
                        "HUI #1 Receive Port 5, Send to Port 5",
                        "HUI #2 Receive Port 6, Send to Port 6",
                        "HUI #3 Receive Port 7, Send to Port 7",
                        "HUI #4 Receive Port 8, Send to Port 8"
                    }
                },
                { LayerOption.NuendoNucleus2, new List<string> {
                        "Logic X > Control Surfaces >",
                        "Setup > New > Install",
                        "> Nucleus X"
                    }
                },
                { LayerOption.CubaseNucleus2, new List<string> {
                        "N/A"
                    }
                },
                { LayerOption.ProtoolsNucleus2, new List<string> {
                        "N/A"
                    }
                },
                { LayerOption.McuAsUF8, new List<string> {
                        "N/A"
                    }
                },
                { LayerOption.FaderPack, new List<string> {
                        "N/A"
                     }
                },
                { LayerOption.McuNucleus2, new List<string> {
                        "N/A"
                    }
                },
                { LayerOption.PushAsUf8, new List<string> {
                        "N/A"
                    }
                },
                { LayerOption.LiveAsUf8, new List<string> {
                        "N/A"
                    }
                }
            };

        /// <summary>
        /// Returns the shared static dictionary itself rather than a copy, so callers must not
        /// modify it or its lists.
        /// </summary>
        public static Dictionary<LayerOption, List<string>> GetSetupInfoForProductLayerRegularity(
                    AssignerRegularity regularity)
        {
            // Only the two product layer regularities are handled; every other value falls through
            // past the switch.
            switch (regularity)
            {
                case AssignerRegularity.ProductLayerUf8:
                    return s_Uf8dawSetupInfoByLayerOption;
                case AssignerRegularity.ProductLayerUf1:
                    return s_Uf1dawSetupInfoByLayerOption;
            }
            // An unknown regularity asserts and returns null, which leaves the caller with no
            // table.
            PriroraAssert.Assert(false, $@"Unknown product layer {regularity}");
            return null;
        }
    }
}
