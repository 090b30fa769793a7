/*
 * Defines the serializable payloads for preset commands, and the static rules that map an assigner
 * regularity to preset file suffixes and decide whether saved preset data can be loaded into a
 * section at a regularity. PresetCmdAssignerArgs carries a PresetCommandArg along with path and
 * string arguments, and each of their properties is tagged for both DataContract and protobuf
 * serialization. PresetPathRegularityHelper turns the suffix table into forward and reverse
 * lookups. PresetUISectionDisplayUtils checks compatibility against fixed per-section tables plus
 * a cross-loading map that is filled at run time, so AllowCrossLoading calls must come before the
 * checks that depend on them. Its availability checks also read the Options family flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.UtilsLib;
using System.Text;
using Options;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Payload for preset assign commands. Carries the <see cref="PresetCommand"/>, a path and string argument,
	/// and optionally a <see cref="PresetCommandArg"/> describing the preset data in more detail.
	/// </summary>
	[DataContract, ProtoContract]
	public class PresetCmdAssignerArgs : ValueEventArgs
	{
		/// <summary>
		/// The ProtoMember numbers are the protobuf wire tags, so renumbering a property stops it
		/// matching data written with the old tag.
		/// </summary>
		[DataMember, ProtoMember(1)]
		public PresetCommand PresetCmd { get; set; }
		
		[DataMember, ProtoMember(2)]
		public string PathArgument { get; set; }

		[DataMember, ProtoMember(3)]
		public string StringArgument { get; set; }

		[DataMember, ProtoMember(4)]
		public PresetCommandArg CommandArg { get; set; }

		[DataMember, ProtoMember(5)]
		public string OriginInfoStr { get; set; }

		/// <summary>
		/// Overloaded for the DOLPHIN Produce Preset commands and in
		/// real life also potentially anything to do with dynamics effect loading or storing.
		/// </summary>
		/// <param name="cmd"></param>
		/// <param name="filepath"></param>
		/// <param name="presetCommand"></param>
		/// <param name="stringArg"></param>
		public PresetCmdAssignerArgs(PresetCommand cmd,  string filepath, PresetCommandArg presetCommand, string stringArg = "")
		{
			// Every argument is stored as given, and CommandArg may be null if the caller passes
			// null.
			PresetCmd = cmd;
			PathArgument = filepath;
			CommandArg = presetCommand;
			StringArgument = stringArg;
			// Stamps the sender's executable info and local construction time, formatted as "info
			// (time)", so the receiver can tell where the command came from.
			OriginInfoStr = String.Format("{0} ({1})", ProcessUtil.ExecutableInfoString, DateTime.Now);
		}


		/// <summary>
		/// This overload leaves CommandArg null, so code that reads CommandArg has to handle null.
		/// </summary>
		public PresetCmdAssignerArgs(PresetCommand cmd, string filePath, string stringArg)
		{
			PresetCmd        = cmd;
			PathArgument     = filePath;
			StringArgument   = stringArg;
			OriginInfoStr = String.Format("{0} ({1})", ProcessUtil.ExecutableInfoString, DateTime.Now);
		}

		/// <summary>
		/// Leaves every property at its default, so OriginInfoStr stays null unless a serializer
		/// fills it in afterwards.
		/// </summary>
		public PresetCmdAssignerArgs()
		{

		}
	}


	[DataContract, ProtoContract]
	public class PresetCommandArg
	{
		[DataMember, ProtoMember(1)]
		public PresetDataType        DataType          { get; set; }

		[DataMember, ProtoMember(2)]
		public PresetUISection        PathSectionType    { get; set; }

		[DataMember, ProtoMember(3)]
		public EffectsRackType        FxRackEffectType     { get; set; }
	
		[DataMember, ProtoMember(4)]
		public AssignerRegularity             PresetRegularity   { get; set; }

		[DataMember, ProtoMember(5)]
		public int                PresetRegular      { get; set; }

		[DataMember, ProtoMember(6)]
		public List< int > FxRackSlotRegulars { get; set; }
		
		[DataMember, ProtoMember(7)]
		public List< int >  FxRackRegulars      { get; set; }

        [DataMember, ProtoMember(8)]
        public bool TransformPreset { get; set; }

		/// <summary>
		/// Starts both lists empty so callers can Add without a null check. The string helpers
		/// below still guard against null, because a DataContractSerializer does not run
		/// constructors during deserialization.
		/// </summary>
		public PresetCommandArg()
		{
			FxRackRegulars = new List< int >();
			FxRackSlotRegulars = new List< int >();
        }

        /// <summary>
        /// Lists each slot value followed by a space inside brackets, for example {1, 4} gives "[1
        /// 4 ]", while an empty or null list gives "[]".
        /// </summary>
        private string FxRackSlotRegularsString()
        {
			var sb = new StringBuilder();
			sb.Append("[");

			if (FxRackSlotRegulars != null)
				foreach (int fxSlot in FxRackSlotRegulars)
				{
					sb.Append(fxSlot).Append(" ");
				}

			sb.Append("]");
			return sb.ToString();
		}

		/// <summary>
		/// Uses the same format as FxRackSlotRegularsString but for FxRackRegulars, for example {2}
		/// gives "[2 ]".
		/// </summary>
		private string FxRackRegularsString()
		{
			var sb = new StringBuilder();
			sb.Append("[");
			// Make this handle a null input
			if (FxRackRegulars != null)
				foreach (int fxRack in FxRackRegulars)
				{
					sb.Append(fxRack).Append(" ");
				}
			sb.Append("]");
			return sb.ToString();
		}

		/// <summary>
		/// Builds a one-line summary for logging, with the label text written directly in front of
		/// each value and the two list helpers supplying the bracketed lists.
		/// </summary>
		public override string ToString()
		{
			var sb = new StringBuilder();
			sb.Append("DataType:").Append(DataType);
			sb.Append(" PathSectionType:").Append(PathSectionType);
			sb.Append(" PresetRegularity ").Append(PresetRegularity);
			sb.Append(" PresetRegular ").Append(PresetRegular);
			sb.Append(" FxRackEffectType: ").Append(FxRackEffectType);
			sb.Append(" FxRackSlotRegulars: ").Append(FxRackSlotRegularsString());
			sb.Append(" FxRackRegulars: ").Append(FxRackRegularsString());
            sb.Append(" TransformPreset").Append(TransformPreset);

            return sb.ToString();
		}

		/// <summary>
		/// Writes one console line per property, each starting with the given preamble so nested
		/// output can be indented.
		/// </summary>
		public void Show(string preamble)
		{
			Console.WriteLine($"{preamble}Data Type: {DataType}");
			Console.WriteLine($"{preamble}Path Section Type: {PathSectionType}");
			Console.WriteLine($"{preamble}Preset Regularity: {PresetRegularity}");
			Console.WriteLine($"{preamble}Preset Regular: {PresetRegular}");
			Console.WriteLine($"{preamble}FX Rack Type: {FxRackEffectType}");
			Console.WriteLine($"{preamble}Fx Rack Slot Regulars: " + FxRackSlotRegularsString());
			Console.WriteLine($"{preamble}Fx Rack Regulars: " + FxRackRegularsString());
            Console.WriteLine($"{preamble}Transform Preset: {TransformPreset}");
        }
    }

	/// <summary>
	/// Helper object for the <see cref="Messages.PresetPathFiltersMessage"/>
	/// Contains two dictionaries with <see cref="PresetUISection"/> keys and bool values,
	/// one for the send filters, one for the recall filters.
	/// Used only to report the included preset filter settings to the user in GUI packages
	/// when a preset recall or store has been performed.
	/// </summary>
	[DataContract, ProtoContract]
	public class PresetPathFiltersValueEventArgs : ValueEventArgs
	{
		/// <summary>
		/// Keyed by section, with a value that tells whether that section was included when the
		/// preset was stored.
		/// </summary>
		[DataMember, ProtoMember(1)]
		public Dictionary< PresetUISection, bool > PresetPathStoreFilters { get; set; }

		[DataMember, ProtoMember(2)]
		public Dictionary< PresetUISection, bool > PresetPathRecallFilters { get; set; }

		/// <summary>
		/// Both dictionaries are kept by reference and not copied, so later changes the caller
		/// makes to them show up in this object.
		/// </summary>
		public PresetPathFiltersValueEventArgs(Dictionary< PresetUISection, bool > storeFilters, Dictionary< PresetUISection, bool > recallFilters)
		{
			PresetPathStoreFilters = storeFilters;
			PresetPathRecallFilters = recallFilters;
		}

		/// <summary>
		/// This constructor is private, so outside code must pass both dictionaries, while this
		/// constructor itself guarantees that neither starts null.
		/// </summary>
		PresetPathFiltersValueEventArgs()
		{
			PresetPathStoreFilters = new Dictionary< PresetUISection, bool >();
			PresetPathRecallFilters = new Dictionary< PresetUISection, bool >();
		}

		/// <summary>
		/// Only adds the class name after the base display text, and does not list the filter
		/// contents.
		/// </summary>
		public override string ToDisplayString()
		{
			var sb = new StringBuilder();
			sb.Append(base.ToDisplayString());
			sb.Append("PresetPathFiltersValueEventArgs");
			return sb.ToString();
		}
	}

	public static class PresetPathRegularityHelper
	{
		/// <summary>
		/// Returns the candidate file suffixes for a regularity, each with the given suffix
		/// appended. With ".xml" as an example, PerChan gives [".chn.xml", ".chan.xml"], PerAux
		/// gives [".aux.xml"], and a regularity missing from the table gives just ".xml", or ""
		/// when suffix is null. A null suffix appended to a table entry adds no text.
		/// </summary>
		public static List< string > PresetFileSuffix(this AssignerRegularity regularity, string suffix)
		{
			if (regularity == AssignerRegularity.PerChan)
			{
				var suffixList = new List< string >();
				// Inside this branch regularity is PerChan, so checking PerChan and indexing by
				// regularity reach the same entry.
				suffixList.Add(s_suffixByKey.ContainsKey(AssignerRegularity.PerChan) ? s_suffixByKey[regularity] + suffix : suffix ?? "");
				// Adds the ".chan" spelling as a second candidate, which MakeReverseLookup also
				// maps back to PerChan.
				suffixList.Add(".chan" + suffix);
				return suffixList;
			}
			else
			{
				var suffixList = new List< string >();
				suffixList.Add(s_suffixByKey.ContainsKey(regularity) ? s_suffixByKey[regularity] + suffix : suffix ?? "");
				return suffixList;
			}
		}
		/// <summary>
		/// Gives only the table suffix, or an empty string for a regularity that is not in the
		/// table.
		/// </summary>
		public static string PresetFileSuffix(this AssignerRegularity regularity)
		{
			return s_suffixByKey.ContainsKey(regularity) ? s_suffixByKey[regularity] : string.Empty;
		}
		/// <summary>
		/// Many regularities share the empty suffix, so a suffix alone cannot tell those
		/// regularities apart.
		/// </summary>
		private static readonly Dictionary<AssignerRegularity, string> s_suffixByKey = new Dictionary<AssignerRegularity, string>
		{
			{ AssignerRegularity.NotSet,                   "" },
			{ AssignerRegularity.PerStrip,                 "" },
			{ AssignerRegularity.PerBay,                   "" },
			{ AssignerRegularity.PerSurface,                   "" },
			{ AssignerRegularity.PerConsole,               "" },
			{ AssignerRegularity.PerChan,                  ".chn" },
			{ AssignerRegularity.PerDryChan,               ".dchan" },
			{ AssignerRegularity.PerAux,                   ".aux" },
			{ AssignerRegularity.PerDryAux,                ".daux" },
			{ AssignerRegularity.PerStem,                  ".stem" },
			{ AssignerRegularity.PerDryStem,               ".dstem" },
			{ AssignerRegularity.PerMaster,                ".mast" },
			{ AssignerRegularity.PerDryMaster,             ".dmast" },
			{ AssignerRegularity.PerRackObject,            "" }, // file suffix has the name in it and it's variable
			{ AssignerRegularity.PerRackSlot,              "" }, // file suffix has the name in it and it's variable
			{ AssignerRegularity.PerSlaveRackMeter,        "" }, // file suffix has the name in it and it's variable
			{ AssignerRegularity.PerVca,                   ".vca" },
			{ AssignerRegularity.PerSoloBus,               ".solb" },
			{ AssignerRegularity.PerSoloChan,              ".solc" },
			{ AssignerRegularity.PerMatrixChan,            ".mchan" },
			{ AssignerRegularity.PerMatrix,                "" }, // Resource name as explicit argument, so no suffix
			{ AssignerRegularity.PerTalkbackChan,          ".talk" },
            { AssignerRegularity.PerTrackBus,              ".trk" },
            { AssignerRegularity.PerMixMinus,              ".mm" },
            { AssignerRegularity.PerAflBus,                ".afl" },
            { AssignerRegularity.PerPflBus,                ".pfl" },
            { AssignerRegularity.PerToneBus,               ".tone" },
            { AssignerRegularity.PerIdentBus,              ".ident" },
            { AssignerRegularity.PerDawChan,               ".dawchan" },
        };

		/// <summary>
		/// Builds a suffix-to-regularity map from the table through DictionaryHelperFunctions, then
		/// adds ".chan" for PerChan so that both spellings produced by PresetFileSuffix resolve.
		/// The ContainsKey guard keeps Add from throwing if that key is already present.
		/// </summary>
		public static Dictionary< string, AssignerRegularity > MakeReverseLookup()
		{
			var reverseDict = DictionaryHelperFunctions.MakeReverseLookup(s_suffixByKey, false);
			if (!reverseDict.ContainsKey(".chan"))
			{
				reverseDict.Add(".chan", AssignerRegularity.PerChan);
			}
			return reverseDict;
		}
		
	}

	public static class PresetUISectionDisplayUtils
	{
		/// <summary>
		/// Given the regularity a preset was saved at, returns the regularities the section may be
		/// loaded into.
		/// </summary>
		private delegate List< AssignerRegularity > RegularitiesForSavedRegularityHandler(AssignerRegularity  savedRegularity);

		/// <summary>
		/// A null handler means the section has no regularity restriction, which
		/// HasSpecificRegularities reports as false.
		/// </summary>
		private class PresetUISectionRegMapData
		{
			public PresetUISectionRegMapData(RegularitiesForSavedRegularityHandler han)
			{
				SpecificRegularitiesHan = han;
			}

			public RegularitiesForSavedRegularityHandler SpecificRegularitiesHan { get; }

			public bool HasSpecificRegularities { get { return SpecificRegularitiesHan != null; } }
		}

		/// <summary>
		/// Only WholePath, Panner, Input and Fader carry a handler. A section missing from this map
		/// is never compatible in PresetSectionIsCompatible and is skipped when it matches directly
		/// in PresetDataIsCompatible.
		/// </summary>
		private static readonly Dictionary< PresetUISection, PresetUISectionRegMapData > s_sectionToDataMap = new Dictionary< PresetUISection, PresetUISectionRegMapData >
		{
			{
				PresetUISection.WholePath, new PresetUISectionRegMapData(SpecificWholePathRegularities)
			},
			{
				PresetUISection.EqualiserFilters, new PresetUISectionRegMapData(null)
			},
			{
				PresetUISection.EqualiserBands, new PresetUISectionRegMapData(null)
			},
			{
				PresetUISection.Equaliser, new PresetUISectionRegMapData(null)
			},
			{
				PresetUISection.Panner, new PresetUISectionRegMapData(SpecificPannerRegularities)
			},
			{
				PresetUISection.Input, new PresetUISectionRegMapData(SpecificInputRegularities)
			},
			{
				PresetUISection.Fader, new PresetUISectionRegMapData(SpecificFaderRegularities)
			},
			{
				PresetUISection.Compressor, new PresetUISectionRegMapData(null)
			},
			{
				PresetUISection.Gate, new PresetUISectionRegMapData(null)
			},
			{
				PresetUISection.DelayFilter, new PresetUISectionRegMapData(null)
			},
			{
				PresetUISection.DelayTime, new PresetUISectionRegMapData(null)
			},
			{
				PresetUISection.Dynamics1, new PresetUISectionRegMapData(null)
			},
			{
				PresetUISection.Dynamics2, new PresetUISectionRegMapData(null)
			},
			{
				PresetUISection.Flow, new PresetUISectionRegMapData(null)
			},
			{
				PresetUISection.Labels, new PresetUISectionRegMapData(null)
			},
			{
				PresetUISection.Path, new PresetUISectionRegMapData(null)
			},
			{
				PresetUISection.Inserts, new PresetUISectionRegMapData(null)
			},
			{
				PresetUISection.VcaGrouping, new PresetUISectionRegMapData(null)
			},
		};

		/// <summary>
		/// Maps a source section to the target sections it may also load into. It starts empty and
		/// only AllowCrossLoading adds entries.
		/// </summary>
		private static readonly Dictionary< PresetUISection, HashSet< PresetUISection > > s_crossLoadingMap = new Dictionary< PresetUISection, HashSet< PresetUISection > >();

		/// <summary>
		/// Returns false for null data. A Path target first compares the saved path regularity with
		/// the target regularity: with WholePath saved, that comparison alone decides the result,
		/// and otherwise a match returns true at once while a mismatch falls through to the loop.
		/// </summary>
		public static bool PresetDataIsCompatible(PathPresetFileMetadata theData, PresetUISection targetSection, AssignerRegularity targetRegularity)
		{
			if (theData == null)
			{
				return false;
			}

			// If the user selects just a path then there is no per-file selectable choice on regularity,
			// and we use the regularity of the preset path - this is so very old skool in DOLPHIN-land.
			if (targetSection == PresetUISection.Path)
			{
				if (theData.SavedPresetUISectionList.Contains(PresetUISection.WholePath))
				{
					return theData.SavedPresetPathRegularity == targetRegularity;
				}
				else
				{
					if (theData.SavedPresetPathRegularity == targetRegularity)
					{
						return true;
					}
				}
			}

			// Ends true only when the loop breaks. A matched section that fails the regularity
			// check sets it to false, but a later section can still set it to true.
			bool foundCompatibelSection = false;

			foreach (PresetUISection presetUISection in theData.SavedPresetUISectionList)
			{
				// A Path target matches every saved section. Equaliser also accepts EqualiserBands
				// and EqualiserFilters, Compressor accepts Gate, and DelayTime accepts
				// DelayFilter. For example, target Equaliser with saved EqualiserBands finds a
				// null handler, so the data is compatible.
				if (targetSection == PresetUISection.Path
				    || presetUISection == targetSection
				    || (targetSection == PresetUISection.Equaliser && (presetUISection == PresetUISection.EqualiserBands             || presetUISection == PresetUISection.EqualiserFilters))
				    || (targetSection == PresetUISection.Compressor && presetUISection == PresetUISection.Gate
				    || (targetSection == PresetUISection.DelayTime  && presetUISection == PresetUISection.DelayFilter)))
				{
					// presets that would not get physically loaded onto a section
					// that they don't honestly belong to (nothing)
					if (!s_sectionToDataMap.ContainsKey(presetUISection))
					{
						// This continue and the one below skip the cross-loading check, so only
						// saved sections that do not match the target directly are tried for
						// cross-loading.
						continue;
					}

					if (s_sectionToDataMap[presetUISection].HasSpecificRegularities)
					{
						// For example, a Panner saved at PerStem and loaded at PerChan gives
						// [PerStem, PerChan, PerStem], which contains PerChan, so the result is
						// true, while a PerAux target gives false.
						foundCompatibelSection = s_sectionToDataMap[presetUISection].SpecificRegularitiesHan.Invoke(theData.SavedPresetPathRegularity).Contains(targetRegularity);
					}
					else
					{
						foundCompatibelSection = true;
					}

					if (!foundCompatibelSection)
					{
						continue;
					}

					// All good... Break out and load the preset
					break;
				}

				// Reached only when this saved section does not match the target. It succeeds if a
				// source-to-target pair was registered through AllowCrossLoading.
				if (CrossLoadingAllowed(presetUISection, targetSection))
				{
					foundCompatibelSection = true;
					break;
				}
			}

			return foundCompatibelSection;
		}

		/// <summary>
		/// Applies the handler rule to one section without the grouping or cross-loading that
		/// PresetDataIsCompatible adds, for example Panner from PerStem to PerChan gives true and
		/// any section missing from the map gives false.
		/// </summary>
		public static bool PresetSectionIsCompatible(PresetUISection sourceSection, AssignerRegularity sourceRegularity, AssignerRegularity targetRegularity)
		{
			return s_sectionToDataMap.ContainsKey(sourceSection) && (!s_sectionToDataMap[sourceSection].HasSpecificRegularities || s_sectionToDataMap[sourceSection].SpecificRegularitiesHan.Invoke(sourceRegularity).Contains(targetRegularity));
		}

		/// <summary>
		/// True only for the sections that have a handler in s_sectionToDataMap.
		/// </summary>
		public static bool HasSpecificRegularitiy(PresetUISection section)
		{
			return s_sectionToDataMap.ContainsKey(section) && s_sectionToDataMap[section].HasSpecificRegularities;
		}

		/// <summary>
		/// Registers one direction only, creating the target set on first use, and adding the same
		/// pair twice leaves the HashSet unchanged.
		/// </summary>
		public static void AllowCrossLoading(PresetUISection crossLoadFrom, PresetUISection crossLoadTo)
		{
			HashSet< PresetUISection > set;

			if (!s_crossLoadingMap.TryGetValue(crossLoadFrom, out set))
			{
				s_crossLoadingMap.Add(crossLoadFrom, set = new HashSet< PresetUISection >());
			}

			set.Add(crossLoadTo);
		}

		/// <summary>
		/// False when no set has been registered for the source section.
		/// </summary>
		private static bool CrossLoadingAllowed(PresetUISection crossLoadFrom, PresetUISection crossLoadTo)
		{
			HashSet< PresetUISection > set;

			return s_crossLoadingMap.TryGetValue(crossLoadFrom, out set) && set.Contains(crossLoadTo);
		}

		/// <summary>
		/// Whole sections hidden for each regularity on broadcast-family builds. A regularity not
		/// listed here has no sections hidden.
		/// </summary>
		private static readonly Dictionary< AssignerRegularity, PresetUISection[] > s_disabledSectionsByRegularityBroadcast =
			new Dictionary< AssignerRegularity, PresetUISection[] >()
			{
				{
					AssignerRegularity.PerVca, new[]
					{
						PresetUISection.Path,
						PresetUISection.Panner,
						PresetUISection.Equaliser,
						PresetUISection.Dynamics1,
						PresetUISection.Dynamics2,
						PresetUISection.Compressor,
						PresetUISection.DelayTime,
						PresetUISection.Input,
					}
				},
				{
					AssignerRegularity.PerMaster, new[]
					{
						PresetUISection.Panner,
					}
				},
				{
					AssignerRegularity.PerAux, new[]
					{
						PresetUISection.Panner,
					}
				},
				{
					AssignerRegularity.PerMixMinus, new[]
					{
						PresetUISection.Panner,
					}
				},
                {
                    AssignerRegularity.PerTrackBus, new[]
                    {
                        PresetUISection.Panner,
                    }
                },
            };

		/// <summary>
		/// The live-family table differs from the broadcast one: it lists PerMatrix and PerSoloChan
		/// in place of PerAux, PerMixMinus and PerTrackBus.
		/// </summary>
		private static readonly Dictionary< AssignerRegularity, PresetUISection[] > s_disabledSectionsByRegularityLive =
			new Dictionary< AssignerRegularity, PresetUISection[] >()
			{
				{
					AssignerRegularity.PerVca, new[]
					{
						PresetUISection.Path,
						PresetUISection.Panner,
						PresetUISection.Equaliser,
						PresetUISection.Dynamics1,
						PresetUISection.Dynamics2,
						PresetUISection.Compressor,
						PresetUISection.DelayTime,
						PresetUISection.Input,
					}
				},
				{
					AssignerRegularity.PerMaster, new[]
					{
						PresetUISection.Panner,
					}
				},
				{
					AssignerRegularity.PerMatrix, new[]
					{
						PresetUISection.Panner,
						PresetUISection.Compressor,
					}
				},
				{
					AssignerRegularity.PerSoloChan, new[]
					{
						PresetUISection.Panner,
					}
				},
			};

		/// <summary>
		/// The live table is checked first, so when the live flag is set and the regularity is
		/// listed there, the broadcast table is never consulted. For example, on live PerMatrix
		/// with Compressor gives false and with Equaliser gives true, while any regularity missing
		/// from the applicable table gives true.
		/// </summary>
		public static bool IsPresetSectionAvailableForRegularity(AssignerRegularity regularity, PresetUISection section)
		{
			if (Options.Options.IsLiveFamily && s_disabledSectionsByRegularityLive.TryGetValue(regularity, out PresetUISection[] disabledSectionsLive))
			{
				return disabledSectionsLive.All(presetUiSection => presetUiSection != section);
			}

			if (Options.Options.IsBroadcastFamily && s_disabledSectionsByRegularityBroadcast.TryGetValue(regularity, out PresetUISection[] disabledSectionsBroadcast))
			{
				return disabledSectionsBroadcast.All(presetUiSection => presetUiSection != section);
			}

			return true;
		}

		/// <summary>
		/// Filter tables list the equaliser sub-sections in place of Equaliser, and for PerVca they
		/// also include Flow and Labels.
		/// </summary>
		private static readonly Dictionary< AssignerRegularity, PresetUISection[] > s_disallowedFilterSectionsByRegularityBroadcast =
			new Dictionary< AssignerRegularity, PresetUISection[] >()
			{
				{
					AssignerRegularity.PerVca, new[]
					{
						PresetUISection.Flow,
						PresetUISection.Labels,
						PresetUISection.Input,
						PresetUISection.Panner,
						PresetUISection.EqualiserBands,
						PresetUISection.EqualiserFilters,
						PresetUISection.Dynamics1,
						PresetUISection.Dynamics2,
						PresetUISection.Compressor,
						PresetUISection.DelayTime,
					}
				},
				{
					AssignerRegularity.PerMaster, new[]
					{
						PresetUISection.Panner,
					}
				},
				{
					AssignerRegularity.PerAux, new[]
					{
						PresetUISection.Panner,
					}
				},
				{
					AssignerRegularity.PerMixMinus, new[]
					{
						PresetUISection.Panner,
					}
				},
                {
                    AssignerRegularity.PerTrackBus, new[]
                    {
                        PresetUISection.Panner,
                    }
                },
            };

		/// <summary>
		/// Unlike the live section table, this one is keyed by PerMatrixChan rather than PerMatrix
		/// and also disallows Gate and VcaGrouping.
		/// </summary>
		private static readonly Dictionary< AssignerRegularity, PresetUISection[] > s_disallowedFilterSectionsByRegularityLive =
			new Dictionary< AssignerRegularity, PresetUISection[] >()
			{
				{
					AssignerRegularity.PerVca, new[]
					{
						PresetUISection.Flow,
						PresetUISection.Labels,
						PresetUISection.Input,
						PresetUISection.Panner,
						PresetUISection.EqualiserBands,
						PresetUISection.EqualiserFilters,
						PresetUISection.Dynamics1,
						PresetUISection.Dynamics2,
						PresetUISection.Compressor,
						PresetUISection.DelayTime,
					}
				},
				{
					AssignerRegularity.PerMaster, new[]
					{
						PresetUISection.Panner,
					}
				},
				{
					AssignerRegularity.PerMatrixChan, new[]
					{
						PresetUISection.Panner,
						PresetUISection.Compressor,
						PresetUISection.Gate,
						PresetUISection.VcaGrouping,
					}
				},
				{
					AssignerRegularity.PerSoloChan, new[]
					{
						PresetUISection.Panner,
					}
				},
			};

		/// <summary>
		/// Uses the same order as IsPresetSectionAvailableForRegularity but reads the filter
		/// tables: live first, then broadcast, and true when neither table lists the regularity.
		/// </summary>
		public static bool IsPresetFilterAvailableForRegularity(AssignerRegularity regularity, PresetUISection section)
		{
			if (Options.Options.IsLiveFamily && s_disallowedFilterSectionsByRegularityLive.TryGetValue(regularity, out PresetUISection[] disabledFilterSectionsLive))
			{
				return disabledFilterSectionsLive.All(presetUiSection => presetUiSection != section);
			}

			if (Options.Options.IsBroadcastFamily && s_disallowedFilterSectionsByRegularityBroadcast.TryGetValue(regularity, out PresetUISection[] disabledFilterSectionsBroadcast))
			{
				return disabledFilterSectionsBroadcast.All(presetUiSection => presetUiSection != section);
			}

			return true;
		}

		/// <summary>
		/// Whole-path, input and fader presets load only at the regularity they were saved at.
		/// </summary>
		public static List< AssignerRegularity > SpecificWholePathRegularities(AssignerRegularity reg)
		{
			return new List< AssignerRegularity >() { reg };
		}

		public static List< AssignerRegularity > SpecificInputRegularities(AssignerRegularity reg)
		{
			return new List< AssignerRegularity >() { reg };
		}

		public static List< AssignerRegularity > SpecificFaderRegularities(AssignerRegularity reg)
		{
			return new List< AssignerRegularity >() { reg };
		}

		/// <summary>
		/// When the saved regularity is PerChan or PerStem the list holds a duplicate, which has no
		/// effect on the Contains checks that use it.
		/// </summary>
		public static List< AssignerRegularity > SpecificPannerRegularities(AssignerRegularity reg)
		{
			// The panner section can also be loaded from channel and stem presets,
			// so those regularities are accepted as well as the saved one.
			return new List< AssignerRegularity >() { reg, AssignerRegularity.PerChan, AssignerRegularity.PerStem };
		}
	}
}
