/*
 * Describes a menu tree of effects and gives category names and filters over effect tuples. Each
 * node is a container holding a channel mode, an effect category or an effect rack type. A channel
 * mode's children are one fixed root list, which mixes the seven top categories with some effect
 * types. A top category's children come from level 0 of a two-level table and can hold
 * subcategories and types. A subcategory's children come from level 1 and hold only types. A
 * caller walks down by passing the level it is on, starting at 0 for categories taken from the
 * root list.
 */
using PRIRORA.NetworkTypes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Has no members, so code that receives one must test or cast it to a subclass to reach its
    /// Mode, Category or Type.
    /// </summary>
    public abstract class EffectMenuItemContainer
    {
    }

    public class ChannelModeMenuItemContainer : EffectMenuItemContainer
    {
        /// <summary>
        /// The private setter means the value is fixed by the constructor and cannot change
        /// afterwards.
        /// </summary>
        public ChannelModes Mode { get; private set; }

        public ChannelModeMenuItemContainer(ChannelModes mode)
        {
            Mode = mode;
        }
    }

    public class EffectCategoryMenuItemContainer : EffectMenuItemContainer
    {
        public EffectCategory Category { get; private set; }

        public EffectCategoryMenuItemContainer(EffectCategory category)
        {
            Category = category;
        }
    }

    public class EffectTypeMenuItemContainer : EffectMenuItemContainer
    {
        public EffectsRackType Type { get; private set; }

        public EffectTypeMenuItemContainer(EffectsRackType type)
        {
            Type = type;
        }
    }

    // Use a static class to collect extension methods (there is no other equivalent of the 'using' directive in C#).
    // Classes with methods such as these that are extensions to EffectCategory do not seem to get checked by Coverity. If these methods are put
    // directly into the EffectCategory class they get checked, adding a lot of 'unreachable' and 'impossible_return' entries.
    public static class EffectCategoryFilter
    {
        /// <summary>
        /// Index 0 is keyed by the seven categories in the channel-mode root list. Index 1 is keyed
        /// by every category container that appears in a level 0 list. For example, Delay at level
        /// 0 yields EchoDelay, and EchoDelay at level 1 yields DpReflect and ModDelay. Level 1
        /// lists hold only effect types, so the tree goes at most three levels below a channel
        /// mode. Tools holds types only, all 16 of them, and has no subcategory. List order is kept
        /// as written.
        /// </summary>
        static readonly List<Dictionary<EffectCategory, List<EffectMenuItemContainer>>> s_effectCategorySubItemContainers = new List<Dictionary<EffectCategory, List<EffectMenuItemContainer>>>
        {
            new Dictionary<EffectCategory, List<EffectMenuItemContainer>>()
            {
                { EffectCategory.Delay,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectCategoryMenuItemContainer(EffectCategory.EchoDelay),
                        new EffectCategoryMenuItemContainer(EffectCategory.MultiTapDelay),
                        new EffectTypeMenuItemContainer(EffectsRackType.Tape_Delay50),
                        new EffectTypeMenuItemContainer(EffectsRackType.Simple_Delay)
                    }
                },
                { EffectCategory.Dynamics,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectCategoryMenuItemContainer(EffectCategory.Compressor),
                        new EffectTypeMenuItemContainer(EffectsRackType.RackGate),
                        new EffectCategoryMenuItemContainer(EffectCategory.DynamicEQ),
                        new EffectTypeMenuItemContainer(EffectsRackType.Expander),
                        new EffectTypeMenuItemContainer(EffectsRackType.D_Essor)
                    }
                },
                { EffectCategory.EQ,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectTypeMenuItemContainer(EffectsRackType.GateFilterLink_Filter),
                        new EffectCategoryMenuItemContainer(EffectCategory.GFlexEQ),
                        new EffectCategoryMenuItemContainer(EffectCategory.ParametricEQ),
                        new EffectTypeMenuItemContainer(EffectsRackType.Filter_4_Band)
                    }
                },
                { EffectCategory.Modulation,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectCategoryMenuItemContainer(EffectCategory.Chorus),
                        new EffectTypeMenuItemContainer(EffectsRackType.Trem_Pan),
                        new EffectCategoryMenuItemContainer(EffectCategory.Flanger)
                    }
                },
                { EffectCategory.Reverb,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectTypeMenuItemContainer(EffectsRackType.Reverb_3),
                        new EffectTypeMenuItemContainer(EffectsRackType.Reverb_1),
                        new EffectCategoryMenuItemContainer(EffectCategory.ErReverb),
                        new EffectTypeMenuItemContainer(EffectsRackType.ER_1),
                        new EffectTypeMenuItemContainer(EffectsRackType.Reverb_KX)
                    }
                },
                { EffectCategory.Other,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectTypeMenuItemContainer(EffectsRackType.Distortion),
                        new EffectTypeMenuItemContainer(EffectsRackType.Enhancer),
                        new EffectTypeMenuItemContainer(EffectsRackType.Maximizer),
                        new EffectCategoryMenuItemContainer(EffectCategory.GuitarAmp),
                        new EffectTypeMenuItemContainer(EffectsRackType.Fairchild),
                        new EffectTypeMenuItemContainer(EffectsRackType.Melohance),
                        new EffectTypeMenuItemContainer(EffectsRackType.Exciter_SSM_2050)
                    }
                },
                { EffectCategory.Tools,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectTypeMenuItemContainer(EffectsRackType.Mic_Preamp),
                        new EffectTypeMenuItemContainer(EffectsRackType.Crossover),
                        new EffectTypeMenuItemContainer(EffectsRackType.PRIRORA_360),
                        new EffectTypeMenuItemContainer(EffectsRackType.Precision_Fader),
                        new EffectTypeMenuItemContainer(EffectsRackType.Phase),
                        new EffectTypeMenuItemContainer(EffectsRackType.StereoMatrix),
                        new EffectTypeMenuItemContainer(EffectsRackType.StereoStrobe),
                        new EffectTypeMenuItemContainer(EffectsRackType.EarCon),
                        new EffectTypeMenuItemContainer(EffectsRackType.F1A_ChanStrip),
                        new EffectTypeMenuItemContainer(EffectsRackType.GRit_Buss),
                        new EffectTypeMenuItemContainer(EffectsRackType.M_S_Mic_Tool),
                        new EffectTypeMenuItemContainer(EffectsRackType.ConsoleEQ),
                        new EffectTypeMenuItemContainer(EffectsRackType.ConsoleDyn),
                        new EffectTypeMenuItemContainer(EffectsRackType.Vista_Channel),
                        new EffectTypeMenuItemContainer(EffectsRackType.AcceleroModeller),
                        new EffectTypeMenuItemContainer(EffectsRackType.G_Comp)
                    }
                }
            },

            new Dictionary<EffectCategory, List<EffectMenuItemContainer>>()
            {
                { EffectCategory.EchoDelay,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectTypeMenuItemContainer(EffectsRackType.DpReflect),
                        new EffectTypeMenuItemContainer(EffectsRackType.ModDelay)
                    }
                },
                { EffectCategory.MultiTapDelay,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectTypeMenuItemContainer(EffectsRackType.Dual_Delay),
                        new EffectTypeMenuItemContainer(EffectsRackType.Dual_Pan_Delay),
                        new EffectTypeMenuItemContainer(EffectsRackType.Delay_Designer)
                    }
                },
                { EffectCategory.Compressor,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectTypeMenuItemContainer(EffectsRackType.Compressor),
                        new EffectTypeMenuItemContainer(EffectsRackType.FET_Limiter),
                        new EffectTypeMenuItemContainer(EffectsRackType.Compressor_2)
                    }
                },
                { EffectCategory.DynamicEQ,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectTypeMenuItemContainer(EffectsRackType.G_Channel),
                        new EffectTypeMenuItemContainer(EffectsRackType.VHD_Pre),
                        new EffectTypeMenuItemContainer(EffectsRackType.Opto)
                    }
                },
                { EffectCategory.GFlexEQ,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectTypeMenuItemContainer(EffectsRackType.GQ_3_Band),
                        new EffectTypeMenuItemContainer(EffectsRackType.GQ_4_Band),
                        new EffectTypeMenuItemContainer(EffectsRackType.GQ_5_Band),
                        new EffectTypeMenuItemContainer(EffectsRackType.EQ_1)
                    }
                },
                { EffectCategory.ParametricEQ,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectTypeMenuItemContainer(EffectsRackType.Pultec_Pro),
                        new EffectTypeMenuItemContainer(EffectsRackType.Pultec)
                    }
                },
                { EffectCategory.Chorus,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectTypeMenuItemContainer(EffectsRackType.PhaseS_Chorus),
                        new EffectTypeMenuItemContainer(EffectsRackType.Stereo_Chorus),
                        new EffectTypeMenuItemContainer(EffectsRackType.Speakre_Chorus),
                        new EffectTypeMenuItemContainer(EffectsRackType.Chorus)
                    }
                },
                { EffectCategory.Flanger,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectTypeMenuItemContainer(EffectsRackType.Retro_Phaser),
                        new EffectTypeMenuItemContainer(EffectsRackType.Stereo_Flanger),
                        new EffectTypeMenuItemContainer(EffectsRackType.Stereo_Phaser),
                        new EffectTypeMenuItemContainer(EffectsRackType.Rotating_Spkr)
                    }
                },
                { EffectCategory.ErReverb,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectTypeMenuItemContainer(EffectsRackType.ER_3),
                        new EffectTypeMenuItemContainer(EffectsRackType.ER_2),
                        new EffectTypeMenuItemContainer(EffectsRackType.Chamber),
                        new EffectTypeMenuItemContainer(EffectsRackType.HardRoom),
                        new EffectTypeMenuItemContainer(EffectsRackType.SoftRoom)
                    }
                },
                { EffectCategory.GuitarAmp,
                    new List<EffectMenuItemContainer>()
                    {
                        new EffectTypeMenuItemContainer(EffectsRackType.Marsh_Amp),
                        new EffectTypeMenuItemContainer(EffectsRackType.Marsh_Cab)
                    }
                }
            }
        };

        /// <summary>
        /// The first seven entries are exactly the level 0 keys of the table above. The last five
        /// are effect types that sit directly under a channel mode with no category.
        /// </summary>
        static readonly List<EffectMenuItemContainer> s_channelModeSubItemContainers = new List<EffectMenuItemContainer>
        {
            new EffectCategoryMenuItemContainer(EffectCategory.Delay),
            new EffectCategoryMenuItemContainer(EffectCategory.Dynamics),
            new EffectCategoryMenuItemContainer(EffectCategory.EQ),
            new EffectCategoryMenuItemContainer(EffectCategory.Modulation),
            new EffectCategoryMenuItemContainer(EffectCategory.Reverb),
            new EffectCategoryMenuItemContainer(EffectCategory.Other),
            new EffectCategoryMenuItemContainer(EffectCategory.Tools),
            new EffectTypeMenuItemContainer(EffectsRackType.TapeMachine_1),
            new EffectTypeMenuItemContainer(EffectsRackType.TapeMachine_2),
            new EffectTypeMenuItemContainer(EffectsRackType.UserHatch_1),
            new EffectTypeMenuItemContainer(EffectsRackType.Phase100_Laurel),
            new EffectTypeMenuItemContainer(EffectsRackType.Phase100_PureVintageVST3)
        };

        /// <summary>
        /// Maps each category to a fixed label. Some labels differ from the member name; for
        /// example, ParametricEQ gives "P-EQ" and ErReverb gives "ER-Verb".
        /// </summary>
        public static string DisplayName(this EffectCategory effectCategory)
        {
            switch (effectCategory)
            {
                case EffectCategory.Delay: return "Delay";
                case EffectCategory.Dynamics: return "Dynamics";
                case EffectCategory.EQ: return "EQ";
                case EffectCategory.Modulation: return "Modulation";
                case EffectCategory.Reverb: return "Reverb";
                case EffectCategory.Other: return "Other";
                case EffectCategory.Tools: return "Tools";
                case EffectCategory.EchoDelay: return "Echo Delay";
                case EffectCategory.MultiTapDelay: return "Multi-Tap Delay";
                case EffectCategory.Compressor: return "Compressor";
                case EffectCategory.DynamicEQ: return "Dynamic EQ";
                case EffectCategory.GFlexEQ: return "G-Flex EQ";
                case EffectCategory.ParametricEQ: return "P-EQ";
                case EffectCategory.Chorus: return "Chorus";
                case EffectCategory.Flanger: return "Flanger";
                case EffectCategory.ErReverb: return "ER-Verb";
                case EffectCategory.GuitarAmp: return "Guitar Amplifier";
                // BasicDelay has a label here but appears in neither menu table.
                case EffectCategory.BasicDelay: return "Simple Delay";
                // Any value not listed falls back to a prefixed member name, so a category named X
                // shows as "Category: X".
                default: return "Category: " + effectCategory.ToString();
            }
        }

        // Only used with ChannelModes.
        public static List<EffectMenuItemContainer> GetChildContainers(this ChannelModes parent)
        {
            // The parent is ignored, so every channel mode gets this same list instance. A caller
            // that adds to or removes from it changes the root menu for all later calls.
            return s_channelModeSubItemContainers;
        }

        // Only used with EffectCategory.
        public static List<EffectMenuItemContainer> GetChildContainers(this EffectCategory parent, int parentLevel)
        {
            // The list returned on a hit is the instance stored in the table, so changing it
            // changes that node for every later caller.
            List<EffectMenuItemContainer> list;

            // parentLevel must be 0 or 1, because the List indexer throws
            // ArgumentOutOfRangeException for any other value, negatives included. A category
            // looked up at the wrong level is simply absent. For example, EchoDelay at level 0
            // gives an empty list rather than its two types.
            if (s_effectCategorySubItemContainers[parentLevel].TryGetValue(parent, out list))
            {
                return list;
            }
            else
            {
                // A miss yields a fresh empty list each time, so changing it never touches the
                // table.
                return new List<EffectMenuItemContainer>().ToList();
            }
        }

        // Only used with IEnumerable<Tuple<EffectsRackType, EffectStatus, int>>.
        public static IEnumerable<Tuple<EffectsRackType, EffectStatus, int>> FilterByType(this IEnumerable<Tuple<EffectsRackType, EffectStatus, int>> inputTypeData, EffectsRackType effectType)
        {
            // The filter is lazy: it runs again on every enumeration, against whatever the source
            // holds at that moment. Matching tuples are passed through whole, with the type still
            // in Item1.
            return inputTypeData.Where((curInputTypeData) => (curInputTypeData.Item1 == effectType));
        }

        // Only used with IEnumerable<Tuple<EffectsRackType, EffectStatus, int>>.
        public static IEnumerable<Tuple<EffectStatus, int>> GetEffectTypeData(this IEnumerable<Tuple<EffectsRackType, EffectStatus, int>> effects, EffectsRackType requiredEffectType)
        {
            // Applies the same type filter and then drops Item1, so a tuple (Chorus, status, 3)
            // asked for with Chorus yields (status, 3). Evaluation is deferred like the filter
            // above, and a new pair tuple is built on each enumeration.
            return effects
                    .Where(effect => effect.Item1 == requiredEffectType)
                    .Select(effect => { return new Tuple<EffectStatus, int>(effect.Item2, effect.Item3); });
        }
    }
}
