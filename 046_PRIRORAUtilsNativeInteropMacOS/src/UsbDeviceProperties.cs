/*
 * Immutable record of a USB device's serial string, vendor and product identifiers and firmware
 * version, compared by value. The object Equals casts with as and delegates to the typed Equals,
 * so values of other types become null and yield false. The hash combines the same four fields, so
 * equal instances hash alike.
 */
using System;
using System.Collections.Generic;

namespace PRIRORA.Utils.NativeInterop.MacOS
{
    public class UsbDeviceProperties : IEquatable<UsbDeviceProperties>
    {
        public String Serial { get; }
        public int VendorId { get; }
        public int ProductId { get; }
        public int FirmwareVersion { get; }

        public UsbDeviceProperties(string serial, int vendorId, int productId, int firmwareVersion)
        {
            this.Serial = serial;
            this.VendorId = vendorId;
            this.ProductId = productId;
            this.FirmwareVersion = firmwareVersion;
        }

        public bool Equals(UsbDeviceProperties other)
        {
            // Other != null is a reference check here, since the class defines no == operator.
            // Serial uses string equality, so two null serials match.
            return other != null &&
                   Serial == other.Serial &&
                   VendorId == other.VendorId &&
                   ProductId == other.ProductId &&
                   FirmwareVersion == other.FirmwareVersion;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as UsbDeviceProperties);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                const int kHash = -1521134295;
                int hashCode = 1282907640;
                hashCode = (hashCode * kHash) + EqualityComparer<string>.Default.GetHashCode(Serial);
                hashCode = (hashCode * kHash) + VendorId.GetHashCode();
                hashCode = (hashCode * kHash) + ProductId.GetHashCode();
                hashCode = (hashCode * kHash) + FirmwareVersion.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// FirmwareVersion prints as unpadded lowercase hex, so 258 shows as 0x102.
        /// </summary>
        public override string ToString() => $"UsbDeviceProperties: Serial:'{Serial}', VendorId': {VendorId}', ProductId: {ProductId}, FirmwareVersion 0x{FirmwareVersion:x}";
    }
}
