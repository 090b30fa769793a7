/*
 * A serializable record of one file or directory entry, built from a DirectoryInfo or FileInfo.
 * Both file-system constructors set ItemRoot and ItemParent first and then call Init. Init copies
 * the name, path, attributes and write time, and starts BrowseLimit at the root. UpdateBrowseLimit
 * later rewrites UIPath so that the display path starts at the browse limit's last folder, with
 * UIDriveName in front.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	[DataContract]
	[ProtoContract]
	public class DirItem {

		public DirItem(DirectoryInfo d) {
			ItemRoot = d.Root.FullName;
			// A root directory has no parent, so the parent falls back to the root itself: "C:\"
			// gives ItemParent "C:\".
			ItemParent = d.Parent != null ? d.Parent.FullName : ItemRoot;
			Init(d);
		}

		public DirItem(FileInfo f) {
			// Did not find anything that creates a filesystem root with a file.
			ItemRoot = f.Directory != null ? f.Directory.Root.FullName : f.FullName;
			ItemParent = f.Directory != null ? f.Directory.FullName : f.FullName;
			Init(f);
		}

		// Needed for ProtoBuf serialization
		public DirItem() {
		}

		/// <summary>
		/// This must run after ItemRoot is set, because BrowseLimit copies it. UIName, UIDriveName
		/// and FileExtension are left unset here.
		/// </summary>
		private void Init(FileSystemInfo fsInfo) {
			Attributes = fsInfo.Attributes;
			ItemName = fsInfo.Name;
			ItemNameWithoutExtension = Path.GetFileNameWithoutExtension(fsInfo.FullName);
			ItemFullPath = fsInfo.FullName;
			UIPath = fsInfo.FullName;
			ModificationTime = fsInfo.LastWriteTime;
			BrowseLimit = ItemRoot;
			ItemMetaData = new FileMetadata();
		}

		public bool IsDirectoryType { get { return (Attributes & FileAttributes.Directory) > 0; } }

		[DataMember]
		[ProtoMember(1)]
		public FileAttributes Attributes { get; set; }

		[DataMember]
		[ProtoMember(2)]
		public string ItemName { get; set; }

		[DataMember]
		[ProtoMember(3)]
		public string ItemNameWithoutExtension { get; set; }

		[DataMember]
		[ProtoMember(4)]
		public string UIName { get; set; }   // for preset name file that doesn't display file extension

		[DataMember]
		[ProtoMember(5)]
		public string ItemFullPath { get; set; }

		[DataMember]
		[ProtoMember(6)]
		public string UIPath { get; set; }

		[DataMember]
		[ProtoMember(7)]
		public string UIDriveName { get; set; }

		[DataMember]
		[ProtoMember(8)]
		public string ItemRoot { get; set; }

		[DataMember]
		[ProtoMember(9)]
		public string ItemParent { get; set; }

		/// <summary>
		/// This property is not serialized itself; notes travel inside ItemMetaData. It therefore
		/// needs ItemMetaData to be non-null, which the file-system constructors ensure.
		/// </summary>
		public string ItemNotes { 
			get {
				return ItemMetaData.Notes;
			}
			set {
				ItemMetaData.Notes = value;
			}
		}
		
		[DataMember]
		[ProtoMember(11)]
		public FileMetadata ItemMetaData { get; set; }
		
		[DataMember]
		[ProtoMember(12)]
		public string BrowseLimit { get; private set; }

		[DataMember]
		[ProtoMember(13)]
		public DateTime ModificationTime { get; set; }
		
		[DataMember]
		[ProtoMember(14)]
		public string FileExtension { get; set; }
		
		[DataMember]
		[ProtoMember(15)]
		public bool IsServerHighlighted { get; set; }

		// this method redefines the beginning of the path to something more readable in the UI
		public void UpdateBrowseLimit(string limit) {
			try {
				BrowseLimit = limit;
				// Example: the limit "C:\Data\Presets" has its last backslash at index 7, so
				// "C:\Data\Presets\a.txt" gives "\Presets\a.txt" after UIDriveName. A limit with
				// no backslash gives index -1, Substring throws, and UIPath falls back to
				// ItemFullPath.
				UIPath = UIDriveName + ItemFullPath.Substring(BrowseLimit.LastIndexOf('\\'));
			}
			catch (ArgumentOutOfRangeException) {
				UIPath = ItemFullPath;
			}
		}

		public override string ToString() {
			return string.Format("path={0} name={1} root={2} isdir={3} parent={4} UIpath={5}", ItemFullPath, ItemName, ItemRoot, IsDirectoryType, ItemParent, UIPath);
		}
	}
}
