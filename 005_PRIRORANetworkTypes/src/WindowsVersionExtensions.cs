/*
 * Maps an OS Version to WindowsVersion: major version 10 gives Windows10, and null or any other
 * major version gives Unknown.
 */
using System;

namespace PRIRORA.NetworkTypes {
	public static class WindowsVersionExtensions {
		public static WindowsVersion GetWindowsVersion(this Version osVersion) {
			if (osVersion == null) {
				return WindowsVersion.Unknown;
			}
			if (osVersion.Major == 10) {
				return WindowsVersion.Windows10;
			}
			return WindowsVersion.Unknown;
		}
	}
}
