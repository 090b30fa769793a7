/*
 * The base metadata record for browsed files, serialized by both DataContract and protobuf. The
 * subclasses are registered on the base, so either serializer can carry them through a member
 * typed as FileMetadata. The constructor gives every string member an empty value and sets Product
 * to Unknown. Equality compares every base member by value, and the hash uses DisplayName only.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Include tags 100-105 identify the subtype on the wire and must stay fixed once data exists.
	/// A subtype's own member numbers sit in a nested message, so they do not clash with 1-10 here.
	/// </summary>
	[DataContract]
	[KnownType(typeof(PathPresetFileMetadata))]
	[KnownType(typeof(FxSlotPresetFileMetadata))]
	[KnownType(typeof(FxRackSlotPresetFileMetadata))]
	[KnownType(typeof(CsvFileMetadata))]
	[KnownType(typeof(HtmlFileMetadata))]
	[KnownType(typeof(FileAssignerArgs.Display.Metadata.OfflineConfigFileMetadata))]
	[ProtoContract]
	[ProtoInclude(100, typeof(PathPresetFileMetadata))]
	[ProtoInclude(101, typeof(FxSlotPresetFileMetadata))]
	[ProtoInclude(102, typeof(FxRackSlotPresetFileMetadata))]
	[ProtoInclude(103, typeof(CsvFileMetadata))]
	[ProtoInclude(104, typeof(HtmlFileMetadata))]
	[ProtoInclude(105, typeof(FileAssignerArgs.Display.Metadata.OfflineConfigFileMetadata))]
	public class FileMetadata {
		
		public enum ProductFamily  {Unknown, Live, Broadcast} 

		/// <summary>
		/// Empty strings give GetHashCode's DisplayName call a value on a fresh instance.
		/// </summary>
		public FileMetadata() {
			DisplayName = "";
			Notes = "";
			Product = ProductFamily.Unknown;
			ModelStr = "";
			SampleRateStr = "";
			ModTime = "";
			SystemInfo = "";
			DataVersionInfo = "";
			SystemVersionInfo = "";
		}

		[DataMember]
		[ProtoMember(1)]
		public string DisplayName { get; set; }

		[DataMember]
		[ProtoMember(2)]
		public ProductFamily Product { get; set; }

		[DataMember]
		[ProtoMember(3)]
		public string Notes { get; set; }

		[DataMember]
		[ProtoMember(4)]
		public string ModelStr { get; set; }

		[DataMember]
		[ProtoMember(5)]
		public string SampleRateStr { get; set; }

		[DataMember]
		[ProtoMember(6)]
		public string ModTime { get; set; }

		[DataMember]
		[ProtoMember(7)]
		public string SystemInfo { get; set; }

		[DataMember]
		[ProtoMember(8)]
		public string DataVersionInfo { get; set; }		
		
		[DataMember]
		[ProtoMember(9)]
		public string SystemVersionInfo { get; set; }

		[DataMember]
		[ProtoMember(10)]
		public bool IsSystemTemplateItem { get; set; }

		#region Override object methods

		public override bool Equals(object obj) {
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			// The exact runtime type must match, so a CsvFileMetadata never equals a plain
			// FileMetadata. Members declared only in subclasses are not compared.
			if (obj.GetType() != GetType()) return false;
			return Equals((FileMetadata)obj);
		}

		public bool Equals(FileMetadata other) {
			return  string.Equals(DisplayName, other.DisplayName, StringComparison.Ordinal) && 
					Product.Equals(other.Product) && 
					string.Equals(Notes, other.Notes, StringComparison.Ordinal) && 
					string.Equals(ModelStr, other.ModelStr, StringComparison.Ordinal) && 
					string.Equals(SampleRateStr, other.SampleRateStr, StringComparison.Ordinal) && 
					string.Equals(ModTime, other.ModTime, StringComparison.Ordinal) && 
					string.Equals(SystemInfo, other.SystemInfo, StringComparison.Ordinal) && 
					string.Equals(DataVersionInfo, other.DataVersionInfo, StringComparison.Ordinal) &&
					string.Equals(SystemVersionInfo, other.SystemVersionInfo, StringComparison.Ordinal) &&
					Equals(IsSystemTemplateItem, other.IsSystemTemplateItem);
		}

		/// <summary>
		/// Hashing DisplayName alone stays consistent with Equals, because equal instances always
		/// share an ordinal-equal DisplayName.
		/// </summary>
		public override int GetHashCode() {
            return DisplayName.GetHashCode();
		}

		public override string ToString() {
			return string.Format("Product:{0}, Info:{1}, System:{2},  Data:{3}, Write time:{4}", Product, SystemInfo, SystemVersionInfo, DataVersionInfo, ModTime);
		}

		#endregion
	}
}
