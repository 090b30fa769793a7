/*
 * The serializable state of a two-pane file browser: an enabled flag plus, for the left and right
 * sides, the browsed directory, its entries and the drives on offer. The constructor starts all
 * four lists empty and leaves both browse directories null. ToString gives a one-line summary of
 * both directories, and ToDisplayString returns the same text. Show prints the full listing to the
 * console.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Include tags 100, 238 and 239 name the derived argument types on the wire and must not
	/// collide with this type's member numbers 1-8.
	/// </summary>
	[DataContract]
	[ProtoContract]
	[ProtoInclude(100, typeof(OfflineConfig.OfflineConfigBrowserEventArgs))]
	[ProtoInclude(238, typeof(ProjectNavigatorAssignerArgs))]
	[ProtoInclude(239, typeof(PatchRoutingArgs.PatchRoutingFileNavigatorAssignerArgs))]
	public class FileNavigatorAssignerArgs : ValueEventArgs {

		public FileNavigatorAssignerArgs() {
			LhsDirItems = new List<DirItem>();
			RhsDirItems = new List<DirItem>();
			AvailableLhsDrives = new List<DriveItem>();
			AvailableRhsDrives = new List<DriveItem>();
		}

		[DataMember]
		[ProtoMember(1)]
		public bool BrowserIsEnabled { get; set; }

		[DataMember]
		[ProtoMember(2)]
		public DirItem LhsBrowseDir { get; set; }

		[DataMember]
		[ProtoMember(3)]
		public List<DirItem> LhsDirItems { get; set; }

		[DataMember]
		[ProtoMember(4)]
		[Obsolete("Superseded by IsServerHighlighted in DirItem.")]
		public DirItem HighlightedLhsDirItem { get; set; }

		[DataMember]
		[ProtoMember(5)]
		public DirItem RhsBrowseDir { get; set; }

		[DataMember]
		[ProtoMember(6)]
		public List<DirItem> RhsDirItems { get; set; }

		[DataMember]
		[ProtoMember(7)]
		public List<DriveItem> AvailableLhsDrives { get; set; }

		[DataMember]
		[ProtoMember(8)]
		public List<DriveItem> AvailableRhsDrives { get; set; }

		public override string ToDisplayString() {
			return ToString();
		}

		public override string ToString() {

			StringBuilder sb = new StringBuilder();
			// A missing browse directory prints as "null" instead of throwing.
			sb.AppendFormat(CultureInfo.InvariantCulture, "LhsDir={0},", LhsBrowseDir != null ? LhsBrowseDir.ItemFullPath : "null");
			sb.AppendFormat(CultureInfo.InvariantCulture, "RhstDir={0},", RhsBrowseDir != null ? RhsBrowseDir.ItemFullPath : "null");
			sb.AppendFormat(CultureInfo.InvariantCulture, "UIEnabled={0} ", BrowserIsEnabled);
			return sb.ToString();
		}

		public void Show(string preamble) {
			Console.WriteLine("{0}Browser enabled: {1}", preamble, BrowserIsEnabled);
			Console.WriteLine("{0}Lhs Browse Dir: {1}", preamble, LhsBrowseDir);
			Console.WriteLine("{0}Lhs Dir Items:", preamble);
			// A list set to null after construction prints "No items." instead of failing.
			if(LhsDirItems != null) {
				foreach(DirItem item in LhsDirItems) {
					// Each entry is written through DirItem.ToString, and entries flagged
					// IsServerHighlighted get a trailing "*".
					Console.WriteLine("  {0}{1} {2}", preamble, item, item.IsServerHighlighted ? "*" : "");
				}
			}
			else {
				Console.WriteLine("  {0}No items.", preamble);
			}
			Console.WriteLine("{0}Rhs Browse Dir: {1}", preamble, RhsBrowseDir);
			Console.WriteLine("{0}Rhs Dir Items:", preamble);
			if(RhsDirItems != null) {
				foreach(DirItem item in RhsDirItems) {
					Console.WriteLine("  {0}{1} {2}", preamble, item, item.IsServerHighlighted ? "*" : "");
				}
			}
			else {
				Console.WriteLine("  {0}No items.", preamble);
			}
		}
	}
}
