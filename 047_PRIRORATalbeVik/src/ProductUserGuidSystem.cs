#region Class Description
//*********************************************************************************************
//
// File:	        ProductUserGuidSystem.cs
//
// Description:		Used to manage keeping track of user sessions via product GUID.
//
//*********************************************************************************************
#endregion

#region Using Directives
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

using PRIRORA.Severity;
using PRIRORA.TalbeVik.Cryptography;
using PRIRORA.UtilsLib;
#endregion

namespace PRIRORA.TalbeVik
{
	/// <summary>
	/// Data to be serialized and saved to XML file.
	/// </summary>
	public sealed class ProductUserGuidData : FileSerializableObject<ProductUserGuidData>
	{
		/// <summary>
		/// The version is written into each saved file, so changes to the format can be detected.
		/// </summary>
		private const uint CurrentVersion = 1;
		public uint Version { get; set; }

		/// <summary>
		/// Gets or sets the product user GUID.
		/// </summary>
		public string ProductUserGuid { get; set; }

		/// <summary>
		/// Creates a product user GUID data instance using the specified product user GUID.
		/// </summary>
		/// <param name="productUserGuid">A string which represents the product user GUID.</param>
		/// <returns>A new product user GUID data instance.</returns>
		public static ProductUserGuidData Create(string productUserGuid)
		{
			return new ProductUserGuidData
			{
				Version = CurrentVersion,
				ProductUserGuid = productUserGuid
			};
		}
	}

	/// <summary>
	/// Keeps one anonymous identifier per user in the config folder, loaded or created on first use
	/// of the class.
	/// </summary>
	public static class ProductUserGuidSystem
	{
		static ProductUserGuidSystem()
		{
			try
			{
				// A missing, unreadable or empty file all lead to a new identifier, which then
				// overwrites the file.
				if (!LoadProductUserGuid())
				{
					GenerateProductUserGuid();
					SaveProductUserGuid();
				}
			}
			catch (Exception e)
			{
				// If saving fails, the newly generated value is still used for this process, so a
				// different identifier can appear on the next start.
				s_trace.TraceEvent(TraceEventType.Error, "Unable to initialise user GUID with {0}", e);
			}
		}

		private static bool LoadProductUserGuid()
		{
			try
			{
				string filePath = Path.Combine(SystemFilePaths.ConfigFileDir, ProductUserGuidFileName);

				if (File.Exists(filePath))
				{
					var data = FileSerializableObject<ProductUserGuidData>.DeserializeViaXmlSerializer(filePath);
					if (data is object && !string.IsNullOrEmpty(data.ProductUserGuid))
					{
						ProductUserGuid = data.ProductUserGuid; 
						return true;
					}

					return false;
				}

				return false;
			}
			catch (Exception ex)
			{
				s_trace.TraceEvent(TraceEventType.Error, "Unable to load product user GUID with {0}", ex);
				return false;
			}
		}

		private static void GenerateProductUserGuid()
		{
			// User name, local time and tick count are hashed, so the value is anonymous but
			// differs from one generation to the next.
			ProductUserGuid = MD5Helpers.ComputeHash(string.Format("{0}{1}{2}",
				Environment.UserName,
				DateTime.Now.ToString(CultureInfo.InvariantCulture),
				Environment.TickCount));
		}

		private static void SaveProductUserGuid()
		{
			string filePath = Path.Combine(SystemFilePaths.ConfigFileDir, ProductUserGuidFileName);
			ProductUserGuidData pugData = ProductUserGuidData.Create(ProductUserGuid);
			FileSerializableObject<ProductUserGuidData>.SerializeViaXmlSerializer(pugData, filePath);
		}

		/// <summary>
		/// Stays empty when both loading and generation fail.
		/// </summary>
		public static string ProductUserGuid { get; private set; } = "";

		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ProductUserGuidSystem", SourceLevels.Information);
		private const string ProductUserGuidFileName = "ProductUserGuid.cfg";
	}
}
